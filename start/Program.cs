using System;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Starts the game and reads typed commands, one a line (see README, "Start the game").
    /// Usage: dotnet run --project start -- [--save &lt;folder&gt;] [--resources &lt;folder&gt;] [--log] [--debug] [--ask-permission]
    /// The save folder (persistentDataPath) also comes from GAME_SAVE_DIR; it defaults to ./save.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save";
            string resources = null;
            bool log = false;
            bool debug = false;
            bool askPermission = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--save": save = args[++i]; break;
                    case "--resources": resources = args[++i]; break;
                    case "--log": log = true; break;
                    case "--debug": debug = true; break;
                    case "--ask-permission": askPermission = true; break;
                    default:
                        Console.Error.WriteLine("usage: dotnet run --project start -- [--save <folder>] [--resources <folder>] [--log] [--debug] [--ask-permission]");
                        return 1;
                }
            }
            var scene = new GameScene(resources ?? FindResources(), save, debug, askPermission);
            UnityHost.silent = !log;
            scene.Start();
            Console.WriteLine(GameScene.k_Commands);
            string line;
            do
            {
                line = Console.ReadLine();
            }
            while (scene.Command(line ?? "quit", Console.Out));
            return 0;
        }

        /// <summary>
        /// 001_UI/Resources above the program's binaries or above the current folder.
        /// </summary>
        public static string FindResources()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (string dir = Path.GetFullPath(start); dir != null; dir = Path.GetDirectoryName(dir))
                {
                    string resources = Path.Combine(dir, "001_UI", "Resources");
                    if (Directory.Exists(resources))
                    {
                        return resources;
                    }
                }
            }
            throw new DirectoryNotFoundException("001_UI/Resources not found; give --resources <folder>");
        }
    }
}
