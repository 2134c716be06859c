using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.Core;
using Xunit;

namespace UsefullCompanions.Tests
{
    public class BehaviorTests
    {
        /// <summary>A governor of a town with a bound village, 20 garrison troops and 10 militia.</summary>
        private static (World, Hero governor) GovernedWorld(bool castle = false)
        {
            var w = new World();
            Settlement fief = w.Town;
            // With castle set, a new settlement becomes the fief and gets a castle Town, so the
            // garrison, militia, village and governor below go to the castle while w.Town stays
            // ungoverned.
            if (castle) new Town(fief = new Settlement("Castle", w.Culture), isCastle: true);
            fief.Town.TradeTaxAccumulated = 600;
            fief.Town.ProsperityChange = 2;
            fief.Town.Loyalty = 60;
            fief.Town.GarrisonParty = new MobileParty("Garrison");
            fief.Town.GarrisonParty.AddElementToMemberRoster(w.Troop("legionary", 4), 20);
            var militia = new MobileParty("Militia") { IsMilitia = true };
            militia.AddElementToMemberRoster(w.Troop("militiaman", 1), 10);
            // The militia counts through MilitiaPartyComponent, so Town.GetNumberOfTroops gives 20
            // garrison + 10 militia = 30, the figure behind the governor's leadership XP.
            fief.MilitiaPartyComponent = new PartyComponent(militia);
            // Binding the village to the fief makes it show in BoundVillages, which is where the 5
            // steward XP per village comes from.
            new Village(new Settlement("Village", w.Culture), fief);
            Hero governor = w.Companion("Governor", w.PlayerClan, null);
            // The Governor setter also sets the hero's GovernorOf, which the castle test uses to
            // reach the fief through the governor.
            fief.Town.Governor = governor;
            return (w, governor);
        }

        private static (World, MobileParty caravan) CaravanWorld(int troops, params string[] config)
        {
            var w = new World();
            w.Troop("merc_spearman", 3, Occupation.Mercenary);
            w.Troop("merc_knight", 7, Occupation.Mercenary);                                  // above the tier allowed
            new CharacterObject("sturgian_merc", Occupation.Mercenary, new CultureObject("sturgia"), 2); // not of the town's culture
            Hero master = w.Companion("Caravan master", w.PlayerClan, null, (DefaultSkills.Leadership, 50));
            // The party constructor puts the leader in the roster first, so the guards added next
            // form stack index 1; Caravan_hiring_rules and the expected roster order rely on this.
            var caravan = new MobileParty("Caravan", master) { IsCaravan = true, PartyTradeGold = 5000 };
            caravan.AddElementToMemberRoster(w.Troop("guard", 1), troops);
            // CaravanWorld starts the campaign itself with the given config, so callers use
            // w.Campaign directly and do not call Start again.
            w.Start(config);
            return (w, caravan);
        }

        [Fact]
        public void A_governor_gains_daily_xp_from_his_town()
        {
            var (w, governor) = GovernedWorld();
            // Only one day passes after Start, so each expected value is a single day's gain
            // counted from zero.
            w.Start().Campaign.PassDay();
            Assert.Equal(60, governor.GetSkillXp(DefaultSkills.Trade));        // 600 / 10
            Assert.Equal(25, governor.GetSkillXp(DefaultSkills.Engineering));
            Assert.Equal(15, governor.GetSkillXp(DefaultSkills.Steward));      // 2 * 5 + 1 village * 5
            Assert.Equal(6, governor.GetSkillXp(DefaultSkills.Leadership));    // 30 troops / 5
            Assert.Equal(30, governor.GetSkillXp(DefaultSkills.Charm));        // 60 / 2
        }

        [Fact]
        public void A_castle_governor_gains_less_engineering_and_no_trade()
        {
            var (w, governor) = GovernedWorld(castle: true);
            governor.GovernorOf.ProsperityChange = -3;
            w.Start().Campaign.PassDay();
            // The castle has the same 600 trade tax as the town case, so the zero comes from the
            // fief being a castle and not from a lack of tax.
            Assert.Equal(0, governor.GetSkillXp(DefaultSkills.Trade));
            Assert.Equal(12, governor.GetSkillXp(DefaultSkills.Engineering));
            Assert.Equal(5, governor.GetSkillXp(DefaultSkills.Steward));       // no XP from a fall, 5 for the village
        }

        [Fact]
        public void Party_roles_gain_daily_xp()
        {
            var w = new World();
            var party = new MobileParty("Lord's party", w.Lord) { Morale = 80 };
            party.Scout = w.Companion("Scout", w.AiClan, party);
            party.Surgeon = w.Companion("Surgeon", w.AiClan, party);
            party.Quartermaster = w.Companion("Quartermaster", w.AiClan, party);
            party.PrisonRoster.AddToCounts(w.Troop("looter", 0), 8);
            // The mules count toward NumberOfPackAnimals only because their item type is Animal;
            // their amount of 4 is what the surgeon's expectation divides.
            party.ItemRoster.Add(new ItemRosterElement(new ItemObject("mule", ItemObject.ItemTypeEnum.Animal, 100), 4));
            w.Start().Campaign.PassDay();
            Assert.Equal(16, party.Scout.GetSkillXp(DefaultSkills.Roguery));         // 8 prisoners * 2
            Assert.Equal(2, party.Surgeon.GetSkillXp(DefaultSkills.Steward));        // 4 pack animals / 2
            Assert.Equal(30, party.Quartermaster.GetSkillXp(DefaultSkills.Charm));   // (80 - 65) * 2
        }

        [Fact]
        public void A_caravan_leader_gains_xp_and_the_player_trade_xp_when_set()
        {
            // The override turns on the player's share of caravan trade XP; the second world below
            // runs the same day without it.
            var (w, caravan) = CaravanWorld(6, "caravanXP_to_player=true");
            w.Campaign.PassDay();
            Assert.Equal(12, caravan.LeaderHero.GetSkillXp(DefaultSkills.Steward));  // 6 regulars * 2
            Assert.Equal(10, caravan.LeaderHero.GetSkillXp(DefaultSkills.Scouting));
            Assert.Equal(20, w.Player.GetSkillXp(DefaultSkills.Trade));              // 5000 / 10 owner income / 25

            (w, _) = CaravanWorld(6);
            w.Campaign.PassDay();
            Assert.Equal(0, w.Player.GetSkillXp(DefaultSkills.Trade));
        }

        [Fact]
        public void A_caravan_entering_a_town_hires_mercenaries_of_its_culture()
        {
            var (w, caravan) = CaravanWorld(5);
            // No day is passed, so every XP value checked below comes from this single town entry.
            EnterSettlementAction.ApplyForParty(caravan, w.Town);
            Hero master = caravan.LeaderHero;
            Assert.Equal(10, master.GetSkillXp(DefaultSkills.Trade));
            // Under half of its limit of 21: five of the only mercenary of the town's culture within tier 4 + 50 / 25.
            Assert.Equal(new[] { ("Caravan master", 1), ("guard", 5), ("merc_spearman", 5) },
                caravan.MemberRoster.GetTroopRoster().Select(t => (t.Character.ToString(), t.Number)));
            Assert.Equal(30, master.GetSkillXp(DefaultSkills.Leadership));          // tier 3 * 2 * 5
            Assert.Equal(30, master.GetSkillXp(DefaultSkills.Tactics));
            Assert.Equal(5000 - 5 * (30 + 40 * 3), caravan.PartyTradeGold);          // the wage model's cost
        }

        [Fact]
        public void Caravan_hiring_rules()
        {
            var (w, caravan) = CaravanWorld(15);
            var farTown = new Settlement("Far town", new CultureObject("vlandia"));
            new Town(farTown);
            EnterSettlementAction.ApplyForParty(caravan, farTown);                  // no mercenary of its culture: none hired
            Assert.Equal(15, caravan.Party.NumberOfRegularMembers);
            EnterSettlementAction.ApplyForParty(caravan, w.Town);                   // 15 of 21: one hire
            Assert.Equal(16, caravan.Party.NumberOfRegularMembers);
            // Four more guards go to stack index 1, the guards' stack after the leader's, raising
            // the regulars from 16 to 20 so the next entry is one place short of the limit.
            caravan.MemberRoster.AddToCounts(caravan.MemberRoster.GetCharacterAtIndex(1), 4);
            EnterSettlementAction.ApplyForParty(caravan, w.Town);                   // 20 of 21: one place short
            Assert.Equal(20, caravan.Party.NumberOfRegularMembers);
            // 30 is 10 trade XP, the same gain as in the test above, for each of the three town
            // entries, including the two without a hire.
            Assert.Equal(30, caravan.LeaderHero.GetSkillXp(DefaultSkills.Trade));

            var village = new Settlement("Village", w.Culture);
            new Village(village, w.Town);
            EnterSettlementAction.ApplyForParty(caravan, village);
            // Entering a village leaves trade XP at 30, so only the three town entries above
            // account for it.
            Assert.Equal(30, caravan.LeaderHero.GetSkillXp(DefaultSkills.Trade));
        }

        [Fact]
        public void The_quartermaster_readies_prisoners_for_recruiting()
        {
            var w = new World();
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty, (DefaultSkills.Charm, 50));
            w.MainParty.PrisonRoster.AddToCounts(w.Troop("legionary", 2), 3);
            w.Start().Campaign.PassDay();
            Assert.Equal(3, w.MainParty.PrisonRoster.GetElementXp(0));                         // 1 + 50 / 25
            Assert.Equal(11, w.MainParty.Quartermaster.GetSkillXp(DefaultSkills.Charm));       // tier 2 * 3 + 5
        }

        [Fact]
        public void Hero_prisoners_and_ready_stacks_are_skipped()
        {
            var w = new World();
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty, (DefaultSkills.Charm, 50));
            TroopRoster prisoners = w.MainParty.PrisonRoster;
            // The lord enters the prison roster as a hero stack; its XP must stay 0 in the
            // assertion below, so hero prisoners get no readying.
            prisoners.AddToCounts(w.Lord.CharacterObject, 1);
            prisoners.AddToCounts(w.Troop("ready", 1), 2);
            prisoners.AddXpToTroopAtIndex(40, 1);                                    // 2 * 20 needed: ready
            // The raw stack of tier 3 is the only one readied: it reaches 1 + 50 / 25 = 3 XP, and
            // the charm gain is counted once, for this stack alone.
            prisoners.AddToCounts(w.Troop("raw", 3), 1);
            w.Start().Campaign.PassDay();
            Assert.Equal(new[] { 0, 40, 3 }, prisoners.GetTroopRoster().Select(t => t.Xp));
            Assert.Equal(14, w.MainParty.Quartermaster.GetSkillXp(DefaultSkills.Charm));      // tier 3 * 3 + 5, once
        }

        [Fact]
        public void A_governor_gains_the_construction_cost_when_a_building_levels_up()
        {
            var (w, governor) = GovernedWorld();
            w.Start();
            CampaignEvents.OnBuildingLevelChangedEvent.Invoke(w.Town.Town, new Building("Granary", 300), 2);
            Assert.Equal(300, governor.GetSkillXp(DefaultSkills.Engineering));
            // Clearing the governor also clears the hero's GovernorOf, so the second level-up
            // finds no governor and his engineering XP stays at 300.
            w.Town.Town.Governor = null;
            CampaignEvents.OnBuildingLevelChangedEvent.Invoke(w.Town.Town, new Building("Granary", 300), 3);
            Assert.Equal(300, governor.GetSkillXp(DefaultSkills.Engineering));
        }

        [Fact]
        public void A_tournament_win_pays_the_winners_clan_leader_but_not_the_player()
        {
            var w = new World().Start();
            Hero knight = w.NewHero("Knight", w.AiClan);
            CampaignEvents.TournamentFinished.Invoke(knight.CharacterObject, w.Town.Town);
            // The reward for the AI clan's winner is expected on w.Lord, who receives 500, while
            // the player's own win below leaves the player's gold at 10000.
            Assert.Equal(500, w.Lord.Gold);
            CampaignEvents.TournamentFinished.Invoke(w.Player.CharacterObject, w.Town.Town);
            Assert.Equal(10000, w.Player.Gold);
        }

        [Fact]
        public void Player_clan_parties_give_no_troops_to_garrisons_when_set()
        {
            var w = new World();
            w.Town.Town.GarrisonParty = new MobileParty("Garrison");
            var companionParty = new MobileParty("Companion's party", w.Companion("Captain", w.PlayerClan, null));
            companionParty.AddElementToMemberRoster(w.Troop("recruit", 1), 10);
            var aiTown = new Settlement("AI town", w.Culture) { OwnerClan = w.AiClan };
            new Town(aiTown) { GarrisonParty = new MobileParty("AI garrison") };
            var lordParty = new MobileParty("Lord's party", w.Lord);
            lordParty.AddElementToMemberRoster(w.Troop("spearman", 2), 10);
            // Start comes after the parties are built and passes the option that stops parties of
            // the player's clan from giving troops to garrisons.
            w.Start("remove_auto_give_troops=true");
            EnterSettlementAction.ApplyForParty(companionParty, w.Town);
            EnterSettlementAction.ApplyForParty(lordParty, aiTown);
            // The player's garrison stays empty although the companion's party of 10 recruits
            // entered the player's town.
            Assert.Equal(0, w.Town.Town.GarrisonParty.MemberRoster.TotalManCount);
            Assert.Equal(5, aiTown.Town.GarrisonParty.MemberRoster.TotalManCount); // another clan still gives half
        }

        [Fact]
        public void Companion_complaints_go_when_set()
        {
            // Without the option the grievance behaviour is present, so the null on the next line
            // comes from the option itself.
            Assert.NotNull(new World().Start().Campaign.GetCampaignBehavior<CompanionGrievanceBehavior>());
            Assert.Null(new World().Start("disable_companion_complains=true").Campaign.GetCampaignBehavior<CompanionGrievanceBehavior>());
        }
    }
}
