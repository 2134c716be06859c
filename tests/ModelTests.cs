/*
 * Checks the module's disguise detection, inventory capacity and party size models through the
 * values the started campaign reports. Each test sets heroes, skills and parties before Start, and
 * each expected number comes from a worked sum in its comment. The Chance helper reads the
 * detection probability for the World's town.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using Xunit;

namespace UsefullCompanions.Tests
{
    public class ModelTests
    {
        /// <summary>Renown 1000; 10 militia of level 10 and 10 garrison troops of level 30: a penalty of 0.1 + 0.005 * 20 = 0.2.</summary>
        private static (World, Hero scout) DisguiseWorld(bool troops = true)
        {
            var w = new World();
            w.PlayerClan.Renown = 1000;
            w.Player.SetSkillValue(DefaultSkills.Roguery, 100);
            Hero scout = w.Companion("Scout", w.PlayerClan, w.MainParty, (DefaultSkills.Roguery, 50));
            // The scout's Roguery of 50 adds a fifth to the player's, as the worked sums show.
            w.MainParty.Scout = scout;
            if (troops)
            {
                var militia = new MobileParty("Militia") { IsMilitia = true };
                militia.AddElementToMemberRoster(new CharacterObject("militiaman") { Level = 10 }, 10);
                // The militia counts through the town's militia party component and the garrison
                // through the town's garrison party; both go into the troop-level penalty.
                w.Town.MilitiaPartyComponent = new PartyComponent(militia);
                w.Town.Town.GarrisonParty = new MobileParty("Garrison");
                w.Town.Town.GarrisonParty.AddElementToMemberRoster(new CharacterObject("legionary") { Level = 30 }, 10);
            }
            // This sets a static value on the game's perk, so every later test sees 50 as well.
            DefaultPerks.Roguery.TwoFaced.PrimaryBonus = 50;
            return (w.Start(), scout);
        }

        /// <summary>
        /// The probability is always asked for the World's town.
        /// </summary>
        private static float Chance(World w) => w.Campaign.Models.DisguiseDetectionModel.CalculateDisguiseDetectionProbability(w.Town);

        [Fact]
        public void Disguise_chance_rises_with_roguery_and_falls_with_renown_and_troop_levels()
        {
            // Roguery 100 + 50 / 5 = 110: 0.003 * 110 - 0.2 + 0.3.
            Assert.Equal(0.43f, Chance(DisguiseWorld().Item1), 4);
        }

        [Fact]
        public void Disguise_chance_rules()
        {
            var (w, scout) = DisguiseWorld();
            w.MainParty.Scout = null; // the player is his own scout: his Roguery counts once
            // Roguery 100 alone: 0.3 - 0.2 + 0.3 = 0.4.
            Assert.Equal(0.4f, Chance(w), 4);
            w.MainParty.Scout = scout;
            w.Player.SetPerkValue(DefaultPerks.Roguery.TwoFaced, true); // 100 * 50 * 0.01 = 50, + 10
            // Roguery 60: 0.18 - 0.2 + 0.3 = 0.28.
            Assert.Equal(0.28f, Chance(w), 4);
            w.Player.SetPerkValue(DefaultPerks.Roguery.TwoFaced, false);
            scout.SetPerkValue(DefaultPerks.Roguery.TwoFaced, true); // 100 + 50 / 5 * 50 * 0.005 = 102.5
            // Roguery 102.5: 0.3075 - 0.2 + 0.3 = 0.4075.
            Assert.Equal(0.4075f, Chance(w), 4);

            (w, _) = DisguiseWorld(troops: false); // renown alone: 0.33 - 0.1 + 0.3
            Assert.Equal(0.53f, Chance(w), 4);
            w.PlayerClan.Renown = 20000;
            // A renown penalty of 2 puts the sum below zero, and it is held at 0.
            Assert.Equal(0f, Chance(w));
            w.PlayerClan.Renown = 0;
            w.Player.SetSkillValue(DefaultSkills.Roguery, 300);
            // Roguery 300 with no renown gives 0.9 + 0.3 = 1.2, held at 1.
            Assert.Equal(1f, Chance(w));
        }

        [Fact]
        public void Inventory_capacity_grows_with_the_quartermasters_or_caravan_leaders_steward()
        {
            var w = new World();
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty, (DefaultSkills.Steward, 625));
            Hero master = w.Companion("Caravan master", w.AiClan, null, (DefaultSkills.Steward, 500));
            var caravan = new MobileParty("Caravan", master) { IsCaravan = true };
            // Nine guards and the master make the 10 members in the caravan's sum.
            caravan.AddElementToMemberRoster(w.Troop("guard", 1), 9);
            w.Start();
            Assert.Equal(150, w.MainParty.InventoryCapacity); // (100 + 10 * 2) * (1 + 625 / 2500)
            Assert.Equal(250, caravan.InventoryCapacity);     // (100 + 10 * 10) * (1 + 500 / 2000)
        }

        [Fact]
        public void Inventory_capacity_rules()
        {
            var w = new World();
            // The caravan has no leader, so its quartermaster's Steward sets the bonus.
            var caravan = new MobileParty("Caravan") { IsCaravan = true }; // no leader: its quartermaster's share
            caravan.Quartermaster = w.Companion("Quartermaster", w.AiClan, caravan, (DefaultSkills.Steward, 625));
            w.Lord.SetSkillValue(DefaultSkills.Steward, 625);
            var lordParty = new MobileParty("Lord's party", w.Lord); // no quartermaster: the leader stands in
            var bandits = new MobileParty("Bandits");                // no leader, no quartermaster: no bonus
            bandits.AddElementToMemberRoster(w.Troop("looter", 0), 2);
            w.Start();
            // 110 * 1.25 = 137.5, reported as 137.
            Assert.Equal(137, caravan.InventoryCapacity); // 110 * 1.25
            Assert.Equal(137, lordParty.InventoryCapacity);
            // Two looters: 100 + 2 * 10 = 120, with no multiplier.
            Assert.Equal(120, bandits.InventoryCapacity);
        }

        [Fact]
        public void Caravans_get_more_members_and_scouts_more_prisoner_places()
        {
            var w = new World();
            var caravan = new MobileParty("Caravan", w.Companion("Caravan master", w.AiClan, null, (DefaultSkills.Steward, 95))) { IsCaravan = true };
            w.MainParty.Scout = w.Companion("Scout", w.PlayerClan, w.MainParty, (DefaultSkills.Roguery, 74));
            w.Start();
            Assert.Equal(30, caravan.Party.PartySizeLimit);           // 20 + level 1, + 95 / 10
            Assert.Equal(12, w.MainParty.Party.PrisonerSizeLimit);    // 10 + 1 / 2, + 74 / 25
        }

        [Fact]
        public void A_party_that_is_not_a_caravan_gets_no_member_bonus()
        {
            var w = new World();
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty, (DefaultSkills.Steward, 95));
            w.Start();
            // 20 + level 1 as for a caravan, but the quartermaster's Steward adds nothing here.
            Assert.Equal(21, w.MainParty.Party.PartySizeLimit);
        }
    }
}
