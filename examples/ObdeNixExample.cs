/*
 * Drives ObdeNix components on a 1920 by 1080 screen and prints what they do: which object keeps
 * the singleton, where spawned prefabs land, a palette lookup, cleanup on destroy, a shifted
 * render queue, a global shader float, and the GUI labels drawn over two seconds of frames.
 * Objects are configured while inactive and then enabled, and a frame runs before each result is
 * read.
 */
using System;
using ObdeNix;
using ObdeNix.Colorization;
using ObdeNix.Spawning;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Examples
{
    /// <summary>
    /// 003_ObdeNix: a manager singleton (and a rejected duplicate), a spawn bank with a spawner by key
    /// and by group, a palette, auto cleanup, render layer offset, shader aspect transfer, and the FPS
    /// and build-info displays, run for a few frames on the engine stand-in.
    /// </summary>
    public static class ObdeNixExample
    {
        /// <summary>
        /// A minimal subclass whose Init and Deinit print the object name, so the output shows
        /// which of the two objects initialised.
        /// </summary>
        class GameManager : BehaviourSingleton<GameManager>
        {
            protected override void Init()
            {
                Console.WriteLine("  GameManager.Init on " + name);
            }

            protected override void Deinit()
            {
                Console.WriteLine("  GameManager.Deinit on " + name);
            }
        }

        public static void Run()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            Screen.width = 1920;
            Screen.height = 1080;

            Console.WriteLine("BehaviourSingleton:");
            new GameObject("Managers").AddComponent<GameManager>();
            // A second instance on another object; after one frame the example checks whether it
            // was destroyed and prints the host's log.
            var duplicate = new GameObject("Duplicate").AddComponent<GameManager>();
            UnityHost.RunFrames(1);
            // Unity overloads == so that a destroyed object compares equal to null even while the
            // reference is still held.
            Console.WriteLine("  instance on " + GameManager.instance.name + ", duplicate destroyed: " + (duplicate == null));
            Console.WriteLine("  logged: " + string.Join(" | ", UnityHost.logs));

            Console.WriteLine("Spawning:");
            var bank = new GameObject("SpawnBank").AddComponent<SpawnBank>();
            foreach (var (key, group) in new[] { ("coin", 1), ("gem", 1), ("boss", 2) })
            {
                GameObject prefab = UnityHost.NewPrefab(key);
                // Prefabs are scaled to 2, so the printed scale shows whether spawned copies keep
                // the prefab's scale.
                prefab.transform.localScale = new Vector3(2, 2, 2);
                bank.m_SpawnTable.Add(new SpawnBank.SpawnBankData { Prefab = prefab, Key = key, GroupID = group });
            }
            // Layer 8 and an inactive start let the fields be set before the spawner enables; the
            // printed layer shows what spawns inherit.
            var spawnerObject = new GameObject("Spawner") { layer = 8 };
            spawnerObject.SetActive(false);
            var spawner = spawnerObject.AddComponent<Spawner>();
            spawner.m_SpawnBank = bank;
            spawner.m_SpawnerKey = "boss";
            // With auto spawn on key "boss", SpawnedObject is read one frame after activation.
            spawner.m_AutoSpawn = true;
            spawnerObject.SetActive(true);
            UnityHost.RunFrames(1);
            Describe("  auto spawn by key 'boss'", spawner.SpawnedObject);
            // Group 1 holds two entries, "coin" and "gem".
            spawner.SpawnByGroup(1);
            Describe("  spawn from group 1", spawner.SpawnedObject);
            // "dragon" is not in the bank, so this prints what SpawnByKey returns for an unknown
            // key.
            Console.WriteLine("  spawn by missing key 'dragon': " + spawner.SpawnByKey("dragon"));

            Console.WriteLine("Palette:");
            var palette = ScriptableObject.CreateInstance<Palette>();
            palette.m_PaletteName = "Stage";
            palette.m_Colors = new[] { new Color32(255, 128, 0, 255), new Color32(20, 40, 200, 255) };
            // Index 1 is the second colour in m_Colors.
            Console.WriteLine("  " + palette.m_PaletteName + "[1] = " + palette[1]);

            Console.WriteLine("AutoCleanup:");
            var owner = new GameObject("Effect");
            var trail = new GameObject("Trail");
            owner.AddComponent<AutoCleanup>().objects.Add(trail);
            // Only the owner is destroyed directly; the trail is only listed in its objects, and
            // the frame lets deferred destruction run.
            Object.Destroy(owner);
            UnityHost.RunFrames(1);
            Console.WriteLine("  effect destroyed: " + (owner == null) + ", its trail destroyed: " + (trail == null));

            Console.WriteLine("RenderLayerOffset:");
            var shader = new Shader { name = "Sprites/Default", renderQueue = 3000 };
            var ui = new GameObject("Overlay");
            ui.SetActive(false);
            ui.AddComponent<MeshRenderer>().sharedMaterial = new Material(shader);
            var offset = ui.AddComponent<RenderLayerOffset>();
            // m_LayerOffset is private, so reflection sets it to 10 while the object is still
            // inactive.
            typeof(RenderLayerOffset).GetField("m_LayerOffset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(offset, 10);
            ui.SetActive(true);
            // materials returns the renderer's own material instances, so the queue printed is the
            // one this renderer uses.
            Console.WriteLine("  shader queue 3000, offset 10: material queue " + ui.GetComponent<MeshRenderer>().materials[0].renderQueue);

            Console.WriteLine("ShaderAspectTransfer, FpsDisplay, BuildInfoDisplay:");
            new GameObject("Main Camera").AddComponent<ShaderAspectTransfer>();
            new GameObject("Fps").AddComponent<FpsDisplay>();
            new GameObject("BuildInfo").AddComponent<BuildInfoDisplay>().buildInfo = "build 1.0.3 (42)";
            // Sixty frames at 1/30 s give two seconds of time at a fixed delta.
            UnityHost.RunFrames(60, 1.0f / 30.0f);
            Console.WriteLine("  RenderAspect = " + Shader.GetGlobalFloat("RenderAspect").ToString("0.000"));
            foreach (string label in UnityHost.guiLabels)
            {
                // Multi-line labels are folded onto one line with " | ".
                Console.WriteLine("  label: " + label.Replace("\n", " | "));
            }
        }

        static void Describe(string what, GameObject spawned)
        {
            // The spawned object must have a parent, because the parent's name is printed.
            Console.WriteLine(what + ": " + spawned.name + " under " + spawned.transform.parent.name +
                              ", layer " + spawned.layer + ", scale " + spawned.transform.localScale);
        }
    }
}
