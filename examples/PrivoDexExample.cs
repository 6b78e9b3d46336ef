/*
 * Loads the string-particle font from the game's resources through two PrivoDexSpec assets and
 * checks that both resolve to one FontInfo. It prints glyph metrics and kerning, then builds a
 * particle object for each of two renderer types, fires two labels and prints the mesh over seven
 * 0.1 s frames. Finally it destroys both specs and asks FontLoadManager for the font directly.
 */
using System;
using System.IO;
using System.Reflection;
using PrivoDex.Font;
using PrivoDex.TextMesh;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Examples
{
    /// <summary>
    /// 004_PrivoDex: two PrivoDexSpecs load the game's string-particle font through FontLoadManager,
    /// then a StringParticleAnimator fires labels on a CanvasStringParticleRenderer and on a
    /// StringParticleRenderer, and each frame's mesh is printed.
    /// </summary>
    public static class PrivoDexExample
    {
        const string k_font = "Fonts/StringParticleFont";

        public static void Run()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            // The host gets a temporary directory and the game's Resources folder, so the font
            // path below resolves.
            UnityHost.SetFolders(Path.GetTempPath(), ResourcesFolder());

            PrivoDexSpec spec = MakeSpec(k_font);
            PrivoDexSpec otherSpec = MakeSpec(k_font);
            FontInfo font = spec.GetFontInfo();
            int numGlyphs = 0;
            // c is an int so the loop can reach 65535 and stop; a ushort counter would wrap to 0
            // and never end. GetCharInfo returning null marks a code with no glyph.
            for (int c = 0; c <= ushort.MaxValue; ++c)
            {
                numGlyphs += font.GetCharInfo((ushort)c) != null ? 1 : 0;
            }
            ICharInfo a = font.GetCharInfo('A');
            Console.WriteLine("font " + k_font + ": " + numGlyphs + " glyphs, scale " + font.Scale + " (1 = one line height)");
            Console.WriteLine("  'A': advance " + a.Advance + ", width " + a.Width + ", height " + a.Height + ", uv offset (" + a.TextureOffsetX + ", " + a.TextureOffsetY + ")");
            Console.WriteLine("  kerning 'A','V' " + font.GetKerningAdjustment('A', 'V') + ", '1','1' " + font.GetKerningAdjustment('1', '1') + ", 'A','B' " + font.GetKerningAdjustment('A', 'B'));
            // ReferenceEquals shows whether the second spec received the same FontInfo object
            // instead of its own load.
            Console.WriteLine("  second spec shares the load: " + ReferenceEquals(font, otherSpec.GetFontInfo()));

            foreach (Type rendererType in new[] { typeof(CanvasStringParticleRenderer), typeof(StringParticleRenderer) })
            {
                StringParticleAnimator animator = MakeParticles(rendererType, spec);
                // One label uses the default arguments and the other passes 0 and 1f; at 1 the
                // impact curves set in MakeParticles evaluate to 2.
                animator.FireParticle("+125", new Vector2(10, 20));
                animator.FireParticle("1.5k", new Vector2(-40, 0), 0, 1f);
                Console.WriteLine(rendererType.Name + ": fired \"+125\" and \"1.5k\" (impact 1 doubles its scale)");
                for (int frame = 1; frame <= 7; ++frame)
                {
                    // Each step is one 0.1 s frame, so the 0.5 s life spans five frames, and
                    // frames 6 and 7 show what is left afterwards.
                    UnityHost.RunFrames(1, 0.1f);
                    // Both renderer types are read through the CanvasRenderer on the animator's
                    // object.
                    Mesh mesh = animator.GetComponent<CanvasRenderer>().GetMesh();
                    // The first vertex is read only when the mesh has vertices, since an emptied
                    // mesh has none.
                    string first = mesh.vertexCount > 0 ? ", first vertex " + mesh.vertices[0] + " alpha " + mesh.colors32[0].a : "";
                    Console.WriteLine("  frame " + frame + ": " + animator.GetNumParticles() + " particles, " + mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles" + first);
                }
            }

            // DestroyImmediate destroys the specs now, not at the end of a frame, so both are gone
            // before the cache check.
            Object.DestroyImmediate(spec);
            Object.DestroyImmediate(otherSpec);
            Console.WriteLine("both demands released; the loaded font stays cached: " + ReferenceEquals(font, FontLoadManager.GetFontInfo(k_font)));
        }

        /// <summary>The game's resources folder, 001_UI/Resources, found above the example's binaries.</summary>
        static string ResourcesFolder()
        {
            // Walks up from the binaries folder to the first one containing 001_UI/Resources. At
            // the root, GetDirectoryName returns null and Path.Combine then throws.
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_UI", "Resources")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "001_UI", "Resources");
        }

        /// <summary>A spec as the inspector sets it: the demand moves to the new asset name, then the fields change.</summary>
        static PrivoDexSpec MakeSpec(string font)
        {
            var spec = ScriptableObject.CreateInstance<PrivoDexSpec>();
            // The demand moves to the font name before textAssetName is set, the same order an
            // inspector edit produces.
            spec.OnInspectorChange(font, false);
            spec.textAssetName = font;
            // Only the texture's width and height are given.
            spec.texture = new Texture { width = 256, height = 256 };
            return spec;
        }

        static void SetField(object target, string name, object value)
        {
            // Reaches private instance fields by name; a misspelt name yields a null FieldInfo and
            // a NullReferenceException.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The particle object as a scene holds it: renderer first, then the animator (its
        /// RequireComponent names the renderer's interface), fields set while inactive, then activated.
        /// Labels rise 100 units and fade out over their 0.5 s life.
        /// </summary>
        static StringParticleAnimator MakeParticles(Type rendererType, PrivoDexSpec spec)
        {
            var go = new GameObject(rendererType.Name, typeof(RectTransform));
            // Inactive, so the fields below are in place before the components first enable.
            go.SetActive(false);
            var style = ScriptableObject.CreateInstance<MelnoliaTextStyle>();
            style.m_CharacterSize = 32;
            // The cast covers both types in the loop, so StringParticleRenderer must derive from
            // CanvasStringParticleRenderer or the cast throws.
            var renderer = (CanvasStringParticleRenderer)go.AddComponent(rendererType);
            SetField(renderer, "m_FontSpec", spec);
            SetField(renderer, "m_FontStyle", style);
            renderer.m_Material = new Material(Shader.Find("UI/Default"));

            var fade = new Gradient();
            // Colour goes from white to yellow while alpha falls from 1 to 0 over the normalised
            // life.
            fade.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.yellow, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
            var animator = go.AddComponent<StringParticleAnimator>();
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
            // These limits are private, so reflection sets the string length cap to 16 and the
            // particle cap to 8.
            SetField(animator, "m_MaxStringLength", 16);
            SetField(animator, "m_MaxParticleCount", 8);
            go.SetActive(true);
            return animator;
        }
    }
}
