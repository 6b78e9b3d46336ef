/*
 * Exercises single scene components in isolation: each test builds a GameObject, adds the
 * component, sets its public fields, then advances frames with UnityHost so its engine callbacks
 * run as in a scene. It then reads back meshes, text, camera projection, animator triggers or
 * sprites. The last two tests start OnlineServiceFacade on the test's save folder and redirect
 * scene loading so the reset scene is just an object holding ResetToLoadingScene. They check that
 * reset and cloud fetch rewrite the Private save folder and request quit.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using BelroLix.Domain;
using GameClient.Localization.UI;
using SVGImporter;
using SVGImporter.Rendering;
using Start;
using UI.Views;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The game's scene components that no code reaches (job 27), run by the engine stand-in as a scene
    /// would hold them, and the reset scene of job 19's reset and cloud download.
    /// </summary>
    public class SceneComponentsTests : GameTestBase
    {
        [Fact]
        public void CircleGraphicBuildsATriangleFanOfItsResolution()
        {
            // With resolution 2 the fan has 16 vertices and 14 triangles around vertex 0; the last
            // one, 0-14-15, ends at the final vertex.
            var circle = new GameObject("Circle", typeof(RectTransform)).AddComponent<CircleGraphic>();
            circle.circleResolution = 2;
            UnityHost.RunFrames(1);

            Mesh mesh = circle.canvasRenderer.GetMesh();
            Assert.Equal(16, mesh.vertexCount);
            Assert.Equal(14 * 3, mesh.triangles.Length);
            Assert.Equal(new[] { 0, 14, 15 }, mesh.triangles[^3..]);
        }

        [Fact]
        public void CountUpViewShowsTheValueAtItsProgress()
        {
            var view = new GameObject("Score", typeof(RectTransform)).AddComponent<CountUpView>();
            view.startAmount = 100;
            view.endAmount = 200;
            // At progress 0.3 the value is 100 + 0.3 × (200 − 100) = 130.
            view.progress = 0.3f;
            UnityHost.RunFrames(1);
            Assert.Equal("130", view.GetComponent<LocalizedText>().text);

            // Progress past 1 stops at the end amount rather than overshooting it.
            view.progress = 2;
            UnityHost.RunFrames(1);
            Assert.Equal("200", view.GetComponent<LocalizedText>().text);
        }

        [Fact]
        public void BkgAutoSizingFitsTheHalfHeightToTheAspectOnEnable()
        {
            var sizing = new GameObject("Camera").AddComponent<BkgAutoSizing>();
            Camera camera = sizing.GetComponent<Camera>();
            // For an orthographic camera, 1/m11 of the projection is the half-height, so these
            // checks read the size the component set.
            Assert.Equal(6.67f, 1 / camera.projectionMatrix.m11, 3);

            Screen.width = 1440;
            // Disabling leaves the projection matching the camera's orthographicSize; the refit to
            // the wider screen happens only on enable, giving 5.95.
            sizing.gameObject.SetActive(false);
            Assert.Equal(camera.orthographicSize, 1 / camera.projectionMatrix.m11, 3);
            sizing.gameObject.SetActive(true);
            Assert.Equal(5.95f, 1 / camera.projectionMatrix.m11, 3);
        }

        [Fact]
        public void ExplodeTriggersOnTheRightMouseButton()
        {
            var explode = new GameObject("Bomb").AddComponent<Explode>();
            Animator animator = explode.gameObject.AddComponent<Animator>();
            // Button 0, the left, sets no trigger; button 1, the right, sets OnExplode.
            UnityHost.Tap(Vector2.zero, 0);
            UnityHost.RunFrames(1);
            Assert.False(animator.IsTriggerSet("OnExplode"));

            UnityHost.Tap(Vector2.zero, 1);
            UnityHost.RunFrames(1);
            Assert.True(animator.IsTriggerSet("OnExplode"));
        }

        [Fact]
        public void AnimationTestHitsOnTheLeftButtonAndKillsOnTheRight()
        {
            var test = new GameObject("AnimationTest").AddComponent<AnimationTest>();
            test.enemyAnimator = new GameObject("Enemy").AddComponent<Animator>();
            // The left button sets only the hit reaction; the right sets the death trigger.
            UnityHost.Tap(Vector2.zero, 0);
            UnityHost.RunFrames(1);
            Assert.True(test.enemyAnimator.IsTriggerSet("OnHitReact"));
            Assert.False(test.enemyAnimator.IsTriggerSet("OnDeath"));

            UnityHost.Tap(Vector2.zero, 1);
            UnityHost.RunFrames(1);
            Assert.True(test.enemyAnimator.IsTriggerSet("OnDeath"));
        }

        [Fact]
        public void ProgressionSetManagerPicksTheBackgroundByThresholdAndCollection()
        {
            var manager = new GameObject("Backgrounds").AddComponent<ProgressionSetManager>();
            manager.m_BackgroundRenderer = manager.gameObject.AddComponent<SpriteRenderer>();
            // Thresholds 5 and 10 split the count into three bands, matching the three sprites in
            // each collection.
            manager.m_Thresholds = new List<int> { 5, 10 };
            manager.m_BackgroundCollections = new List<ProgressionSetManager.BackgroundCollection>();
            foreach (string set in new[] { "city", "space" })
            {
                var sprites = new List<Sprite> { new Sprite { name = set + "0" }, new Sprite { name = set + "1" }, new Sprite { name = set + "2" } };
                manager.m_BackgroundCollections.Add(new ProgressionSetManager.BackgroundCollection { m_Backgrounds = sprites });
            }
            UnityHost.RunFrames(1);

            // 7 is past 5 but below 10, so the second sprite, city1, is chosen.
            manager.OnNumRabbidsChanged(7);
            Assert.Equal("city1", manager.m_BackgroundRenderer.sprite.name);
            // NextBackground moves to the next collection, and the test expects its first sprite,
            // then wraps from space back to city.
            manager.NextBackground();
            Assert.Equal("space0", manager.m_BackgroundRenderer.sprite.name);
            manager.NextBackground();
            Assert.Equal("city0", manager.m_BackgroundRenderer.sprite.name);
        }

        [Fact]
        public void ColorizedVectorSpawnerShiftsTheCloneAndLeavesTheSourceAndNoColorizeParts()
        {
            var red = new Color32(255, 0, 0, 255);
            // The asset holds red and a red-to-blue gradient; a hue shift of 120 degrees turns red
            // into green and blue into red.
            var asset = new SVGAsset(new[] { red }, new CCGradient(red, new Color32(0, 0, 255, 255)));
            GameObject fan = UnityHost.NewPrefab("Fan");
            foreach (string part in new[] { "Shirt", "Skin" })
            {
                var child = new GameObject(part);
                child.transform.SetParent(fan.transform);
                child.AddComponent<SVGRenderer>().vectorGraphics = asset;
            }
            // The NoColorize tag keeps Skin on the unchanged source asset.
            fan.transform.Find("Skin").gameObject.tag = "NoColorize";

            GameObject clone = ColorizedVectorSpawner.Spawn(fan, 120, 0);
            var shirt = clone.transform.Find("Shirt").GetComponent<SVGRenderer>();

            Assert.Equal(new Color32(0, 255, 0, 255), shirt.vectorGraphics.sharedGradients[0].colorKeys[0].color);
            Assert.Equal(new Color32(255, 0, 0, 255), shirt.vectorGraphics.sharedGradients[0].colorKeys[1].color);
            Assert.Equal(new Color32(0, 255, 0, 255), shirt.sharedMesh.colors32[0]);
            // The shift works on a copy, so the prefab's asset still holds red.
            Assert.Equal(red, asset.sharedGradients[0].colorKeys[0].color);
            Assert.Same(asset, clone.transform.Find("Skin").GetComponent<SVGRenderer>().vectorGraphics);
        }

        [Fact]
        public void ResetSaveDataWipesTheSavesInTheResetSceneAndQuits()
        {
            OnlineServiceFacade facade = StartOnlineServices();
            Save(facade, 12);

            facade.ResetSaveData();
            // Three frames let the reset scene load and its ResetToLoadingScene run.
            UnityHost.RunFrames(3);

            Assert.True(UnityHost.quitRequested);
            Assert.Empty(Directory.GetFiles(Path.Combine(m_Save, "GameSave", "Private")));
        }

        [Fact]
        public void FetchFromCloudReplacesTheSaveInTheResetSceneAndQuits()
        {
            OnlineServiceFacade facade = StartOnlineServices();
            Save(facade, 12);
            // 12 is uploaded to the cloud and 30 kept only locally, so reading 12 afterwards shows
            // the fetch replaced the local save.
            facade.UploadGameSaveDataToCloud(status => { });
            Save(facade, 30);

            facade.FetchGameSaveDataFromCloud();
            UnityHost.RunFrames(3);

            Assert.True(UnityHost.quitRequested);
            string saved = File.ReadAllText(Path.Combine(m_Save, "GameSave", "Private", "gameplay_model"));
            // The stored save is parsed back with PersistentData to read the stage.
            Assert.Equal(12, PersistentData.CreatePersistentDataFromJSon(saved, null).GetValue("stage", 0));
        }

        /// <summary>
        /// The online services on a device of the test's own, initialised; loading the reset scene adds
        /// its ResetToLoadingScene object.
        /// </summary>
        OnlineServiceFacade StartOnlineServices()
        {
            // The services are pointed at the test's save directory and the program's resources.
            UnityHost.SetFolders(m_Save, Program.FindResources());
            // Any scene load just creates an object with ResetToLoadingScene, which is the path
            // reset and fetch take.
            UnityHost.sceneLoader = scene => new GameObject(scene).AddComponent<ResetToLoadingScene>();
            var facade = new GameObject("OnlineServices").AddComponent<OnlineServiceFacade>();
            bool ready = false;
            // Init reports readiness through its callback; ten frames must be enough for it to
            // fire.
            facade.Init(() => ready = true);
            UnityHost.RunFrames(10);
            Assert.True(ready);
            return facade;
        }

        static void Save(OnlineServiceFacade facade, int stage)
        {
            // Flushing writes the value to the gameplay_model file in the Private folder that the
            // reset tests read.
            facade.GetPersistentSavedDataValue("gameplay_model", true, false).SetValue("stage", stage);
            facade.FlushAllDataToPersistentStore();
        }
    }
}
