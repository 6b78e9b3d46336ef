/*
 * Builds UI and scene components as a scene would, steps frames through UnityHost, feeds them
 * screen widths or taps, and prints what they produce: circle meshes, a count-up label, camera
 * sizing, animator triggers, background choice by level and recoloured vector clones. Reset runs
 * only once at the start, so later blocks see host state left by earlier ones, such as the
 * Screen.width set for BkgAutoSizing.
 */
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using SVGImporter;
using SVGImporter.Rendering;
using UI.Views;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// 001_UI's scene components that no game code reaches: each made as a scene holds it, run for a
    /// few frames on the engine stand-in, fed the input it reads.
    /// </summary>
    public static class GameExample
    {
        public static void Run()
        {
            // Resetting first keeps this run independent of any earlier example that used the
            // host.
            UnityHost.Reset();
            UnityHost.silent = true;

            Console.WriteLine("CircleGraphic (100 x 100 rect):");
            var circle = new GameObject("Circle", typeof(RectTransform)).AddComponent<CircleGraphic>();
            for (int resolution = 0; resolution <= 3; resolution++)
            {
                circle.circleResolution = resolution;
                // Marking the vertices dirty queues a rebuild, and the frame that follows performs
                // it, so GetMesh sees the new resolution.
                circle.SetVerticesDirty();
                UnityHost.RunFrames(1);
                Mesh mesh = circle.canvasRenderer.GetMesh();
                // The triangle count is the index count divided by three, and the printed radius
                // is the x of the first vertex.
                Console.WriteLine("  resolution " + resolution + ": " + mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles, radius " + mesh.vertices[0].x.ToString("0.00"));
            }

            Console.WriteLine("CountUpView (250 to 1000):");
            var countUp = new GameObject("Score", typeof(RectTransform)).AddComponent<CountUpView>();
            countUp.startAmount = 250;
            countUp.endAmount = 1000;
            foreach (float progress in new[] { 0f, 0.25f, 0.5f, 1f })
            {
                // A frame runs between setting progress and reading the LocalizedText on the same
                // object.
                countUp.progress = progress;
                UnityHost.RunFrames(1);
                Console.WriteLine("  progress " + progress + ": " + countUp.GetComponent<LocalizedText>().text);
            }

            Console.WriteLine("BkgAutoSizing:");
            var sizing = new GameObject("Main Camera").AddComponent<BkgAutoSizing>();
            foreach (int width in new[] { 1080, 1280, 1440 })
            {
                Screen.width = width;
                // Deactivating and reactivating the object gives the component a fresh enable for
                // each new Screen.width.
                sizing.gameObject.SetActive(false);
                sizing.gameObject.SetActive(true);
                // For an orthographic camera m11 is 1 divided by the orthographic size, so its
                // reciprocal is the visible half-height.
                Console.WriteLine("  " + width + " x " + Screen.height + ": half-height " + (1 / sizing.GetComponent<Camera>().projectionMatrix.m11).ToString("0.00"));
            }

            Console.WriteLine("Explode:");
            var explode = new GameObject("Bomb").AddComponent<Explode>();
            Animator bomb = explode.gameObject.AddComponent<Animator>();
            // One frame with no input first shows the trigger state before any press.
            UnityHost.RunFrames(1);
            Console.WriteLine("  no button: OnExplode " + bomb.IsTriggerSet("OnExplode"));
            // Button index 1 is the right mouse button in Unity's numbering (0 is left), and the
            // tap lands at screen centre.
            UnityHost.Tap(new Vector2(540, 960), 1);
            UnityHost.RunFrames(1);
            Console.WriteLine("  right button: OnExplode " + bomb.IsTriggerSet("OnExplode"));

            Console.WriteLine("AnimationTest:");
            var animationTest = new GameObject("AnimationTest").AddComponent<AnimationTest>();
            animationTest.enemyAnimator = new GameObject("Enemy").AddComponent<Animator>();
            animationTest.playerAnimator = new GameObject("Player").AddComponent<Animator>();
            // A left click; the enemy animator is then checked for both the hit and the death
            // trigger.
            UnityHost.Tap(new Vector2(540, 960), 0);
            UnityHost.RunFrames(1);
            Console.WriteLine("  left click: OnHitReact " + animationTest.enemyAnimator.IsTriggerSet("OnHitReact") + ", OnDeath " + animationTest.enemyAnimator.IsTriggerSet("OnDeath"));
            UnityHost.Tap(new Vector2(540, 960), 1);
            UnityHost.RunFrames(1);
            Console.WriteLine("  right button: OnDeath " + animationTest.enemyAnimator.IsTriggerSet("OnDeath"));

            Console.WriteLine("ProgressionSetManager (thresholds 5, 10):");
            var manager = new GameObject("Background").AddComponent<ProgressionSetManager>();
            manager.m_BackgroundRenderer = manager.gameObject.AddComponent<SpriteRenderer>();
            // Two thresholds against three sprites per collection; levels 1, 7 and 12 below fall
            // below 5, between 5 and 10, and above 10.
            manager.m_Thresholds = new List<int> { 5, 10 };
            manager.m_BackgroundCollections = new List<ProgressionSetManager.BackgroundCollection>();
            foreach (string set in new[] { "garage", "arena" })
            {
                var sprites = new List<Sprite> { new Sprite { name = set + "_small" }, new Sprite { name = set + "_medium" }, new Sprite { name = set + "_large" } };
                manager.m_BackgroundCollections.Add(new ProgressionSetManager.BackgroundCollection { m_Backgrounds = sprites });
            }
            // A frame runs before any level change so the manager has started up first.
            UnityHost.RunFrames(1);
            foreach (int level in new[] { 1, 7, 12 })
            {
                manager.OnNumRabbidsChanged(level);
                Console.WriteLine("  level " + level + ": " + manager.m_BackgroundRenderer.sprite.name);
            }
            // NextBackground is read from the same renderer after the last level change.
            manager.NextBackground();
            Console.WriteLine("  next background: " + manager.m_BackgroundRenderer.sprite.name);

            Console.WriteLine("ColorizedVectorSpawner (a fan: shirt recoloured, skin tagged NoColorize):");
            var shirtColor = new Color32(200, 40, 40, 255);
            // One asset holds the shirt colour and a gradient from it to a second colour, and both
            // child renderers below share this single asset.
            var shirt = new SVGAsset(new[] { shirtColor }, new CCGradient(shirtColor, new Color32(40, 40, 200, 255)));
            GameObject fan = UnityHost.NewPrefab("Fan");
            foreach (string part in new[] { "Shirt", "Skin" })
            {
                var child = new GameObject(part);
                child.transform.SetParent(fan.transform);
                child.AddComponent<SVGRenderer>().vectorGraphics = shirt;
            }
            // Only Skin carries the NoColorize tag, which is why its asset is compared against the
            // source.
            fan.transform.Find("Skin").gameObject.tag = "NoColorize";
            // The three pairs are zero shifts, a 120 hue shift alone, and negative hue and
            // saturation together.
            foreach (var (hue, saturation) in new[] { (0f, 0f), (120f, 0f), (-60f, -30f) })
            {
                GameObject clone = ColorizedVectorSpawner.Spawn(fan, hue, saturation);
                var renderer = clone.transform.Find("Shirt").GetComponent<SVGRenderer>();
                var skin = clone.transform.Find("Skin").GetComponent<SVGRenderer>();
                // Prints both gradient keys, the first mesh colour, and whether Skin still
                // references the source asset.
                Console.WriteLine("  hue " + hue + ", saturation " + saturation + ": gradient " + Describe(renderer.vectorGraphics.sharedGradients[0].colorKeys[0].color) + " -> " + Describe(renderer.vectorGraphics.sharedGradients[0].colorKeys[1].color) + ", mesh " + Describe(renderer.sharedMesh.colors32[0]) + ", skin keeps the source asset: " + (skin.vectorGraphics == shirt));
            }
            // Read after all three spawns, so it shows whether any recolouring reached the source
            // asset.
            Console.WriteLine("  source asset still " + Describe(shirt.sharedGradients[0].colorKeys[0].color));
        }

        /// <summary>
        /// Formats only RGB; alpha is dropped.
        /// </summary>
        static string Describe(Color32 c)
        {
            return "(" + c.r + "," + c.g + "," + c.b + ")";
        }
    }
}
