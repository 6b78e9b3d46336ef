/*
 * Runs the save, leaderboard and store services against a local server, each test with its own
 * server and a unique cache folder that Dispose deletes. Player builds a signed-in profile aimed
 * at that server's addresses; InitSave gives each named device its own folder under the cache, so
 * two devices share the server but not the disk. Every service call is asynchronous, and Wait
 * blocks until its callback runs or ten seconds pass. Post wraps one score submission and returns
 * the status the callback reported.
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
using Xunit;

namespace Tests.Houston
{
    /// <summary>
    /// 006's services against the stand-in Houston server, one server and one cache folder per test.
    /// </summary>
    public class HoustonServicesTests : IDisposable
    {
        const string k_leaderboard = "stage_reached";

        readonly HoustonServer m_Server = new HoustonServer();
        readonly RequestManager m_Requests = new RequestManager();
        /// <summary>
        /// A new GUID per test instance keeps parallel tests from sharing cache files.
        /// </summary>
        readonly string m_Cache = Path.Combine(Path.GetTempPath(), "HoustonTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            m_Server.Dispose();
            if (Directory.Exists(m_Cache))
            {
                Directory.Delete(m_Cache, true);
            }
        }

        OnlineDataContainer Player(string federatedId, string version = "1.1")
        {
            OnlineDataContainer db = new OnlineDataContainer();
            db.gameEnvironment.userProfileURL = m_Server.userProfileURL;
            db.gameEnvironment.leaderBoardURL = m_Server.leaderBoardURL;
            db.gameEnvironment.dynamicStoreURL = m_Server.dynamicStoreURL;
            db.productConfig.id = 1;
            db.productConfig.portal = "google";
            db.productConfig.version = version;
            db.profileData.isOnline = true;
            db.profileData.federatedId = federatedId;
            // Display names are the id in upper case, which is how the leaderboard assertions tell
            // players apart.
            db.profileData.username = federatedId.ToUpperInvariant();
            // The access token comes from signing in on the test server; tests overwrite it with
            // "expired" to force failures.
            db.profileData.vallaraAccessToken = m_Server.SignIn(federatedId);
            return db;
        }

        SaveDataService InitSave(OnlineDataContainer db, string device)
        {
            SaveDataService save = new SaveDataService(m_Requests, Path.Combine(m_Cache, device), db);
            // The service is only used once Init has called back.
            Wait(done => save.Init(() => done(), true));
            return save;
        }

        AsynCallStatus Post(OnlineDataContainer db, int value, string extra = null)
        {
            // The status starts at NOT_FOUND so that it changes only if the callback runs; Wait
            // already fails the test when no callback comes.
            AsynCallStatus posted = AsynCallStatus.NOT_FOUND;
            LeaderboardScore score = new LeaderboardScore();
            score.Value = value;
            score.Extra = extra;
            Wait(done => new LeaderboardService(m_Requests, db).RegisterScoreOnLeaderboard(status => { posted = status; done(); }, k_leaderboard, score));
            return posted;
        }

        static void Wait(Action<Action> call)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                call(done.Set);
                // A missing callback fails with "no callback" instead of hanging the run.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "no callback");
            }
        }

        [Fact]
        public void SaveData_IsFlushedToDiskAndReloadedFromTheCloudOnAnotherDevice()
        {
            OnlineDataContainer db = Player("ana");
            SaveDataService save = InitSave(db, "phone");
            PersistentData hero = save.GetPersistentValue("hero_model", true, false);
            hero.SetValue("level", 42);
            hero.GetPeristentDataValue("skill_0").SetValue("unlocked", true);
            save.FlushToDisk();
            // Records are stored as JSON in GameSave/Private under their key, with values written
            // as strings, so 42 appears as "42".
            Assert.Contains("\"level\":\"42\"", File.ReadAllText(Path.Combine(m_Cache, "phone", "GameSave", "Private", "hero_model")));

            Wait(done => save.UploadToCloud(() => done(), true));
            // The tablet's folder is empty, so its level and nested skill flag can only come from
            // the cloud copy.
            PersistentData loaded = InitSave(db, "tablet").GetPersistentValue("hero_model", true, false);

            Assert.Equal(42, loaded.GetValue("level", 0));
            Assert.True(loaded.GetPeristentDataValue("skill_0").GetValue("unlocked", false));
        }

        [Fact]
        public void SaveData_WritesChangedRecordsOnlyAndAutoUpdatedOnesAtOnce()
        {
            SaveDataService save = InitSave(Player("ana"), "phone");
            string folder = Path.Combine(m_Cache, "phone", "GameSave", "Private");
            // A record fetched with the last argument true is written as soon as a value is set,
            // before any flush; one that is only fetched is never written.
            save.GetPersistentValue("options", true, true).SetValue("volume", 0.5f);
            save.GetPersistentValue("untouched", true, false);

            Assert.True(File.Exists(Path.Combine(folder, "options")));
            save.FlushToDisk();
            Assert.False(File.Exists(Path.Combine(folder, "untouched")));
        }

        [Fact]
        public void SaveData_ANewerLocalSaveReplacesTheCloudOne()
        {
            OnlineDataContainer db = Player("ana");
            SaveDataService phone = InitSave(db, "phone");
            phone.GetPersistentValue("hero_model", true, false).SetValue("level", 5);
            phone.FlushToDisk();
            // Both flushes stay local; the cloud still holds no newer copy.
            phone.FlushToDisk();

            // The phone must be reloaded before the tablet: reloading the phone finds its local
            // save newer and replaces the cloud copy, which the tablet then reads.
            PersistentData reloaded = InitSave(db, "phone").GetPersistentValue("hero_model", true, false);
            PersistentData onTablet = InitSave(db, "tablet").GetPersistentValue("hero_model", true, false);

            Assert.Equal(5, reloaded.GetValue("level", 0));
            Assert.Equal(5, onTablet.GetValue("level", 0));
        }

        [Fact]
        public void SaveData_AnUnreadableCloudSaveIsReplacedAndAFailedRequestGoesOffline()
        {
            OnlineDataContainer db = Player("ana");
            // Posting raw text that is not JSON puts an unreadable save on the server before the
            // first init.
            Wait(done => m_Requests.MakePostRequestAsync(db.gameEnvironment.userProfileURL + "?action=game_set&productid=1&brimedex_access_token=" + db.profileData.vallaraAccessToken,
                (response, status) => done(), "data=not+json", EContentType.URL_ENCODED));
            InitSave(db, "phone");

            string cloud = null;
            Wait(done => m_Requests.MakeGetRequestAsync(db.gameEnvironment.userProfileURL + "?action=game_get&productid=1&brimedex_access_token=" + db.profileData.vallaraAccessToken,
                (response, status) => { cloud = response; done(); }));
            // The init replaced the unreadable save with a real one, which carries a fileVersion
            // field.
            Assert.Contains("fileVersion", cloud);

            db.profileData.vallaraAccessToken = "expired";
            InitSave(db, "tablet");
            // A rejected request turns the profile offline instead of failing the init.
            Assert.False(db.profileData.isOnline);
        }

        [Fact]
        public void Leaderboard_RegistersReadsBackAndRanksSurroundingScores()
        {
            OnlineDataContainer ana = Player("ana");
            ana.profileData.username = "Ana ~>"; // its Base64 has a '+'
            Post(Player("bo"), 90);
            Post(Player("cy"), 120);
            Post(Player("di"), 150);
            Post(Player("ed"), 200);
            // Ana posts 100 and then 120; only the later score with its extra text is read back.
            Assert.Equal(AsynCallStatus.SUCCESS, Post(ana, 100));
            Assert.Equal(AsynCallStatus.SUCCESS, Post(ana, 120, "guitar=2"));
            LeaderboardService leaderboard = new LeaderboardService(m_Requests, ana);

            LeaderboardDataRecieved[] mine = null;
            Wait(done => leaderboard.GetScoreFromLeaderboard((status, result) => { mine = result; done(); }, k_leaderboard));
            SurroundScoreData around = null;
            // With a range of 1, the players tied at 120 are listed as identical, the one just
            // above as to-beat and the one just below as beaten.
            Wait(done => leaderboard.GetSurroundScores((status, result) => { around = result; done(); }, k_leaderboard, 1));

            Assert.Equal(new[] { "Ana ~> 120 guitar=2 ana" }, mine.Select(r => r.Name + " " + r.Score + " " + r.Extra + " " + r.FederatedId));
            Assert.Equal(new[] { "CY", "Ana ~>" }, around.Identical.Select(r => r.Name));
            Assert.Equal(new[] { "DI" }, around.ToBeat.Select(r => r.Name));
            Assert.Equal(new[] { "BO" }, around.Beaten.Select(r => r.Name));
        }

        [Fact]
        public void Leaderboard_FailedRequestsUnreadableAnswersAndNullParametersAreReported()
        {
            OnlineDataContainer ana = Player("ana");
            ana.profileData.vallaraAccessToken = "expired";
            Assert.Equal(AsynCallStatus.FAIL, Post(ana, 10));

            // Pointing the leaderboard address at the store gives an answer the leaderboard cannot
            // read.
            ana.gameEnvironment.leaderBoardURL = m_Server.dynamicStoreURL + "?product=1&version=1.0&";
            // Status and result start as SUCCESS and an empty array, so FAIL and null prove the
            // callback replaced them.
            AsynCallStatus readStatus = AsynCallStatus.SUCCESS;
            LeaderboardDataRecieved[] read = new LeaderboardDataRecieved[0];
            Wait(done => new LeaderboardService(m_Requests, ana).GetScoreFromLeaderboard((status, result) => { readStatus = status; read = result; done(); }, k_leaderboard));
            Assert.Equal(AsynCallStatus.FAIL, readStatus);
            Assert.Null(read);

            // A null profile or a null callback is rejected at once with ArgumentException.
            Assert.Throws<ArgumentException>(() => new LeaderboardService(m_Requests, null));
            Assert.Throws<ArgumentException>(() => new LeaderboardService(m_Requests, ana).GetSurroundScores(null, ""));
        }

        [Fact]
        public void Store_FetchesTheStoreForTheGameVersionAndKeepsItWhenAFetchFails()
        {
            OnlineDataContainer db = Player("ana", "1.1");
            StoreService store = new StoreService(m_Requests, m_Cache, db);
            Wait(done => store.Init(() => done()));
            JsonStoreData fetched = store.GetStoreData();

            // An unknown product id makes the second fetch fail, and the store keeps the data it
            // already had, the same instance.
            db.productConfig.id = 99;
            Wait(done => store.Init(() => done()));

            // For version 1.1 the store lists primary trades 100 and 102.
            Assert.Equal(new uint[] { 100, 102 }, fetched.primaryTrades.Select(t => t.id));
            Assert.Equal(25u, fetched.secondaryTrades[0].cost.quantity);
            Assert.Same(fetched, store.GetStoreData());
        }

        [Fact]
        public void StoreHelper_ParsesDatesAndComparesVersions()
        {
            // Surrounding spaces are trimmed before parsing, and FormatDateTime writes the date
            // back in the same year-month-day and 24-hour order.
            DateTime date = StoreHelper.ParseDateWithFallback(" 2016-03-05 09:07:03 ", StoreHelper.k_defaultStartDate);

            Assert.Equal("2016-03-05 09:07:03", StoreHelper.FormatDateTime(date));
            // A date in another layout does not parse and yields the fallback passed in.
            Assert.Equal(StoreHelper.k_defaultEndDate, StoreHelper.ParseDateWithFallback("05/03/2016", StoreHelper.k_defaultEndDate));
            // Version parts compare as numbers, so 10 is greater than 9; "1.2" counts as lower
            // than "1.2.0", so having fewer parts loses.
            Assert.True(StoreHelper.IsVersionGreaterOrEqual("1.10", "1.9"));
            Assert.False(StoreHelper.IsVersionGreaterOrEqual("1.2", "1.2.0"));
            // The upper bound is inclusive, and a null upper bound leaves the range open.
            Assert.True(StoreHelper.IsInVersion("1.9", "1.0", "1.9"));
            Assert.False(StoreHelper.IsInVersion("2.0", "1.0", "1.9"));
            Assert.True(StoreHelper.IsInVersion("2.0", "1.0", null));
            // An empty version string is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => StoreHelper.IsVersionGreaterOrEqual("", "1.0"));
        }
    }
}
