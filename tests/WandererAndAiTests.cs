/*
 * Tests the module's wanderer upkeep and its AI companion handling by passing days and entering
 * settlements. Weekly ticks create wanderers from templates in towns short of candidates, or move
 * a surplus wanderer to an empty town, depending on the wanderers_min_spawn config. AI lord
 * parties entering a town hire a wanderer into a role, buy them gear within the clan's gold, and
 * take them back on a later day after losing them; Visit fixes MBRandom to HighRolls for the
 * entry. A save and load drops heroes with no clan tie, no skills and no meeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace UsefullCompanions.Tests
{
    public class WandererAndAiTests
    {
        private static Hero Wanderer(World w, string name, Settlement town, params (SkillObject, int)[] skills)
        {
            // The hero gets no clan, then becomes a wanderer waiting in the town without a party.
            Hero hero = w.NewHero(name, null, skills);
            hero.CharacterObject.Occupation = Occupation.Wanderer;
            EnterSettlementAction.ApplyForCharacterOnly(hero, town);
            return hero;
        }

        /// <summary>
        /// Seven days are passed so that a weekly tick falls inside them.
        /// </summary>
        private static void PassWeek(World w) { for (int day = 0; day < 7; day++) w.Campaign.PassDay(); }

        [Fact]
        public void Wanderers_are_created_weekly_in_towns_without_candidates()
        {
            var w = new World();
            var town2 = new Settlement("Town 2", w.Culture);
            // Building a Town on the second settlement gives the test two towns for wanderers.
            new Town(town2);
            var armor = new ItemObject("tunic", ItemObject.ItemTypeEnum.BodyArmor, 100) { ArmorComponent = new ArmorComponent() };
            // The healer template is kept: its Surgery trait and slot-6 armour show up on every
            // created wanderer.
            var healer = new CharacterObject("healer", Occupation.Wanderer, w.Culture) { IsTemplate = true, Age = 25 };
            healer.SetTraitLevel(DefaultTraits.Surgery, 1);
            healer.BattleEquipment[6] = new EquipmentElement(armor);
            new CharacterObject("brute", Occupation.Wanderer, w.Culture) { IsTemplate = true }.SetSkillValue(DefaultSkills.Athletics, 80); // not kept
            var modifier = new ItemModifier("companion_armor");
            // The registered companion_armor modifier is expected on the created wanderers'
            // armour.
            MBObjectManager.Instance.RegisterObject(modifier);
            w.Start("wanderers_min_spawn=2");
            var created = new List<Hero>();
            // Heroes are collected as the game announces them, so the count covers only ones made
            // after Start.
            CampaignEvents.HeroCreated.AddNonSerializedListener(this, (hero, natural) => created.Add(hero));

            PassWeek(w);                                      // on the game's thread: done when the tick ends
            // A minimum of 2 with two empty towns gives one wanderer in each.
            Assert.Equal(2, created.Count);
            Assert.Equal(new[] { "Town", "Town 2" }, created.Select(h => h.CurrentSettlement.ToString()).OrderBy(n => n));
            Assert.All(created, h =>
            {
                Assert.True(h.IsWanderer && h.HeroState == Hero.CharacterStates.Active && h.LastSeenPlace == h.CurrentSettlement);
                Assert.Equal(25, h.GetSkillValue(DefaultSkills.Medicine)); // from the Surgery trait
                // The template age is 25 and created wanderers may be up to nine years older.
                Assert.InRange(h.Age, 25, 34);
                Assert.Equal((armor, modifier), (h.BattleEquipment[6].Item, h.BattleEquipment[6].ItemModifier));
            });
        }

        [Fact]
        public void Wanderer_rules()
        {
            var w = new World();
            var town2 = new Settlement("Town 2", w.Culture);
            new Town(town2);
            new CharacterObject("scout", Occupation.Wanderer, w.Culture) { IsTemplate = true }.SetSkillValue(DefaultSkills.Scouting, 60);
            for (int i = 0; i < 6; i++) Wanderer(w, "Wanderer " + i, w.Town);
            w.Start("wanderers_min_spawn=6");                 // the minimum is reached: none created
            PassWeek(w);
            // Six wanderers already meet the minimum, so even with a template none are added.
            Assert.Equal(6, Hero.All.Count(h => h.IsWanderer));
            // The second town stays empty too, so nobody is moved while the minimum holds.
            Assert.Empty(town2.HeroesWithoutParty);

            w = new World();
            town2 = new Settlement("Town 2", w.Culture);
            new Town(town2);
            for (int i = 0; i < 6; i++) Wanderer(w, "Wanderer " + i, w.Town);
            w.Start("wanderers_min_spawn=0");                 // 6 candidates in a town: one goes to the empty one
            PassWeek(w);
            // One of the six moves out, leaving five.
            Assert.Equal(5, w.Town.HeroesWithoutParty.Count);
            // The first wanderer placed is the one moved.
            Assert.Equal("Wanderer 0", Assert.Single(town2.HeroesWithoutParty).ToString());
        }

        /// <summary>Rolls that always come out highest.</summary>
        private class HighRolls : Random
        {
            /// <summary>
            /// Every roll comes out at its top, so chance checks during the visit go the same way
            /// each run.
            /// </summary>
            protected override double Sample() => 0.999;
            public override int Next(int maxValue) => maxValue - 1;
        }

        /// <summary>An AI lord's party and, in the town, a wanderer who scouts better than the lord; a sword on sale.</summary>
        private static (World, MobileParty party, Hero ana, ItemObject sword) AiWorld(int clanGold = 20000)
        {
            var w = new World();
            w.Lord.Gold = clanGold;
            var party = new MobileParty("Lord's party", w.Lord);
            Hero ana = Wanderer(w, "Ana", w.Town, (DefaultSkills.Scouting, 80));
            // Value 400 at tier 3 with a 90 length and a one-handed skill, against the club's 20
            // at tier 1, makes the sword the better pick.
            var sword = new ItemObject("sword", ItemObject.ItemTypeEnum.OneHandedWeapon, 400, 1.5f)
            {
                Tierf = 3, Culture = w.Culture, RelevantSkill = DefaultSkills.OneHanded,
                WeaponComponent = new WeaponComponent(new WeaponComponentData { WeaponLength = 90 })
            };
            var club = new ItemObject("club", ItemObject.ItemTypeEnum.OneHandedWeapon, 20)
            {
                Tierf = 1, Culture = w.Culture, WeaponComponent = new WeaponComponent(new WeaponComponentData { WeaponLength = 60 })
            };
            ana.BattleEquipment[0] = new EquipmentElement(club);
            w.Town.ItemRoster.Add(new ItemRosterElement(sword, 3));
            w.Start();
            return (w, party, ana, sword);
        }

        private static void Visit(MobileParty party, Settlement town)
        {
            // The old generator is put back in the finally even when entering throws; leaving the
            // town uses the normal one.
            Random rolls = MBRandom.Random;
            MBRandom.Random = new HighRolls();
            try { EnterSettlementAction.ApplyForParty(party, town); }
            finally { MBRandom.Random = rolls; }
            LeaveSettlementAction.ApplyForParty(party);
        }

        [Fact]
        public void AI_lords_recruit_companions_into_roles_equip_them_and_take_them_back()
        {
            var (w, party, ana, sword) = AiWorld();
            Visit(party, w.Town);
            // The hired wanderer joins the AI clan, travels in the party and becomes its scout,
            // her Scouting of 80 being above the lord's.
            Assert.Equal((w.AiClan, party, ana), (ana.CompanionOf, ana.PartyBelongedTo, party.Scout));
            // Planned for one-handed weapon, shield, polearm and thrown; the sword, at 400, beats the club, sold at 10.
            Assert.Equal(sword, ana.BattleEquipment[0].Item);
            // The clan pays 400 for the sword and gets 10 for the club.
            Assert.Equal(20000 - 400 + 10, w.Lord.Gold);
            // The town's stock loses one sword and gains the sold club.
            Assert.Equal(new[] { ("sword", 2), ("club", 1) }, w.Town.ItemRoster.Select(e => (e.EquipmentElement.Item.StringId, e.Amount)));

            w.Campaign.Load(w.Modules, w.Campaign.Save());     // the role table is kept in the save
            party.MemberRoster.RemoveTroop(ana.CharacterObject);
            party.Scout = null;
            // A day later the missing companion is back in the party and in her role.
            w.Campaign.PassDay();
            Assert.Equal((party, ana), (ana.PartyBelongedTo, party.Scout));
        }

        [Fact]
        public void AI_companion_rules()
        {
            var (w, party, ana, _) = AiWorld();
            w.AiClan.CompanionLimit = 0;                       // a clan at its limit recruits none
            Visit(party, w.Town);
            // She stays clanless, so she was not hired.
            Assert.Null(ana.Clan);

            (w, party, ana, _) = AiWorld(clanGold: 3990);      // the sword costs over a tenth of the clan's gold
            Visit(party, w.Town);
            Assert.Equal("club", ana.BattleEquipment[0].Item.StringId);

            ItemObject sword;
            (w, party, ana, sword) = AiWorld(clanGold: 1100);  // a tenth allows it, but 1100 - 1000 keeps too little
            sword.Value = 110;
            Visit(party, w.Town);
            // Gold unchanged and all 3 swords still on sale: nothing was bought.
            Assert.Equal(("club", 1100, 3), (ana.BattleEquipment[0].Item.StringId, w.Lord.Gold, w.Town.ItemRoster.GetItemNumber(sword)));

            (w, party, ana, sword) = AiWorld();                // a sword that needs more skill than the hero has scores 0
            sword.Difficulty = 50;
            Visit(party, w.Town);
            Assert.Equal("club", ana.BattleEquipment[0].Item.StringId);

            (w, party, ana, _) = AiWorld();                    // her better armour is kept: a weaker one on sale does not replace it
            var mail = new ItemObject("mail", ItemObject.ItemTypeEnum.BodyArmor, 1000, 12f) { Tierf = 4, Culture = w.Culture, ArmorComponent = new ArmorComponent() };
            ana.BattleEquipment[6] = new EquipmentElement(mail);
            w.Town.ItemRoster.Add(new ItemRosterElement(new ItemObject("tunic", ItemObject.ItemTypeEnum.BodyArmor, 100, 2f) { Tierf = 1, Culture = w.Culture, ArmorComponent = new ArmorComponent() }, 1));
            Visit(party, w.Town);
            Assert.Equal(mail, ana.BattleEquipment[6].Item);

            (w, party, ana, _) = AiWorld();                    // a captured companion is not taken back while a prisoner
            Visit(party, w.Town);
            party.MemberRoster.RemoveTroop(ana.CharacterObject);
            party.Scout = null;
            var captors = new MobileParty("Captors");
            // Putting her in another party's prison roster makes her a prisoner.
            captors.PrisonRoster.AddToCounts(ana.CharacterObject, 1);
            w.Campaign.PassDay();
            // After a day she is still not back, since she is a prisoner.
            Assert.Null(ana.PartyBelongedTo);
            captors.PrisonRoster.RemoveTroop(ana.CharacterObject);
            ana.Clan = null;                                   // released, she is a wanderer again, and recruited again
            Visit(party, w.Town);
            Assert.Equal((w.AiClan, party, ana), (ana.CompanionOf, ana.PartyBelongedTo, party.Scout));
        }

        [Fact]
        public void Unreachable_heroes_are_cleaned_up_on_load()
        {
            var w = new World();
            // A player-clan hero nobody has met, unlike met below, is dropped on load.
            Hero stranger = w.NewHero("Stranger", w.PlayerClan);
            Hero empty = Wanderer(w, "Empty", w.Town);
            // A wanderer with any skill is kept, unlike the one with none.
            Hero skilled = Wanderer(w, "Skilled", w.Town, (DefaultSkills.Scouting, 10));
            Hero met = w.NewHero("Met", w.PlayerClan);
            met.HasMet = true;
            w.Start();
            w.Campaign.Load(w.Modules, w.Campaign.Save());
            Assert.DoesNotContain(stranger, Hero.All);         // on the game's thread: done when the load ends
            Assert.DoesNotContain(empty, Hero.All);
            // The dropped hero is also taken out of its clan.
            Assert.Null(stranger.Clan);
            Assert.Contains(skilled, Hero.All);
            Assert.Contains(met, Hero.All);
        }
    }
}
