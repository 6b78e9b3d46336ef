using System;
using System.IO;
using System.Linq;
using Start;
using UI.Views;
using UnityEngine;

namespace Tests.Game
{
    /// <summary>
    /// What the game tests share: a fresh engine stand-in and a save folder of the test's own (deleted
    /// after it), the start program's scene (GameScene) on that folder, and the typed commands run on it.
    /// </summary>
    public abstract class GameTestBase : IDisposable
    {
        protected readonly string m_Save = Path.Combine(Path.GetTempPath(), "game_save_" + Guid.NewGuid().ToString("N"));

        protected GameTestBase()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
        }

        public void Dispose()
        {
            MSDK.StandIn_SetPurchasesPaid(false);
            UnityHost.Reset();
            if (Directory.Exists(m_Save))
            {
                Directory.Delete(m_Save, true);
            }
        }

        /// <summary>
        /// The game built on the save folder and started: it waits on the permission popup (when asked)
        /// or on a first run's privacy policy popup.
        /// </summary>
        protected GameScene NewGame(bool debugMenu = false, bool askPermission = false)
        {
            var scene = new GameScene(Program.FindResources(), m_Save, debugMenu, askPermission);
            scene.Start();
            return scene;
        }

        /// <summary>
        /// The game started, its privacy policy accepted on a first run.
        /// </summary>
        protected GameScene StartGame(bool debugMenu = false)
        {
            GameScene scene = NewGame(debugMenu);
            if (LoadingScreen.current != null)
            {
                scene.Command("click continueButton", Console.Out);
            }
            return scene;
        }

        /// <summary>
        /// Runs the commands; returns what they wrote followed by the screen.
        /// </summary>
        protected static string Run(GameScene scene, params string[] commands)
        {
            var output = new StringWriter();
            commands.ToList().ForEach(command => scene.Command(command, output));
            return output + ScreenOf(scene);
        }

        /// <summary>
        /// Runs the command until done holds, at most 300 times.
        /// </summary>
        protected static void RunUntil(GameScene scene, string command, Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                scene.Command(command, Console.Out);
            }
        }

        protected static string ScreenOf(GameScene scene)
        {
            return string.Join("\n", scene.Show());
        }

        /// <summary>
        /// The first component of type T in the scene, active or not (the first named name, if given).
        /// </summary>
        protected static T Find<T>(string name = null) where T : Component
        {
            return UnityHost.Roots().SelectMany(root => root.GetComponentsInChildren<T>(true)).First(c => name == null || c.name == name);
        }
    }
}
