/*
 * Runs the save, leaderboard and store services against a local HoustonServer and prints what each
 * returns. It then exercises StoreHelper's date parsing and version checks without the server.
 * Every asynchronous call goes through Wait, which blocks the example thread until the service's
 * callback fires. Each signed-in identity is an OnlineDataContainer built by Player, and the save
 * cache lives in a fresh temporary folder that is deleted at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelroLix.Core;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Db;
using BelroLix.Houston.Services;
using HoustonStandIn;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// 006_BelroLixHoustonServices: starts the stand-in Houston server (port from HOUSTON_PORT, else
    /// a free one), points the services at it, and saves, uploads and reloads a save, posts and
    /// reads leaderboard scores, fetches the store, and runs StoreHelper's dates and versions.
    /// </summary>
    public static class HoustonExample
    {
        const int k_productId = 1;
        const string k_leaderboard = "stage_reached";

        public static void Run()
        {
            UnityHost.silent = true;
            int port;
            // If HOUSTON_PORT is missing or not a number, TryParse leaves port at 0.
            int.TryParse(Environment.GetEnvironmentVariable("HOUSTON_PORT"), out port);
            // A new GUID in the folder name keeps separate runs from reading each other's saves.
            string cache = Path.Combine(Path.GetTempPath(), "HoustonExample-" + Guid.NewGuid().ToString("N"));
            using (HoustonServer server = new HoustonServer(port))
            {
                Console.WriteLine("Houston stand-in at " + server.baseUrl);
                RequestManager requests = new RequestManager();
                // Every service below acts as this player; each rival gets its own container.
                OnlineDataContainer player = Player(server, "player-1", "Ana");

                Console.WriteLine("-- save data");
                SaveDataService save = new SaveDataService(requests, Path.Combine(cache, "device1"), player);
                Wait(done => save.Init(() => done(), true));
                PersistentData hero = save.GetPersistentValue("hero_model", true, false);
                // GetValue takes a default, so on an empty save it returns 1 and level becomes 42.
                hero.SetValue("level", hero.GetValue("level", 1) + 41);
                hero.SetValue("gold", 1234.5);
                // Nested records hang off a key: skill_0 is a child PersistentData of hero_model.
                hero.GetPeristentDataValue("skill_0").SetValue("unlocked", true);
                save.FlushToDisk();
                // Each record written bumps the file version; the next flush writes the bump.
                save.FlushToDisk();
                // Reads the flushed record's file straight from the first device's cache folder.
                Console.WriteLine("on disk: " + File.ReadAllText(Path.Combine(cache, "device1", "GameSave", "Private", "hero_model")));
                Console.WriteLine("file version: " + File.ReadAllText(Path.Combine(cache, "device1", "GameSave", "version")));
                Wait(done => save.UploadToCloud(() => done(), true));
                Console.WriteLine("uploaded; a second device loads it from the cloud:");
                // Same player container but a different cache folder, so this service starts with
                // no local save file.
                SaveDataService otherDevice = new SaveDataService(requests, Path.Combine(cache, "device2"), player);
                Wait(done => otherDevice.Init(() => done(), true));
                PersistentData loaded = otherDevice.GetPersistentValue("hero_model", true, false);
                Console.WriteLine("level " + loaded.GetValue("level", 0) + ", gold " + loaded.GetValue("gold", 0.0) + ", skill_0 unlocked " + loaded.GetPeristentDataValue("skill_0").GetValue("unlocked", false));

                Console.WriteLine("-- leaderboard");
                LeaderboardService leaderboard = new LeaderboardService(requests, player);
                string[] rivals = { "Bo", "Cy", "Di", "Ed" };
                // Two rivals hold 120, the score the player posts next, so there are entries above
                // (150), equal (120) and below (90).
                int[] rivalScores = { 90, 120, 120, 150 };
                for (int i = 0; i < rivals.Length; i++)
                {
                    LeaderboardService rival = new LeaderboardService(requests, Player(server, "rival-" + i, rivals[i]));
                    // Each rival posts through its own service and sign-in; the extra string tags
                    // the score.
                    Post(rival, rivalScores[i], "guitar=" + i);
                }
                Console.WriteLine("register 120: " + Post(leaderboard, 120, "guitar=7"));
                LeaderboardDataRecieved[] mine = null;
                // The lambda stores the result before calling done(), so the local holds it once
                // Wait returns.
                Wait(done => leaderboard.GetScoreFromLeaderboard((status, result) => { mine = result; done(); }, k_leaderboard));
                Console.WriteLine("read back: " + string.Join(", ", mine.Select(Describe)));
                SurroundScoreData around = null;
                Wait(done => leaderboard.GetSurroundScores((status, result) => { around = result; done(); }, k_leaderboard, 1));
                Console.WriteLine("to beat: " + string.Join(", ", around.ToBeat.Select(Describe)));
                Console.WriteLine("identical: " + string.Join(", ", around.Identical.Select(Describe)));
                Console.WriteLine("beaten: " + string.Join(", ", around.Beaten.Select(Describe)));

                Console.WriteLine("-- store");
                StoreService store = new StoreService(requests, cache, player);
                Wait(done => store.Init(() => done()));
                JsonStoreData storeData = store.GetStoreData();
                Console.WriteLine("items: " + string.Join(", ", storeData.items.Select(item => item.id + " " + item.title)));
                // Primary trades are printed with their product ids, next to the version from the
                // product config.
                Console.WriteLine("real-money trades for version " + player.productConfig.version + ": " + string.Join(", ", storeData.primaryTrades.Select(trade => trade.id + " " + trade.productId)));
                Console.WriteLine("item trades: " + string.Join(", ", storeData.secondaryTrades.Select(trade => trade.id + " for " + trade.cost.quantity + " of item " + trade.cost.itemId)));
            }

            Console.WriteLine("-- store helper");
            // Each parse passes a fallback date, so even the unparseable "soon" below yields
            // something to format.
            DateTime date = StoreHelper.ParseDateWithFallback("2016-03-05 09:07:03", StoreHelper.k_defaultStartDate);
            Console.WriteLine("parse \"2016-03-05 09:07:03\" -> " + StoreHelper.FormatDateTime(date));
            Console.WriteLine("parse \"soon\" -> " + StoreHelper.FormatDateTime(StoreHelper.ParseDateWithFallback("soon", StoreHelper.k_defaultEndDate)));
            // The pairs compare numeric against text ordering (1.10 against 1.9) and a missing
            // trailing part (1.2 against 1.2.0).
            Console.WriteLine("1.10 >= 1.9: " + StoreHelper.IsVersionGreaterOrEqual("1.10", "1.9"));
            Console.WriteLine("1.2 >= 1.2.0: " + StoreHelper.IsVersionGreaterOrEqual("1.2", "1.2.0"));
            // The arguments are the value, then the lower and upper bounds; 1.5 lies between them
            // and 2.0 lies above.
            Console.WriteLine("1.5 in [1.0, 1.9]: " + StoreHelper.IsInVersion("1.5", "1.0", "1.9"));
            Console.WriteLine("2.0 in [1.0, 1.9]: " + StoreHelper.IsInVersion("2.0", "1.0", "1.9"));
            // Runs after the server's using block has ended, and removes both device folders and
            // the store cache together.
            Directory.Delete(cache, true);
        }

        /// <summary>A signed-in player's view of the Houston services, with the server's URLs.</summary>
        static OnlineDataContainer Player(HoustonServer server, string federatedId, string name)
        {
            // Sets the three service URLs and the product identity, and builds a signed-in profile
            // whose token comes from the server.
            OnlineDataContainer db = new OnlineDataContainer();
            db.gameEnvironment.userProfileURL = server.userProfileURL;
            db.gameEnvironment.leaderBoardURL = server.leaderBoardURL;
            db.gameEnvironment.dynamicStoreURL = server.dynamicStoreURL;
            db.productConfig.id = k_productId;
            db.productConfig.portal = "google";
            db.productConfig.version = "1.1";
            db.profileData.isOnline = true;
            db.profileData.federatedId = federatedId;
            db.profileData.username = name;
            // The token returned by SignIn for this federatedId is the one the services carry for
            // this player.
            db.profileData.vallaraAccessToken = server.SignIn(federatedId);
            return db;
        }

        static AsynCallStatus Post(LeaderboardService service, int value, string extra)
        {
            // Starts as FAIL, so a callback that never sets a status still reads as failure.
            AsynCallStatus posted = AsynCallStatus.FAIL;
            LeaderboardScore score = new LeaderboardScore();
            score.Value = value;
            score.Extra = extra;
            Wait(done => service.RegisterScoreOnLeaderboard(status => { posted = status; done(); }, k_leaderboard, score));
            return posted;
        }

        static string Describe(LeaderboardDataRecieved record)
        {
            return record.Name + " " + record.Score + " (" + record.Extra + ")";
        }

        /// <summary>Starts a call and waits for its callback (they come on the HTTP client's threads).</summary>
        static void Wait(Action<Action> call)
        {
            // ManualResetEventSlim lets this thread block until done.Set is called from whichever
            // thread runs the callback.
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                call(done.Set);
                // Ten seconds bounds each call, so a call that never answers ends in a
                // TimeoutException instead of a hang.
                if (!done.Wait(TimeSpan.FromSeconds(10)))
                {
                    throw new TimeoutException("no answer from Houston");
                }
            }
        }
    }
}
