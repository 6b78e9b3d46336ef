/*
 * Draws many short text particles through one UI CanvasRenderer mesh. Init sizes the buffers and
 * binds the font atlas. Each SetParticles call copies the particle array and builds or reuses
 * glyph quads from a cache keyed by each particle's text. It then drops strings that no particle
 * shows any more and calls RenderVertices. RenderVertices writes four vertices per glyph quad,
 * colored, scaled and moved per particle, into a single mesh. Init must run before SetParticles,
 * which uses the arrays and the mesh that Init creates.
 */
using System;
using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using PrivoDex.TextMesh;
using PackedUIVData = PrivoDex.TextMesh.Helper.PackedUIVData;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class CanvasStringParticleRenderer : MonoBehaviour, IStringParticleRenderer {
    [SerializeField]
    protected PrivoDexSpec               m_FontSpec;
    [SerializeField]
    protected MelnoliaTextStyle              m_FontStyle;
    [SerializeField]
    protected bool                      m_CenterText = false;

    public Material                     m_Material;

    StringParticle[]                    m_Particles;
    int                                 m_ParticleCount;

    /// <summary>
    /// Flat vertex buffer sized in Init for maxParticles strings of maxStringLength characters
    /// each; RenderVertices refills it from index 0 on every call.
    /// </summary>
    UIVertex[]                          m_OutputVertices;
    /// <summary>
    /// Summed during SetParticles; RenderVertices only checks it against zero to decide whether
    /// anything is drawn.
    /// </summary>
    int                                 m_NumVertices;

    Mesh                                m_Mesh;

    /// <summary>
    /// Glyph quads per distinct string, built with the rect and font style current at build time
    /// and kept while at least one particle shows that string.
    /// </summary>
    Dictionary< string, StringParticleVertexData > m_UIVertexCache = new Dictionary<string,StringParticleVertexData>();

    public void Init( int maxParticles, int maxStringLength ) {
        m_Particles = new StringParticle[maxParticles];
        // For example, 10 particles of up to 8 characters reserve room for 80 characters' worth of
        // vertices.
        m_OutputVertices = new UIVertex[ maxParticles * maxStringLength * Helper.k_verticesPerCharacter ];

        m_Mesh = new Mesh();
        m_Mesh.name = "string Particles";
        // HideAndDontSave keeps the runtime mesh out of the hierarchy and out of saved scenes, so
        // OnDestroy has to destroy it explicitly.
        m_Mesh.hideFlags = HideFlags.HideAndDontSave;

        if ( m_FontSpec != null && m_FontSpec.texture != null )
        {
            // The font atlas is bound as the texture for m_Material; without a spec or texture
            // only the error below is logged and nothing is bound.
            GetComponent<CanvasRenderer>().SetMaterial( m_Material, m_FontSpec.texture );
            
        }
        else 
        {
            Debug.LogError( "Unable to get texture from the font spec" );
        }
    }

    public void SetParticles( StringParticle[] particles, int numParticles )
    {
        // The whole source array is copied below, not just numParticles entries, so both its
        // length and the count must fit the buffer from Init.
        if ( numParticles > m_Particles.Length || particles.Length > m_Particles.Length || numParticles > particles.Length )
        {
            throw new ArgumentException( "Max particles exceeded. The maximum number of particles for this renderer is set to " + m_Particles.Length );
        }

        particles.CopyTo( m_Particles, 0 );
        m_ParticleCount = numParticles;

        Rect rect = GetComponent<RectTransform>().rect;
        // Fetched on every call, even when every string hits the cache; it throws when no load
        // demand is registered for the spec's asset and kerning flag.
        FontInfo fontInfo = m_FontSpec.GetFontInfo();

        m_NumVertices = 0;
        // Reference counts are rebuilt from scratch: all are zeroed, each current particle adds
        // one, and entries still at zero are evicted below.
        foreach ( string key in m_UIVertexCache.Keys )
        {
            m_UIVertexCache[key].m_NumRefs = 0;
        }

        for ( int ii = 0; ii < m_ParticleCount; ++ii )
        {
            StringParticle p = m_Particles[ii];
            StringParticleVertexData vertexData = null;

            // The cache is keyed by the string, so particles share a quad set only when their text
            // is the same.
            if ( m_UIVertexCache.TryGetValue( p.m_Text, out vertexData ) )
            {
                m_NumVertices += vertexData.m_PackedVertices.Length * Helper.k_verticesPerCharacter;
                vertexData.m_NumRefs++;
            }
            else
            {
                // One packed quad per character, so an empty string produces no quads and is not
                // centred.
                PackedUIVData[] uivData = new PackedUIVData[ p.m_Text.Length ];
                Helper.BuildPackedUIVData( fontInfo, new Substring( p.m_Text ), m_FontStyle, 0, 0, rect, ref uivData );

                if ( m_CenterText && uivData.Length > 0 )
                {
                    // Bounding box over all glyph quads, seeded from the first quad.
                    float l = uivData[0].m_PositionMin.x, 
                          r = uivData[0].m_PositionMax.x, 
                          t = uivData[0].m_PositionMax.y, 
                          b = uivData[0].m_PositionMin.y;

                    for ( int jj = 0; jj < uivData.Length; ++jj )
                    {
                        l = Math.Min( l, uivData[jj].m_PositionMin.x );
                        r = Math.Max( r, uivData[jj].m_PositionMax.x );
                        b = Math.Min( b, uivData[jj].m_PositionMin.y );
                        t = Math.Max( t, uivData[jj].m_PositionMax.y );
                    }

                    // Example: l = -2, r = 6, b = 0, t = 4 gives xmid = 2 and ymid = 2, so the box
                    // becomes -4..4 by -2..2, centred on the origin.
                    float xmid = l + ( r - l ) * 0.5f, ymid = b + ( t - b ) * 0.5f;

                    for ( int jj = 0; jj < uivData.Length; ++jj )
                    {
                        uivData[jj].m_PositionMin.x -= xmid;
                        uivData[jj].m_PositionMax.x -= xmid;
                        uivData[jj].m_PositionMin.y -= ymid;
                        uivData[jj].m_PositionMax.y -= ymid;
                    }
                }

                m_NumVertices += uivData.Length * Helper.k_verticesPerCharacter;
                // The new entry starts with one reference; a later particle with the same text in
                // this call takes the cache-hit path above.
                m_UIVertexCache[p.m_Text] = new StringParticleVertexData( uivData );
            }
        }

        // Keys are copied into a list first because a Dictionary cannot be changed while its keys
        // are being enumerated.
        List< string > keysToRemove = new List<string>( m_UIVertexCache.Keys ).FindAll( ( x ) => { return m_UIVertexCache[x].m_NumRefs == 0; } );
        for ( int ii = 0; ii < keysToRemove.Count; ++ii )
        {
            m_UIVertexCache.Remove( keysToRemove[ii] );
        }
        
        RenderVertices();
    }

    void PackGradientCoords( float u, float v, ref float output )
    {
        output = Mathf.Floor( ( u + 1 ) * 1024 ) + 4096 * Mathf.Floor( ( v + 1 ) * 1024 );
    }

    void RenderVertices()
    {
        // Null only when Init has not run.
        if ( m_OutputVertices == null )
        {
            return;
        }

        // Clearing and resubmitting the mesh removes the previous call's strings when there is
        // nothing to draw now.
        if ( m_ParticleCount == 0 || m_NumVertices == 0 )
        {
            m_Mesh.Clear();
            GetComponent<CanvasRenderer>().SetMesh( m_Mesh );
            return;
        }

        int vi = 0;
        for ( int ii = 0; ii < m_ParticleCount; ++ii )
        {
            StringParticle p = m_Particles[ii];
            Color32 c = p.m_Color;
            Vector2 scale = p.m_Scale;
            Vector2 position = p.m_Position;

            StringParticleVertexData uiv = null;
            // Each glyph quad becomes four vertices: top-left, top-right, bottom-right,
            // bottom-left, where top means max y. Skew is added only to the top two corners,
            // slanting the glyph. Each position is scaled about the local origin and then offset
            // by the particle position. With min.x = -1, max.y = 2, skew 0.5, scale (2,2) and
            // position (10,0), the top-left vertex is (9, 4).
            if ( m_UIVertexCache.TryGetValue( p.m_Text, out uiv ) )
            {
                for ( int jj = 0; jj < uiv.m_PackedVertices.Length; ++jj )
                {
                    PackedUIVData uivData = uiv.m_PackedVertices[jj];

                    m_OutputVertices[vi].color = c;
                    m_OutputVertices[vi].position.x = uivData.m_PositionMin.x + uivData.m_SkewAmount;
                    m_OutputVertices[vi].position.y = uivData.m_PositionMax.y;
                    m_OutputVertices[vi].position.x *= scale.x;
                    m_OutputVertices[vi].position.y *= scale.y;
                    m_OutputVertices[vi].position.x += position.x;
                    m_OutputVertices[vi].position.y += position.y;
                    m_OutputVertices[vi].uv0.x = uivData.m_UV0Min.x;
                    m_OutputVertices[vi].uv0.y = uivData.m_UV0Max.y;
                    // uv1.x is the same for all four corners, while uv1.y takes a different packed
                    // value at each corner.
                    m_OutputVertices[vi].uv1.x = uivData.m_UV1x;
                    m_OutputVertices[vi].uv1.y = uivData.m_UV1y0;

                    ++vi;

                    m_OutputVertices[vi].color = c;
                    m_OutputVertices[vi].position.x = uivData.m_PositionMax.x + uivData.m_SkewAmount;
                    m_OutputVertices[vi].position.y = uivData.m_PositionMax.y;
                    m_OutputVertices[vi].position.x *= scale.x;
                    m_OutputVertices[vi].position.y *= scale.y;
                    m_OutputVertices[vi].position.x += position.x;
                    m_OutputVertices[vi].position.y += position.y;
                    m_OutputVertices[vi].uv0.x = uivData.m_UV0Max.x;
                    m_OutputVertices[vi].uv0.y = uivData.m_UV0Max.y;
                    m_OutputVertices[vi].uv1.x = uivData.m_UV1x;
                    m_OutputVertices[vi].uv1.y = uivData.m_UV1y1;

                    ++vi;

                    m_OutputVertices[vi].color = c;
                    m_OutputVertices[vi].position.x = uivData.m_PositionMax.x;
                    m_OutputVertices[vi].position.y = uivData.m_PositionMin.y;
                    m_OutputVertices[vi].position.x *= scale.x;
                    m_OutputVertices[vi].position.y *= scale.y;
                    m_OutputVertices[vi].position.x += position.x;
                    m_OutputVertices[vi].position.y += position.y;
                    m_OutputVertices[vi].uv0.x = uivData.m_UV0Max.x;
                    m_OutputVertices[vi].uv0.y = uivData.m_UV0Min.y;
                    m_OutputVertices[vi].uv1.x = uivData.m_UV1x;
                    m_OutputVertices[vi].uv1.y = uivData.m_UV1y2;

                    ++vi;

                    m_OutputVertices[vi].color = c;
                    m_OutputVertices[vi].position.x = uivData.m_PositionMin.x;
                    m_OutputVertices[vi].position.y = uivData.m_PositionMin.y;
                    m_OutputVertices[vi].position.x *= scale.x;
                    m_OutputVertices[vi].position.y *= scale.y;
                    m_OutputVertices[vi].position.x += position.x;
                    m_OutputVertices[vi].position.y += position.y;
                    m_OutputVertices[vi].uv0.x = uivData.m_UV0Min.x;
                    m_OutputVertices[vi].uv0.y = uivData.m_UV0Min.y;
                    m_OutputVertices[vi].uv1.x = uivData.m_UV1x;
                    m_OutputVertices[vi].uv1.y = uivData.m_UV1y3;

                    ++vi;
                }
            }
            else
            {
                // A miss writes no vertices, so vi, not m_NumVertices, bounds the quad loop below.
                Debug.LogWarning( "Vertex cache did not contain verticex for a particle with string '" + p.m_Text + "'" );
            }
        }

        using ( VertexHelper helper = new VertexHelper() )
        {
            m_Mesh.Clear();
            // VertexHelper takes vertices one quad at a time, so each run of four is copied from
            // the flat buffer into this reused array.
            UIVertex[] quad = new UIVertex[4];
            for ( int ii = 0; ii < vi; ii += 4 )
            {
                Array.Copy( m_OutputVertices, ii, quad, 0, 4 );
                helper.AddUIVertexQuad( quad );
            }

            helper.FillMesh( m_Mesh );
        }

        GetComponent<CanvasRenderer>().SetMesh( m_Mesh );
    }

    public void OnDestroy()
    {
        // Releases the mesh made in Init; the hide flags set there keep it from being cleaned up
        // with the scene.
        Destroy( m_Mesh );
        m_Mesh = null;
    }

    class StringParticleVertexData
    {
        public int m_NumRefs;
        public PackedUIVData[]  m_PackedVertices;

        public StringParticleVertexData( PackedUIVData[] verts )
        {
            // Starts at one because the particle whose text caused the build is its first
            // reference.
            m_NumRefs = 1;
            m_PackedVertices = verts;
        }
    }
}
