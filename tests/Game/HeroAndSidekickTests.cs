/*
 * Runs the hero and bandmate systems through a fresh GameScene per test: the hero menu and its buy
 * amounts, hiring and levelling bandmates, quick buy, skill buffs and their countdowns, outfits,
 * and the cannon, crowd and flash effects. Each test clicks through the menus with Run or Click
 * and checks the models in the scene's DataContainer. Some tests call the models directly to pin
 * down the rules behind the menus: level costs per amount, cooldowns and buff endings. Timestamps
 * such as startOfActivation are moved back so a test can skip real minutes.
 */
using System;
using System.Linq;
using Start;
using UI.Models;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Hero menu, sidekicks, quick buy, active skills and buffs, hero customization: each job
    /// through the start program's scene (GameScene) with typed commands, then the rules they rest on.
    /// </summary>
    public class HeroAndSidekickTests : GameTestBase
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test plays its own freshly started scene.
        /// </summary>
        private readonly GameScene m_Scene;

        public HeroAndSidekickTests()
        {
            m_Scene = StartGame();
        }

        private DataContainer data { get { return m_Scene.dataContainer; } }

        [Fact]
        public void TheHeroMenuLevelsTheHeroAndUnlocksASkill()
        {
            data.currencyModel.AddSoftCurrency(100);
            Run(m_Scene, "click m_MenuButtons[0]/menuButton", "click heroItemView/upgradeButton");

            Assert.Equal(2, data.heroModel.level);
            // One hero level costs 5 of the 100 gold added, leaving 95.
            Assert.Equal(95, data.currencyModel.softCurrency);
            Assert.Contains("HeroMenuView/heroItemView/itemLevelText: Lv. 2", ScreenOf(m_Scene));

            Run(m_Scene, "click amountToggleBtn");
            Assert.Contains("HeroMenuView/amountToggleBtn/denominationText: x10", ScreenOf(m_Scene));

            // Two more clicks move the amount from x10 to Max. Buying at Max takes as many levels
            // as the gold allows, enough to reach the first skill's unlock level.
            Run(m_Scene, "click amountToggleBtn", "click amountToggleBtn", "click heroItemView/upgradeButton");
            Assert.Contains("HeroMenuView/amountToggleBtn/denominationText: Max", ScreenOf(m_Scene));
            Assert.True(data.heroModel.level >= data.skillModelList[0].unlockLevel);

            data.currencyModel.AddSoftCurrency(data.skillModelList[0].nextLevelCost);
            // The short wait lets the skill row update before its upgrade button is clicked.
            Run(m_Scene, "wait 0.1", "click skillItemPrefab(Clone)/upgradeButton");
            Assert.Equal(1, data.skillModelList[0].level);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void AHiredSidekickAttacksOnItsOwnAndShowsItsInfo()
        {
            data.currencyModel.AddSoftCurrency(100);
            Run(m_Scene, "click m_MenuButtons[1]/menuButton", "click lvlUpBtn");
            Assert.Equal(1, data.sidekickModelList[0].level);
            double health = data.enemyModel.enemyHealth;
            // Waits in 0.1-second steps until the enemy's health drops, which shows the hired
            // bandmate attacking on its own.
            RunUntil(m_Scene, "wait 0.1", () => data.enemyModel.enemyHealth < health);
            Assert.True(data.enemyModel.enemyHealth < health);
            // Its row fills towards the bandmate's next skill.
            UI.Views.SidekickMenuItemView row = UnityHost.Roots().SelectMany(x => x.GetComponentsInChildren<UI.Views.SidekickMenuItemView>()).First();
            Assert.True(row.skillLevelUp.fillAmount > 0);
            // The row's fill matches the model's progress towards the next skill exactly.
            Assert.Equal(data.sidekickModelList[0].GetNextSkillProgress(), row.skillLevelUp.fillAmount);

            // Only the revealed bandmates (the first two now) can be hired, whatever the gold.
            data.currencyModel.AddSoftCurrency(1e6);
            Run(m_Scene, "wait 0.1");
            Assert.False(m_Scene.Click("lvlUpBtn#3"));
            Assert.Equal(0, data.sidekickModelList[2].level);

            // Ten levels past the first skill's level are paid for and play the unlock effect.
            Run(m_Scene, "click denominationBtn", "wait 0.1");
            // The expected gold is taken after switching to x10, so the cost used is for ten
            // levels: level 1 to 11.
            double gold = data.currencyModel.softCurrency - data.sidekickModelList[0].nextLevelCost;
            Run(m_Scene, "click lvlUpBtn");
            Assert.Equal(11, data.sidekickModelList[0].level);
            Assert.Equal(gold, data.currencyModel.softCurrency);

            Run(m_Scene, "click heroBtn");
            Assert.Contains("SidekickInfoView/sidekickNameText", ScreenOf(m_Scene));
            Run(m_Scene, "click closeViewBtn");
            Assert.DoesNotContain("SidekickInfoView", ScreenOf(m_Scene));
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ABurnoutAndARevivalTellTheSidekickItsAttackSpeed()
        {
            SidekickModel sidekick = data.sidekickModelList[0];
            sidekick.level = 1;
            var speeds = new System.Collections.Generic.List<double>();
            // Every attack-speed change is recorded in order.
            sidekick.onAttackSpeedChangedCB += speed => speeds.Add(speed);

            sidekick.StartBurnout(60f);
            Run(m_Scene, "wait 0.1");
            sidekick.Revive();
            Run(m_Scene, "wait 0.1");

            // The burnout reports double.MaxValue and the revival reports the normal attack speed:
            // exactly two calls.
            Assert.Equal(new[] { double.MaxValue, sidekick.attackSpeed }, speeds);
        }

        [Fact]
        public void QuickBuyLevelsTheHeroAndTheNextSidekick()
        {
            // Exactly enough gold: the quick buy's tutorial step ends with the click it waits for.
            Run(m_Scene, "tap", "wait 3");
            // Tops the gold up to exactly the cost of levels 1 and 2. Example: gold 3 with costs 5
            // and 6 adds 8, making 11, and both buys together spend it down to 0.
            data.currencyModel.AddSoftCurrency(data.formulaData.CalculateHeroCost(1) + data.formulaData.CalculateHeroCost(2) - data.currencyModel.softCurrency);
            Run(m_Scene, "click m_MenuButtons[0]/menuButton", "click heroItemView/upgradeButton", "click closeBtn", "wait 0.5");
            Assert.Equal("QuickBuyMainHeroSequence", data.onboardingModel.currentSequence?.GetType().Name);
            Run(m_Scene, "click QuickBuyMainHeroView/levelUpButton");
            Assert.Equal(3, data.heroModel.level);
            Assert.Equal(0d, data.currencyModel.softCurrency);

            data.currencyModel.AddSoftCurrency(100);
            // Hires the first bandmate, then quick buy gives it its second level.
            Run(m_Scene, "click m_MenuButtons[1]/menuButton", "click lvlUpBtn", "click closeButton", "click QuickBuySidekickView/levelUpButton");
            Assert.Equal(2, data.sidekickModelList[0].level);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void ASkillButtonRunsItsBuffWithACountdownAndExplainsIt()
        {
            SkillModel skill = data.skillModelList.First(x => x.skillData.skillEffect == Data.SkillData.ESkillEffect.CriticalTaps);
            skill.level = 1;
            double chance = data.heroModel.criticalChance;

            // Clicking the skill's view starts the skill; the wait lets the buff popup and
            // countdown appear.
            Run(m_Scene, "wait 0.5", "click SkillView" + data.skillModelList.IndexOf(skill), "wait 1");

            Assert.True(skill.IsActive());
            Assert.Equal(chance + skill.currentBonus, data.heroModel.criticalChance, 6);
            string screen = ScreenOf(m_Scene);
            Assert.Contains("BuffPopupView/abilityName: Power Chords", screen);
            Assert.Matches("ActiveAbility.*: 0\\d:\\d\\d", screen);
            // The countdown shows minutes and rounded-up seconds.
            skill.startOfActivation = DateTime.UtcNow.AddSeconds(125.3 - skill.skillDuration);
            Assert.Contains(": 02:06", Run(m_Scene, "wait 0.1"));
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void AnOutfitBoughtWithHardCurrencyAppliesItsBuff()
        {
            VariationModel outfit = data.variationModelList.First(x => x.variationData.unlockCriteria == Data.HeroVariationData.EUnlockCriteria.HardCurrencyPurchase);
            // Adds exactly the outfit's gem price, so the gem balance must be 0 after the buy.
            data.currencyModel.AddHardCurrency(outfit.unlockHCRequired);
            double critDamage = data.heroModel.criticalDamage;
            Run(m_Scene, "click m_MenuButtons[0]/menuButton", "click customizeHeroButton", "click bandanaTab/toggleButton");
            Assert.Contains("HeroInfoView/critChanceText: 5%", ScreenOf(m_Scene));

            // The last interactable customization button on the bandana tab is taken to be this
            // outfit's buy button.
            UnityEngine.UI.Button buy = UnityHost.Roots().SelectMany(x => x.GetComponentsInChildren<UI.Views.CustomizationItemView>())
                .Where(x => x.actionButton.IsInteractable()).Last().actionButton;
            UnityHost.Click(buy);
            Run(m_Scene, "wait 0.1");
            Assert.True(outfit.unlocked);
            Assert.Equal(0, data.currencyModel.hardCurrency);
            Assert.Equal(critDamage + outfit.variationData.buffAmount, data.heroModel.criticalDamage, 6);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheFollowRewardUnlocksTheFollowerOutfitsOnce()
        {
            double chance = data.heroModel.criticalChance;
            Run(m_Scene, "click m_MenuButtons[0]/menuButton", "click customizeHeroButton", "click shopOutfitSetButton", "click m_DefaultObject");
            // The follow reward's outfits add 0.01 to the hero's critical chance.
            Assert.Equal(chance + 0.01, data.heroModel.criticalChance, 6);

            // Once claimed, the follow button can't be clicked again, and the chance doesn't rise
            // a second time.
            Assert.False(m_Scene.Click("shopOutfitSetButton"));
            Assert.Equal(chance + 0.01, data.heroModel.criticalChance, 6);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheCannonFiresForItsSkillOnceItsStagePartIsUnlocked()
        {
            UI.Views.CannonView cannon = Find<UI.Views.CannonView>("CannonView0");
            data.skillModelList[0].level = 1;
            Run(m_Scene, "wait 0.5", "click SkillView0", "wait 0.1");
            // The cannon doesn't fire before its stage part is owned.
            Assert.False(cannon.firingEffect.activeSelf);

            data.perkModelList.First(x => x.perkData.stagePartNumber == cannon.stagePartNeeded).LevelUp(false);
            // Clearing the cooldown lets the same skill be used again straight away.
            data.skillModelList[0].startOfCooldown = DateTime.MinValue;
            Run(m_Scene, "wait 0.1", "click SkillView0", "wait 0.1");
            Assert.True(cannon.firingEffect.activeSelf);
            // The firing effect turns off once instantFireDuration has passed.
            Run(m_Scene, "wait " + (cannon.instantFireDuration + 0.1f));
            Assert.False(cannon.firingEffect.activeSelf);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheHeroAndASidekickFlashWhenTheyLevel()
        {
            CharacterFlashView heroFlash = Find<UI.Views.HeroView>("HeroView").GetComponentsInChildren<CharacterFlashView>(true)[0];
            CharacterFlashView sidekickFlash = Find<UI.Views.SidekickView>("SidekickView0").GetComponentsInChildren<CharacterFlashView>(true)[0];
            data.currencyModel.AddSoftCurrency(100);
            Run(m_Scene, "click m_MenuButtons[0]/menuButton", "click heroItemView/upgradeButton", "wait 0.1");
            // A level-up sets the flash material's _Intensity above zero.
            Assert.True(heroFlash.GetComponentsInChildren<SVGImporter.SVGRenderer>(true)[0].opaqueMaterial.GetFloat("_Intensity") > 0);

            Run(m_Scene, "click closeBtn", "click m_MenuButtons[1]/menuButton", "click lvlUpBtn", "wait 0.1");
            Assert.True(sidekickFlash.GetComponentsInChildren<SVGImporter.SVGRenderer>(true)[0].opaqueMaterial.GetFloat("_Intensity") > 0);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void TheCrowdGrowsWithTheFans()
        {
            Gameplay.Views.CrowdMemberView[] members() => Find<Gameplay.Views.CrowdView>("CrowdView").GetComponentsInChildren<Gameplay.Views.CrowdMemberView>();
            int before = members().Length;
            data.progressionModel.prestigePoints = 30;
            Run(m_Scene, "wait 0.1");
            // Thirty fans add three crowd members.
            Assert.Equal(before + 3, members().Length);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void EachKindOfVariationAppliesItsBuffAndAnOwnedOneIsEquipped()
        {
            double chance = data.heroModel.criticalChance;
            double damage = data.heroModel.damageMultiplier;
            double fans = data.progressionModel.prestigeBonus;
            foreach (string name in new[] { "BandanaFlame", "GuitarFlyingV", "BodyGold" })
            {
                data.variationModelList.First(x => x.variationData.name == name).UnlockVariation();
            }
            // Each unlock adds its own buff at once: +0.01 crit chance, +0.15 damage, and +0.1
            // prestige bonus.
            Assert.Equal(chance + 0.01, data.heroModel.criticalChance, 6);
            Assert.Equal(damage + 0.15, data.heroModel.damageMultiplier, 6);
            Assert.Equal(fans + 0.1, data.progressionModel.prestigeBonus, 6);

            Run(m_Scene, "wait 0.1", "click m_MenuButtons[0]/menuButton", "click customizeHeroButton", "click bandanaTab/toggleButton");
            UnityHost.Click(UnityHost.Roots().SelectMany(x => x.GetComponentsInChildren<UI.Views.CustomizationItemView>())
                .First(x => x.itemNameText.text == "Flame Bandana").actionButton);
            Run(m_Scene, "wait 0.1");
            int flame = data.bandanaVariationData.FindIndex(x => x.name == "BandanaFlame");
            // Equipping the owned bandana stores its index in bandanaVariationData as the hero's
            // bandana ID and turns on the matching object on the hero.
            Assert.Equal(flame, data.heroModel.currentBandanaVariationID);
            Assert.True(Find<UI.Views.HeroView>("HeroView").bandanaVariations[flame].activeSelf);
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void AGoldPileUsedFromTheInventoryTicksWithoutACountdown()
        {
            int slot = data.inventoryModel.AddConsumable(data.consumableData.First(x => x.name == "GoldPile"));
            // Only the absence of exceptions is checked while the gold pile is used.
            Run(m_Scene, "wait 0.1", "click m_ConsumableViewList" + slot, "wait 1");
            Assert.Empty(UnityHost.exceptions);
        }

        [Fact]
        public void LevelCostsSumTheLevelsOfTheDenomination()
        {
            HeroModel hero = data.heroModel;
            data.mainHeroMenuModel.NextDenomination();
            hero.UpdateModel();
            // One step takes the amount to x10, so the cost is the sum of the costs of levels 1
            // through 10.
            double tenLevels = Enumerable.Range(1, 10).Sum(x => data.formulaData.CalculateHeroCost(x));
            Assert.Equal(10, hero.nextLevel);
            Assert.Equal(tenLevels, hero.nextLevelCost);

            data.mainHeroMenuModel.NextDenomination();
            data.mainHeroMenuModel.NextDenomination();
            // At Max, the gold added is one coin short of paying for an eleventh level, so the buy
            // stays at ten levels and the same cost.
            data.currencyModel.AddSoftCurrency(tenLevels + data.formulaData.CalculateHeroCost(11) - 1);
            hero.UpdateModel();
            Assert.Equal(MenuModel.EDenomination.max, data.mainHeroMenuModel.denomination);
            Assert.Equal(10, hero.nextLevel);
            Assert.Equal(tenLevels, hero.nextLevelCost);
        }

        [Fact]
        public void WithoutEnoughGoldTheHeroCannotLevel()
        {
            Run(m_Scene, "click m_MenuButtons[0]/menuButton");
            Assert.False(m_Scene.Click("heroItemView/upgradeButton"));

            data.mainHeroMenuModel.NextDenomination();
            data.mainHeroMenuModel.NextDenomination();
            data.mainHeroMenuModel.NextDenomination();
            data.heroModel.UpdateModel();
            // With no gold, Max still offers one level, which can't be afforded, and the hero
            // stays at level 1.
            Assert.Equal(1, data.heroModel.nextLevel);
            Assert.False(data.heroModel.canAfford);
            Assert.Equal(1, data.heroModel.level);
        }

        [Fact]
        public void ASkillWaitsOutItsCooldownAndItsBuffEndsAfterItsDuration()
        {
            SkillModel skill = data.skillModelList.First(x => x.skillData.skillEffect == Data.SkillData.ESkillEffect.CriticalTaps);
            skill.level = 1;
            double chance = data.heroModel.criticalChance;
            skill.Activate(1, true);
            Assert.False(skill.canActivate);

            // Backdating the cooldown makes the skill ready again while its buff is still running.
            skill.startOfCooldown = DateTime.UtcNow.AddSeconds(-skill.cooldownDuration);
            Assert.True(skill.canActivate);
            Assert.True(skill.IsActive());

            skill.startOfActivation = DateTime.UtcNow.AddSeconds(-skill.skillDuration);
            Run(m_Scene, "wait 0.2");
            Assert.False(skill.IsActive());
            // Once the duration has passed, the buff ends and the critical chance returns to its
            // value from before.
            Assert.Equal(chance, data.heroModel.criticalChance, 6);
        }
    }
}
