/*
 * Tests standalone components, each on a fresh object in a reset host: palette indexing, objects
 * destroyed along with an AutoCleanup owner, render queue offsets on enable, the camera aspect
 * published as a global shader float, and the labels drawn by the fps and build info displays.
 * Frames are advanced through the host, some with a fixed frame time.
 */
using System;
using System.Reflection;
using ObdeNix;
using ObdeNix.Colorization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.ObdeNix
{
    public class ComponentTests
    {
        public ComponentTests()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
        }

        /// <summary>
        /// Writes a private instance field by name through reflection, for serialized settings that
        /// have no public setter; with a wrong name GetField returns null and the call throws.
        /// </summary>
        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void PaletteIndexesItsColours()
        {
            var palette = ScriptableObject.CreateInstance<Palette>();
            palette.m_Colors = new[] { new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255) };

            // Index 1 is the second colour, pure blue, so its b channel is 255; index 2 lies past
            // the two entries and throws.
            Assert.Equal(255, palette[1].b);
            Assert.Throws<IndexOutOfRangeException>(() => palette[2]);
        }

        [Fact]
        public void AutoCleanupDestroysItsObjectsWithIt()
        {
            var owner = new GameObject("Owner");
            var cleanup = owner.AddComponent<AutoCleanup>();
            var helper = new GameObject("Helper");
            var material = new Material((Shader)null);
            cleanup.objects.Add(helper);
            cleanup.objects.Add(material);

            Object.Destroy(owner);
            UnityHost.RunFrames(1);

            // Both owned objects, a GameObject and a Material, compare equal to null once
            // destroyed, and the list is left empty.
            Assert.True(helper == null);
            Assert.True(material == null);
            Assert.Empty(cleanup.objects);
        }

        [Fact]
        public void RenderLayerOffsetStartsFromTheShaderQueueOnEachEnable()
        {
            var shader = new Shader { renderQueue = 3000 };
            var root = new GameObject("Root");
            // The root stays inactive while it is set up, so the offset's enable logic first runs
            // on the SetActive calls below.
            root.SetActive(false);
            root.AddComponent<MeshRenderer>().sharedMaterial = new Material(shader);
            var child = new GameObject("Child");
            child.transform.SetParent(root.transform);
            child.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(shader);
            var offset = root.AddComponent<RenderLayerOffset>();
            SetField(offset, "m_LayerOffset", -10);
            SetField(offset, "m_EffectChildren", true);

            root.SetActive(true);
            root.SetActive(false);
            root.SetActive(true);

            // Queue 3000 plus offset -10 gives 2990 after two enables; an offset stacked on the
            // previous value would give 2980.
            Assert.Equal(2990, root.GetComponent<MeshRenderer>().materials[0].renderQueue);
            // The child's skinned renderer is changed too because m_EffectChildren is set.
            Assert.Equal(2990, child.GetComponent<SkinnedMeshRenderer>().materials[0].renderQueue);
        }

        [Fact]
        public void ShaderAspectTransferPublishesTheCameraAspectBeforeRendering()
        {
            Screen.width = 1920;
            Screen.height = 1080;
            var transfer = new GameObject("Camera").AddComponent<ShaderAspectTransfer>();
            transfer.m_ShaderParameter = "Aspect";

            UnityHost.RunFrames(1);

            // 1920 / 1080 is about 1.7778, compared to four decimal places.
            Assert.Equal(1920f / 1080f, Shader.GetGlobalFloat("Aspect"), 4);
        }

        [Fact]
        public void FpsDisplayShowsFrameRateAndPeaks()
        {
            new GameObject("Fps").AddComponent<FpsDisplay>();

            // Eight frames of 0.125 s each give 8 frames per second and a frame time of 125 ms.
            UnityHost.RunFrames(8, 0.125f);

            string label = UnityHost.guiLabels[0];
            Assert.StartsWith("8.00fps", label);
            Assert.Contains("\n125ms", label);
        }

        [Fact]
        public void FpsDisplayRangeTakesInASlowFrameOnceTheHistoryIsFull()
        {
            new GameObject("Fps").AddComponent<FpsDisplay>();

            // 256 frame times: 0 (the first frame), 254 of 125 ms, then 250 ms; then 62.5 ms
            // replaces the 0, and 500 ms replaces a 125 ms sample, which is neither low nor high.
            UnityHost.RunFrames(255, 0.125f);
            UnityHost.RunFrames(1, 0.25f);
            UnityHost.RunFrames(1, 0.0625f);
            UnityHost.RunFrames(1, 0.5f);

            // The range shows the lowest and highest frame time in the history, with 62.5 ms
            // written as 62.
            Assert.Contains("(62ms - 500ms)", UnityHost.guiLabels[0]);
        }

        [Fact]
        public void BuildInfoDisplayLabelsTheScreen()
        {
            new GameObject("Info").AddComponent<BuildInfoDisplay>().buildInfo = "1.4.2 (310)";

            UnityHost.RunFrames(1);

            // The build info string is the one and only label drawn.
            Assert.Equal(new[] { "1.4.2 (310)" }, UnityHost.guiLabels);
        }
    }
}
