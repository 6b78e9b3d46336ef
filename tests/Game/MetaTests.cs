/*
 * Drives the meta systems end to end: each test starts a game on an empty save folder through
 * GameTestBase, sends typed commands such as tap, click, wait and key, then checks both the text
 * ScreenOf renders and the models under dataContainer. Tests that quit and start a second
 * GameScene check what survives a restart on the same save folder. A few tests call model methods
 * directly and wait a frame so queued work completes. Scene tests end by requiring
 * UnityHost.exceptions to be empty, so errors recorded during frames still fail the test.
 */
using System;
using System.IO;
using System.Linq;
using Start;
using UI.Models;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Daily dungeon, tournament, leaderboard, achievements and stats, run through the start program's
    /// own scene code (GameScene) with typed commands on a fresh save folder.
    /// </summary>
    public class MetaTests : GameTestBase
    {
        [Fact]
        public void AWonDailyDungeonGrantsTheDailyRewardAndCountsTheDay()
        {
            GameScene scene = StartGame();
            // Click returns false when the named button cannot be pressed; on a new game the
            // dungeon cannot be started yet.
            Assert.False(scene.Click("startDungeonButton"));
            // The taps before and after starting are what this test relies on to open the dungeon
            // and then win it, which the claimButton check below confirms.
            Run(scene, "tap 600", "click startDungeonButton", "click confirmButton", "tap 400");
            DailyDungeonModel dungeon = scene.dataContainer.dailyDungeonModel;
            Assert.Contains("claimButton", ScreenOf(scene));
            // Gold is read before claiming so the reward shows as an increase whatever its amount.
            double gold = scene.dataContainer.currencyModel.softCurrency;

            scene.Command("click claimButton", Console.Out);
            // The wait lets the frames after the claim run before the models are checked.
            scene.Command("wait 3", Console.Out);

            Assert.Equal(1, dungeon.consecutiveDays);
            Assert.True(scene.dataContainer.currencyModel.softCurrency > gold);
            // Claimed for today: the button is gone until tomorrow.
            Assert.False(scene.Click("startDungeonButton"));
            // The refused click leaves the streak at 1, so a second claim on the same day is not
            // counted.
            Assert.Equal(1, dungeon.consecutiveDays);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ATournamentJoinedThroughItsButtonsRanksThePlayerKeepsItsOpponentsAndPaysOut()
        {
            GameScene first = StartGame(true);
            // The debug menu raises the stage twelve times so the prestige in the third menu can
            // be confirmed; the tournament is then joined through its own button and confirm.
            Run(first, new[] { "click debugMenuButton" }.Concat(Enumerable.Repeat("click increaseStageButton", 12))
                .Concat(new[] { "click backButton", "click m_MenuButtons[2]/menuButton", "click prestigeBtn", "click ConfirmedPressed", "wait 5",
                    "click tournamentButton", "click confirmButton", "wait 2" }).ToArray());
            // Joining plays the encore moment: a second encore.
            Assert.Equal(2, first.dataContainer.statTrackingModel[Data.StatTrackingData.EStatType.Encores]);
            // Killing the first stage's boss moves the player to stage 2, which the tournament
            // keeps as its best level.
            RunUntil(first, "tap", () => first.dataContainer.progressionModel.stageProgression == 2);
            first.Command("click tournamentButton", Console.Out);
            TournamentModel tournament = first.dataContainer.tournamentModel;
            Assert.True(tournament.tournamentActive);
            Assert.Equal(2, tournament.playerMaxLevel);
            // The status popup lists the player under the name the model reports.
            Assert.Contains("statusPopupView/itemContainer/itemPrefab(Clone)/nameText: " + tournament.GetPlayerName(), ScreenOf(first));
            // Names are sorted so the comparison after the restart does not depend on the
            // opponents' order.
            string[] names = tournament.opponents.Select(o => o.opponentName).OrderBy(n => n).ToArray();
            Assert.Equal(first.dataContainer.tournamentData.numberOfOpponents, names.Length);
            first.Command("quit", Console.Out);

            // A second run on the same save folder must load the same opponents rather than draw
            // new ones, and keeps the ghost recording that joining started.
            GameScene second = NewGame(true);
            tournament = second.dataContainer.tournamentModel;
            Assert.Equal(names, tournament.opponents.Select(o => o.opponentName).OrderBy(n => n).ToArray());
            Assert.True(second.dataContainer.ghostModel.recording);
            // Resetting through the debug menu ends the tournament, so the tournament button now
            // opens the finish popup with its prize.
            Assert.Contains("finishPopup/prizeView/rewardText", Run(second, "click debugMenuButton", "click resetTournamentButton", "click backButton", "wait 1", "click tournamentButton"));

            second.Command("click claimButton", Console.Out);

            Assert.True(tournament.rewardClaimed);
            // Claiming marks the reward as taken, but the tournament is still not reported
            // complete.
            Assert.False(tournament.tournamentComplete);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ABossKillRegistersTheGigOnTheLeaderboardThatTheButtonShows()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            // Recording starts before the boss kill so the ghost holds that stage's time.
            data.ghostModel.StartRecording();
            RunUntil(scene, "tap", () => data.progressionModel.stageProgression == 2);
            Run(scene, "click leaderboardButton", "wait 1");
            // Reaching stage 2 posts the highest level to the leaderboard, which shows up in the
            // log.
            Assert.Contains(UnityHost.logs, line => line.Contains("highest_level_reached"));

            // Upload and load each complete over frames, hence the wait after each.
            data.ghostModel.UploadGhost();
            scene.Command("wait 1", Console.Out);
            data.leaderboardModel.LoadLeaderboard(data.tournamentData.numberOfOpponents);
            scene.Command("wait 1", Console.Out);

            var ghosts = new TournamentOpponent[2];
            // Two slots are asked for, but only the player's own ghost exists, so one is filled,
            // carrying the single stage time recorded.
            Assert.Equal(1, data.leaderboardModel.GetGhostDataOpponents(2, ref ghosts));
            Assert.Equal(data.tournamentModel.GetPlayerName(), ghosts[0].opponentName);
            Assert.Single(ghosts[0].times);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void StatsCountAndAchievementsUnlockOnTheirScreens()
        {
            GameScene scene = StartGame();
            // 120 taps pass the first tap achievement's 100, so the achievement screen shows its
            // notification and a full bar.
            string achievements = Run(scene, "tap 120", "click achievementsButton");
            Assert.Contains("AchievementNotificationView/m_Text: ", achievements);
            Assert.Contains("m_ProgressText: 100 / 100", achievements);

            scene.Command("click statsButton", Console.Out);

            Assert.Contains("itemPrefab(Clone)/m_Field: 120", ScreenOf(scene));
            // Escape closes only the stats screen and returns to the achievement screen beneath
            // it.
            Assert.DoesNotContain("StatsScreenView", Run(scene, "key escape"));
            Assert.Contains("AchievementScreenView", ScreenOf(scene));
            Assert.Equal(120, scene.dataContainer.statTrackingModel[Data.StatTrackingData.EStatType.TapCount]);
            // Setting the encore count directly and waiting a frame reports the achievement at 100
            // percent under the id of the first store entry.
            scene.dataContainer.statTrackingModel[Data.StatTrackingData.EStatType.Encores] = 1;
            scene.Command("wait 1", Console.Out);
            Assert.Contains(MSDK.Achievement_ResultAchievement(MSDK.msdk_NetworkId.GOOGLE),
                a => a.achievementId == scene.dataContainer.storeAchievementData[0].androidProdAchievementID && a.percentComplete == 100);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheStreakAndTheDungeonStartFollowTheUtcDay()
        {
            DailyDungeonModel dungeon = StartGame().dataContainer.dailyDungeonModel;
            // Dates one day back keep the streak unbroken.
            dungeon.consecutiveDays = 3;
            dungeon.lastDailyCompletedDate = DateTime.UtcNow.AddDays(-1);
            dungeon.lastDailyStartedDate = DateTime.UtcNow.AddDays(-1);
            Assert.Equal(3, dungeon.consecutiveDays);
            // A start dated yesterday does not count as a dungeon started today.
            Assert.False(dungeon.dailyDungeonStarted);

            // Two days since the last completion break the streak, and reading consecutiveDays
            // then gives 0.
            dungeon.lastDailyCompletedDate = DateTime.UtcNow.AddDays(-2);

            Assert.Equal(0, dungeon.consecutiveDays);
        }

        [Fact]
        public void AnOpponentsLevelFollowsItsTimes()
        {
            // Times 10 and 25 are the marks at which each level is passed: at 10 none is passed
            // yet, giving level 1; at 20 the first is, giving 2; at 30 both are, giving 3.
            var opponent = new TournamentOpponent("a", new[] { 10, 25 });

            Assert.Equal(1, opponent.GetLevel(10));
            Assert.Equal(2, opponent.GetLevel(20));
            Assert.Equal(3, opponent.GetLevel(30));
        }

        [Fact]
        public void AGhostRecordsStageTimesAndARunStartedMidwayIsDropped()
        {
            GameScene first = StartGame();
            ProgressionModel progression = first.dataContainer.progressionModel;
            RunUntil(first, "tap", () => progression.stageProgression == 2);
            TournamentGhostRecordingModel ghost = first.dataContainer.ghostModel;
            // Recording begins at stage 2, partway through the run, and stops after one more
            // stage.
            ghost.StartRecording();
            RunUntil(first, "tap", () => progression.stageProgression == 3);
            ghost.SaveGhost();
            // Saving writes the ghost as a colon-separated string, name first, the same shape as
            // the leaderboard entries' extra field.
            Assert.StartsWith("TestGhostData:1:", ghost.savedGhostString);
            first.Command("quit", Console.Out);

            GameScene second = StartGame();

            // A recording started midway is not resumed by the next start.
            Assert.False(second.dataContainer.ghostModel.recording);
        }

        [Fact]
        public void AnAchievementUnlocksAtItsThresholdAndMovesToTheNext()
        {
            GameScene scene = StartGame();
            // 99 taps leave the tap count one short of the first threshold, 100.
            Run(scene, "tap 99");
            DataContainer data = scene.dataContainer;
            AchievementModel taps = data.achievementModelList.First(a => a.achievementData.statType == Data.StatTrackingData.EStatType.TapCount);
            Assert.False(taps.thresholdMet);
            data.statTrackingModel[Data.StatTrackingData.EStatType.TapCount] += 1;
            Assert.True(taps.thresholdMet);

            // Claiming at 100 moves the achievement on to its next threshold, 1000, which is not
            // met yet.
            Assert.True(taps.ClaimReward());

            Assert.False(taps.thresholdMet);
            Assert.Equal(1000, taps.threshold);
        }

        [Fact]
        public void APlayerSharingItsNicknameStillMeetsTheGhostsAroundItsOwnScore()
        {
            Directory.CreateDirectory(Path.Combine(m_Save, "MSDK"));
            // The local leaderboard file is written before the game starts so it is read at
            // startup. The JSON uses single quotes, converted to double quotes, to keep the
            // literal readable. Two entries share the name Ann, and one of them carries the
            // player's own federatedId.
            File.WriteAllText(Path.Combine(m_Save, "MSDK", "local.json"), ("{'federatedId':'me','leaderboards':{'tournament_ghosts':[" +
                "{'federatedId':'other','name':'Ann','rawValue':9,'extra':'Ann:1:5'},{'federatedId':'me','name':'Ann','rawValue':5,'extra':'Ann:1:7'}," +
                "{'federatedId':'low','name':'Bob','rawValue':1,'extra':'Bob:1:9'}]}}").Replace('\'', '"'));
            GameScene scene = StartGame();
            LeaderboardModel leaderboard = scene.dataContainer.leaderboardModel;
            leaderboard.LoadLeaderboard(2);
            scene.Command("wait 1", Console.Out);

            var ghosts = new TournamentOpponent[3];
            // Three slots are offered but only two opponents come back; their first times are
            // sorted so the check ignores their order.
            Assert.Equal(2, leaderboard.GetGhostDataOpponents(3, ref ghosts));
            Assert.Equal(new[] { 7, 9 }, ghosts.Take(2).Select(ghost => ghost.times[0]).OrderBy(time => time));
        }

        [Fact]
        public void ArtificialOpponentsWithMoreBurstsThanLevelsGetATimeForEachLevel()
        {
            GameScene scene = StartGame();
            DataContainer data = scene.dataContainer;
            // Four or five bursts per day against a lowest maximum level of 3 give more bursts
            // than levels.
            data.artificialOpponentData.lowestMaximumLevel = 3;
            data.artificialOpponentData.minNumberOfBurstsPerDay = 4;
            data.artificialOpponentData.maxNumberOfBurstsPerDay = 5;
            var opponents = new TournamentOpponent[1];

            data.leaderboardModel.GenerateArtificialOpponents(0, ref opponents);

            // Even with surplus bursts, every level must still get a positive time.
            Assert.All(opponents[0].times, time => Assert.True(time > 0));
        }
    }
}
