/*
 * Runs MSDK's static wrappers in-process against a temporary save folder per test, so profile,
 * leaderboard, mail and store calls can be checked end to end. The constructor resets UnityHost,
 * points it at that folder and the game's Resources, and initializes MSDK in that order. Switching
 * devices means calling OpenDevice again with another folder: profile init runs again, so whatever
 * the first folder saved is seen only when that folder is reopened. Dispose turns paid purchases
 * off again and deletes every folder a test may have created.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.BelroLix
{
    /// <summary>
    /// 002's MSDK.cs over the SDK stand-in: the profile, leaderboard and store keep their state
    /// (under persistentDataPath, so a second device folder starts empty), and a real-money purchase
    /// stays unpaid.
    /// </summary>
    public class MSDKTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder; the
        /// profile test also derives its second device folder from it by adding "-other".
        /// </summary>
        readonly string m_Device = Path.Combine(Path.GetTempPath(), "MSDKTests-" + Guid.NewGuid().ToString("N"));

        public MSDKTests()
        {
            UnityHost.Reset();
            UnityHost.silent = true;
            // The folders must be in place before msdk_Init, so initialization reads this test's
            // empty device and not another test's.
            OpenDevice(m_Device);
            MSDK.msdk_Init(new MSDK.msdk_InitializationFields());
        }

        public void Dispose()
        {
            // MSDK is reached only through static calls, so the paid-purchase switch is reset
            // here; otherwise a test that turned it on would leave it on for the tests after it.
            MSDK.StandIn_SetPurchasesPaid(false);
            foreach (string folder in new[] { m_Device, m_Device + "-other" })
            {
                // The "-other" folder exists only if the profile test created it, and either
                // folder may be missing, so each one is checked before the recursive delete.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>The device's save folder, with the game's resources (001_UI/Resources) found above the test's binaries.</summary>
        static void OpenDevice(string folder)
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the test binaries' folder, one parent at a time, until a folder
            // holding 001_UI/Resources is found.
            while (!Directory.Exists(Path.Combine(root, "001_UI", "Resources")))
            {
                root = Path.GetDirectoryName(root);
            }
            UnityHost.SetFolders(folder, Path.Combine(root, "001_UI", "Resources"));
            // Profile init runs after every folder switch so the profile reloads from the folder
            // just set.
            MSDK.UserProfile_CallInit();
        }

        [Fact]
        public void ProfileAndLeaderboardKeepTheirStateThroughTheWrappers()
        {
            MSDK.SocialConnection_CallConnect(MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER);
            MSDK.UserProfile_UpdateData("hero_model", "{\"level\":\"7\"}", MSDK.msdk_UserProfileDomain.GAME_REGION_DATA);
            MSDK.UserProfile_SaveGameData();
            // The score's JSON payload comes back from the lookup below as rawValue 120 and extra
            // "guitar=2".
            MSDK.msdk_UserScore created = MSDK.Leaderboard_CreateScore(MSDK.msdk_NetworkId.MSDK_NONE, "ghosts", "{\"Value\":120,\"Extra\":\"guitar=2\"}");
            MSDK.Leaderboard_AddGroup(ref created, "band");
            // The returned char is the handle for this request; its result is read with that same
            // handle.
            char request = MSDK.Leaderboard_CallRegisterScore(created);
            Assert.Equal(MSDK.msdk_Result.MSDK_SUCCESS, MSDK.Leaderboard_ResultRegisterScore(request));

            OpenDevice(m_Device + "-other");
            // Nothing saved on the first device shows up on the second, empty one. The first
            // device is then reopened so the rest of the test reads its saved data.
            Assert.Null(MSDK.UserProfile_GetData("hero_model", MSDK.msdk_UserProfileDomain.MSDK_UP_PRIVATE));
            OpenDevice(m_Device);

            MSDK.msdk_UserInfo me = new MSDK.msdk_UserInfo();
            me.federatedId = MSDK.UserProfile_GetFederateId();
            MSDK.msdk_LeaderboardOptions band = new MSDK.msdk_LeaderboardOptions();
            band.group = "band";
            // Asks only for the caller's own score, filtered to the "band" group that the
            // registered score was added to.
            MSDK.Leaderboard_CallPlayersScoresv2(MSDK.msdk_NetworkId.MSDK_NONE, "ghosts", new[] { me }, band);
            Assert.Equal(MSDK.msdk_Status.MSDK_VALID, MSDK.Leaderboard_StatusScoresv2(MSDK.msdk_NetworkId.MSDK_NONE));
            // Single also checks that exactly one score matched. Release must come after the read:
            // the final assertion expects the status to be INVALID once the result is released.
            MSDK.msdk_UserScore score = MSDK.Leaderboard_ResultScoresv2(MSDK.msdk_NetworkId.MSDK_NONE).Single();
            MSDK.Leaderboard_ReleaseScoresv2(MSDK.msdk_NetworkId.MSDK_NONE);

            Assert.Equal("{\"level\":\"7\"}", MSDK.UserProfile_GetData("hero_model", MSDK.msdk_UserProfileDomain.MSDK_PROFILEDOMAIN_GAMEDATA));
            Assert.Equal(120, score.rawValue);
            Assert.Equal("guitar=2", score.extra);
            Assert.Equal(me.federatedId, score.userInfo.federatedId);
            Assert.Equal(MSDK.msdk_Status.MSDK_INVALID, MSDK.Leaderboard_StatusScoresv2(MSDK.msdk_NetworkId.MSDK_NONE));
        }

        [Fact]
        public void TwoMailsWithOneTitleKeepTheirOwnRecipients()
        {
            MSDK.SocialConnection_CallConnect(MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER);
            MSDK.msdk_Mail forMe = MSDK.Mailbox_CreateMail("see you at the gig", "Tonight");
            // A second mail with the same title gets no recipient and is never sent, so it must
            // not take the first mail's recipient or appear in the result.
            MSDK.Mailbox_CreateMail("sold out", "Tonight");
            MSDK.Mailbox_AddRecipient(forMe, MSDK.SocialConnection_GetInfo(MSDK.msdk_NetworkId.MSDK_NETWORKID_PLAYER));
            MSDK.Mailbox_SendMail(forMe);

            Assert.Equal(new[] { "see you at the gig" }, MSDK.Mailbox_Result().Where(mail => mail.title == "Tonight").Select(mail => mail.message));
        }

        [Fact]
        public void ARealMoneyPurchaseStaysUnpaidAndItemPurchasesPayFromTheUsersItems()
        {
            // Picks the first real-money item whose first grant is tagged hard_currency, and a
            // gem-priced item that one such grant can pay for.
            MSDK.msdk_PrimaryStoreItem gems = MSDK.Store_PrimaryStore().First(trade => trade.gettings[0].args["tag"] == "hard_currency");
            MSDK.msdk_SecondaryStoreItem goldPile = MSDK.Store_SecondaryStore().First(trade => trade.priceAmount <= gems.gettings[0].amount);

            MSDK.Store_CallBuyPrimaryItem(gems);
            // The status of the unpaid attempt is kept here and only asserted at the end, after
            // the paid flow has run.
            MSDK.msdk_TransactionStatus unpaid = MSDK.Store_ResultBuyPrimaryItem(gems).transactionStatus;
            MSDK.Store_ReleaseBuyPrimaryItem(gems);
            // The unpaid purchase granted no gems, so the gem-priced item can't be bought yet and
            // the call returns null.
            Assert.Null(MSDK.Store_BuySecondaryItem(goldPile));

            // With purchases paid, the same flow succeeds and grants the gems, so the gem-priced
            // buy now goes through.
            MSDK.StandIn_SetPurchasesPaid(true);
            MSDK.Store_CallBuyPrimaryItem(gems);
            Assert.Equal(MSDK.msdk_TransactionStatus.SUCCESS_PURCHASED, MSDK.Store_ResultBuyPrimaryItem(gems).transactionStatus);
            Assert.NotNull(MSDK.Store_BuySecondaryItem(goldPile));
            MSDK.Store_CallRestoreItems();

            Assert.Equal(MSDK.msdk_TransactionStatus.FAILED, unpaid);
            Assert.Equal(new[] { (int)goldPile.itemId }, MSDK.Store_RestoreSecondaryStore());
            // Gems were granted once only, by the paid purchase. Example: a grant of 100 and a
            // price of 30 leave 70.
            Assert.Equal(gems.gettings[0].amount - goldPile.priceAmount, MSDK.Store_UserItems().Single(item => item.itemId == gems.gettings[0].itemId).amount);
            Assert.Equal(1u, MSDK.Store_UserItems().Single(item => item.itemId == goldPile.gettings[0].itemId).amount);
        }
    }
}
