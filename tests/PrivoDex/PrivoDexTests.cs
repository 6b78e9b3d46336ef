/*
 * Tests the string particle text stack against the game's shipped font. Specs load font metrics
 * through a shared load manager, and an animator fires strings as particles that two renderer
 * types turn into one quad per character. A damaged font file is logged and yields no font.
 * Objects are assembled as a scene would hold them, with private serialized fields written through
 * reflection, and frames advance in fixed 0.1 s steps so positions and fades can be checked by
 * number.
 */
using System;
using System.IO;
using System.Reflection;
using PrivoDex.Font;
using PrivoDex.TextMesh;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.PrivoDex
{
    public class PrivoDexTests
    {
        const string k_font = "Fonts/StringParticleFont";

        public PrivoDexTests()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            // The host gets the temp folder and the shipped resources folder; the truncated font
            // test later points both at a folder of its own.
            UnityHost.SetFolders(Path.GetTempPath(), ResourcesFolder());
        }

        /// <summary>The game's resources folder, 001_UI/Resources, found above the test's binaries.</summary>
        internal static string ResourcesFolder()
        {
            string dir = AppContext.BaseDirectory;
            // Climbs one directory at a time from the test binaries until a directory holding
            // 001_UI/Resources turns up.
            while (!Directory.Exists(Path.Combine(dir, "001_UI", "Resources")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "001_UI", "Resources");
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>A spec as the inspector sets it: the demand moves to the new asset name, then the fields change.</summary>
        static PrivoDexSpec MakeSpec(string font)
        {
            var spec = ScriptableObject.CreateInstance<PrivoDexSpec>();
            spec.OnInspectorChange(font, false);
            spec.textAssetName = font;
            spec.texture = new Texture { width = 256, height = 256 };
            return spec;
        }

        /// <summary>
        /// A particle object as a scene holds it: the renderer, then the animator (whose RequireComponent
        /// names the renderer's interface), fields set while inactive, then activated.
        /// </summary>
        static StringParticleAnimator MakeParticles(Type rendererType, PrivoDexSpec spec)
        {
            var go = new GameObject("particles", typeof(RectTransform));
            go.SetActive(false);
            var style = ScriptableObject.CreateInstance<MelnoliaTextStyle>();
            // With character size 32, a glyph advance of 14/32 becomes 14 mesh units, as the
            // missing character test checks.
            style.m_CharacterSize = 32;
            var renderer = (CanvasStringParticleRenderer)go.AddComponent(rendererType);
            SetField(renderer, "m_FontSpec", spec);
            SetField(renderer, "m_FontStyle", style);
            renderer.m_Material = new Material(Shader.Find("UI/Default"));

            var fade = new Gradient();
            fade.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
            var animator = go.AddComponent<StringParticleAnimator>();
            // One particle type: y rises linearly from 0 to 100 and alpha fades from 1 to 0 over
            // the particle's life of 0.5 s, while x stays at 0 and scale at 1.
            animator.m_ParticleTypes = new[]
            {
                new StringParticleAnimator.ParticleTypeData
                {
                    m_XPositionTime = AnimationCurve.Linear(0, 0, 1, 0),
                    m_YPositionTime = AnimationCurve.Linear(0, 0, 1, 100),
                    m_XScaleTime = AnimationCurve.Linear(0, 1, 1, 1),
                    m_YScaleTime = AnimationCurve.Linear(0, 1, 1, 1),
                    m_ColorTime = fade,
                    m_XScaleImpact = AnimationCurve.Linear(0, 1, 1, 2),
                    m_YScaleImpact = AnimationCurve.Linear(0, 1, 1, 2),
                    m_ColorImpact = new Gradient(),
                    m_ParticleLife = 0.5f,
                },
            };
            SetField(animator, "m_MaxStringLength", 16);
            SetField(animator, "m_MaxParticleCount", 8);
            go.SetActive(true);
            return animator;
        }

        [Fact]
        public void SpecLoadsItsFontThroughTheLoadManager()
        {
            PrivoDexSpec first = MakeSpec(k_font);
            PrivoDexSpec second = MakeSpec(k_font);

            FontInfo font = first.GetFontInfo();

            // A second spec naming the same font gets the identical FontInfo instance, so both
            // share one loaded font.
            Assert.Same(font, second.GetFontInfo());
            ICharInfo a = font.GetCharInfo('A');
            // Metrics come out in units of 1/32: 'A' advances 14/32 and is 20/32 high, the pair
            // A,V kerns by -2/32, and a pair with no entry, V,V, gives 0.
            Assert.Equal(14 / 32f, a.Advance);
            Assert.Equal(20 / 32f, a.Height);
            Assert.Equal(-2 / 32f, font.GetKerningAdjustment('A', 'V'));
            Assert.Equal(0f, font.GetKerningAdjustment('V', 'V'));

            // Releasing every demand keeps the loaded font, as FontLoadManager documents.
            Object.DestroyImmediate(first);
            Object.DestroyImmediate(second);
            Assert.Same(font, FontLoadManager.GetFontInfo(k_font));
        }

        [Theory]
        [InlineData(typeof(CanvasStringParticleRenderer))]
        [InlineData(typeof(StringParticleRenderer))]
        public void FiredParticlesBuildQuadsThatMoveFadeAndGo(Type rendererType)
        {
            StringParticleAnimator animator = MakeParticles(rendererType, MakeSpec(k_font));

            animator.FireParticle("+125", new Vector2(10, 20));
            animator.FireParticle("1.5k", new Vector2(-40, 0), 0, 1f);
            UnityHost.RunFrames(1, 0.1f);
            Mesh mesh = animator.GetComponent<CanvasRenderer>().GetMesh();
            // '+125' and '1.5k' have four characters each, so eight quads of 4 vertices and 6
            // triangle indices: 32 and 48.
            Assert.Equal(8 * 4, mesh.vertexCount);
            Assert.Equal(8 * 6, mesh.triangles.Length);
            // These are baselines for the first vertex; the same Mesh object is read again later,
            // so the checks rely on the renderer rewriting it in place.
            float y = mesh.vertices[0].y;
            byte alpha = mesh.colors32[0].a;

            UnityHost.RunFrames(2, 0.1f);
            // Two more 0.1 s frames make 0.2 s, or 0.4 of the 0.5 s life, and the y curve rising
            // 100 over the life moves the quad up 40.
            Assert.Equal(y + 40, mesh.vertices[0].y, 3);
            Assert.True(mesh.colors32[0].a < alpha);

            UnityHost.RunFrames(5, 0.1f);
            // After eight frames, 0.8 s in all, no particle is left and the mesh holds no
            // vertices.
            Assert.False(animator.HasActiveParticles);
            Assert.Equal(0, mesh.vertexCount);
        }

        [Fact]
        public void ACharacterTheFontLacksTakesNoRoom()
        {
            StringParticleAnimator animator = MakeParticles(typeof(CanvasStringParticleRenderer), MakeSpec(k_font));

            animator.FireParticle("5€5", Vector2.zero);
            UnityHost.RunFrames(1, 0.1f);

            Vector3[] v = animator.GetComponent<CanvasRenderer>().GetMesh().vertices;
            // Three characters still give three quads, but the € quad has coinciding corners and
            // the third quad starts 14 units after the first, one advance of '5', so € adds no
            // width.
            Assert.Equal(3 * 4, v.Length);
            Assert.Equal(v[4], v[6]);
            Assert.Equal(v[0].x + 14, v[8].x, 3);
        }

        [Fact]
        public void CentredTextDrawsBesideAnEmptyString()
        {
            StringParticleAnimator animator = MakeParticles(typeof(CanvasStringParticleRenderer), MakeSpec(k_font));
            SetField(animator.GetComponent<CanvasStringParticleRenderer>(), "m_CenterText", true);

            animator.FireParticle("", Vector2.zero);
            animator.FireParticle("11", Vector2.zero);
            UnityHost.RunFrames(1, 0.1f);

            // With centring on, an empty string beside '11' must raise no exception and adds no
            // vertices: the 2 characters give 8.
            Assert.Empty(UnityHost.exceptions);
            Assert.Equal(2 * 4, animator.GetComponent<CanvasRenderer>().GetMesh().vertexCount);
        }

        [Fact]
        public void ATruncatedFontFileLoadsAsNoFont()
        {
            // A unique folder name keeps this test's files apart from any other run.
            string folder = Path.Combine(Path.GetTempPath(), "privodex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Fonts"));
            byte[] shipped = File.ReadAllBytes(Path.Combine(ResourcesFolder(), k_font + ".bytes"));
            // Only the first half of the shipped font's bytes is written, so reading stops before
            // the data ends.
            File.WriteAllBytes(Path.Combine(folder, "Fonts", "Truncated.bytes"), shipped.AsSpan(0, shipped.Length / 2).ToArray());
            // Both host folders now point at the new folder, where 'Fonts/Truncated' is the only
            // font.
            UnityHost.SetFolders(folder, folder);

            Assert.Null(MakeSpec("Fonts/Truncated").GetFontInfo());
            // The load failure is logged as an EndOfStreamException rather than thrown to the
            // caller.
            Assert.Contains(UnityHost.logs, line => line.StartsWith("Exception: System.IO.EndOfStreamException"));
            Directory.Delete(folder, true);
        }
    }
}
