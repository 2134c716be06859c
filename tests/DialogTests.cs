/*
 * Drives the module's dialog lines and hideout menu through the game's conversation and menu
 * objects, and checks what they change. Say and Offered walk conversation tokens: a player line is
 * picked by its text, Choose gives the token after it, and the first reply found there is chosen
 * in turn. Each test builds a World, adds its heroes and parties, calls Start, and only then sets
 * the static Hero.OneToOneConversationHero before talking. FoodWorld and HideoutWorld do this
 * setup and return after the town visit or on the hideout menu. Results are read from static state
 * such as InventoryManager.OpenedScreen, InformationManager.Messages and GameMenu.Current.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using Xunit;

namespace UsefullCompanions.Tests
{
    public class DialogTests
    {
        /// <summary>Says a player line from the token, then takes the first reply; gives the reply and the token after it.</summary>
        private static (string reply, string token) Say(World w, string token, string line)
        {
            CampaignGameStarter s = w.Campaign.Starter;
            // Single throws unless exactly one player line at the token has this text, so a
            // missing or duplicated option fails the test here.
            string next = s.Choose(s.GetLines(token).Single(l => l.IsPlayer && l.ToString() == line));
            // A token with no line after it gives null, and the caller gets the token back so it
            // can go on from there.
            ConversationSentence reply = s.GetLines(next).FirstOrDefault();
            // Choosing the reply moves on, so the returned token is where the next player line is
            // looked up, as in the quartermaster menu steps.
            return reply == null ? (null, next) : (reply.ToString(), s.Choose(reply));
        }

        /// <summary>
        /// Lists every line at the token, player or not, in the starter's order; tests compare
        /// whole lists, so order and count both matter.
        /// </summary>
        private static string[] Offered(World w, string token) => w.Campaign.Starter.GetLines(token).Select(l => l.ToString()).ToArray();

        [Fact]
        public void A_clan_party_leaders_inventory_can_be_inspected()
        {
            var w = new World();
            // The companion is made with no party and then given this party as its leader, so the
            // inspect line is offered to a clan party leader.
            var party = new MobileParty("Captain's party", w.Companion("Captain", w.PlayerClan, null));
            w.Start();
            Hero.OneToOneConversationHero = party.LeaderHero;
            Say(w, "hero_main_options", "Let me inspect your inventory.");
            // The first party of the pair is the main party, the second the companion's, so the
            // screen trades between the player and that leader.
            Assert.Equal((w.MainParty.Party, party.Party), InventoryManager.OpenedScreen);
        }

        [Fact]
        public void Caravan_leaders_and_other_clans_are_not_offered_the_inventory()
        {
            var w = new World();
            // A player-clan leader marked as caravan, next to a lord of another clan, covers both
            // cases where the line must not appear.
            var caravan = new MobileParty("Caravan", w.Companion("Caravan master", w.PlayerClan, null)) { IsCaravan = true };
            new MobileParty("Lord's party", w.Lord);
            w.Start();
            foreach (Hero hero in new[] { caravan.LeaderHero, w.Lord })
            {
                // The conversation hero is static, so each pass of the loop swaps it before asking
                // for the offered lines.
                Hero.OneToOneConversationHero = hero;
                Assert.DoesNotContain("Let me inspect your inventory.", Offered(w, "hero_main_options"));
            }
        }

        [Fact]
        public void Quartermaster_settings_are_set_by_dialog_and_kept_in_saves()
        {
            var w = new World();
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty);
            w.Start();
            Hero.OneToOneConversationHero = w.MainParty.Quartermaster;
            // Before managing, the reply states it and leads to quartermaster_menu, which the
            // following steps start from.
            Assert.Equal(("I am not managing the food supplies.", "quartermaster_menu"), Say(w, "companion_role", "Let's talk party food supplies."));
            Say(w, "quartermaster_menu", "I want you to manage the food supplies.");
            // 14 days is the stock before any change.
            Assert.Equal("I buy for 14 days of food", Say(w, "quartermaster_menu", "Change stock quantity.").reply);
            // The current 14 is left out of the choices, and the list ends with the way back.
            Assert.Equal(new[] { "I want 7 days of food-stock.", "I want 21 days of food-stock.", "I want 28 days of food-stock.", "Let's talk about something else." },
                Offered(w, "quartermaster_day_options"));
            Assert.Equal("I buy for 7 days of food", Say(w, "quartermaster_day_options", "I want 7 days of food-stock.").reply);
            Say(w, "quartermaster_menu", "Change allocated funds.");
            Say(w, "quartermaster_gold_options", "Use maximum 20% of our gold.");
            Say(w, "quartermaster_menu", "Always buy the cheapest.");

            // A save and load must keep days, gold share and cheapest-first, since the reply after
            // it lists all three, one per line.
            w.Campaign.Load(w.Modules, w.Campaign.Save());
            Assert.Equal("I am currently managing the food supplies.\nI buy for 7 days of food\nI use 20% of your gold at maximum for my purchases.\nI always buy the cheapest.",
                Say(w, "companion_role", "Let's talk party food supplies.").reply);
            // Once the quartermaster manages, the menu offers to stop.
            Assert.Contains("Stop managing food supplies.", Offered(w, "quartermaster_menu"));
        }

        [Fact]
        public void Only_the_quartermaster_talks_food_supplies()
        {
            var w = new World();
            Hero scout = w.Companion("Scout", w.PlayerClan, w.MainParty);
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty);
            w.Start();
            // The scout is a party companion too, but not the quartermaster.
            Hero.OneToOneConversationHero = scout;
            Assert.DoesNotContain("Let's talk party food supplies.", Offered(w, "companion_role"));
        }

        /// <summary>20 men eat 2 food a day: 14 days make 28. The clan's gold allows 5% of it; the party carries 300.</summary>
        private static (World, ItemObject grain) FoodWorld(int gold = 10000, bool marketFood = true, int partyGrain = 0, float carried = 0)
        {
            var w = new World();
            w.Player.Gold = gold;
            w.MainParty.Quartermaster = w.Companion("Quartermaster", w.PlayerClan, w.MainParty);
            // 18 recruits, with the player and the quartermaster, make the 20 men of the summary.
            w.MainParty.AddElementToMemberRoster(w.Troop("recruit", 1), 18);
            var grain = new ItemObject("grain", ItemObject.ItemTypeEnum.Goods, 10) { IsFood = true };
            // With marketFood false the town stocks a sword instead, so there is no food to buy.
            w.Town.ItemRoster.Add(new ItemRosterElement(marketFood ? grain : new ItemObject("sword", ItemObject.ItemTypeEnum.OneHandedWeapon, 10), 100));
            w.MainParty.ItemRoster.Add(new ItemRosterElement(grain, partyGrain));
            // A single stone whose weight is carried uses up that much of the 300 capacity; at 0
            // it takes none.
            w.MainParty.ItemRoster.Add(new ItemRosterElement(new ItemObject("stone", ItemObject.ItemTypeEnum.Goods, 1, carried), 1));
            w.Start();
            Hero.OneToOneConversationHero = w.MainParty.Quartermaster;
            // Management is turned on by dialog, as a player would, before the town visit.
            Say(w, "companion_role", "Let's talk party food supplies.");
            Say(w, "quartermaster_menu", "I want you to manage the food supplies.");
            // Entering and then leaving the town is what sets off the buying checked below.
            EnterSettlementAction.ApplyForParty(w.MainParty, w.Town);
            LeaveSettlementAction.ApplyForParty(w.MainParty);
            return (w, grain);
        }

        [Fact]
        public void The_quartermaster_buys_food_on_leaving_a_town()
        {
            var (w, grain) = FoodWorld();
            // First pass: 28 / ((12 + 1 * 2) / 3) = 7, less a day for a price above a tenth of the value: 5.
            // Second pass: the 23 still needed, so 28 in all.
            Assert.Equal(28, w.MainParty.ItemRoster.GetItemNumber(grain));
            // The town started with 100 grain: 100 - 28 = 72.
            Assert.Equal(72, w.Town.ItemRoster.GetItemNumber(grain));
            // 28 grain at value 10 cost 280, paid by the player and received by the town.
            Assert.Equal(10000 - 280, w.Player.Gold);
            Assert.Equal(280, w.Town.Town.Gold);
        }

        [Fact]
        public void Food_buying_rules()
        {
            var (w, grain) = FoodWorld(gold: 2000); // 100 gold to spend: 5, then 5 more
            Assert.Equal(10, w.MainParty.ItemRoster.GetItemNumber(grain));
            Assert.Equal(1900, w.Player.Gold);
            // One message says why buying stopped short of 28.
            Assert.Equal(new[] { "Quartermaster : I need more funds to buy supplies." }, InformationManager.Messages);

            (w, grain) = FoodWorld(carried: 280); // 20 to carry: 5, then 15 more
            Assert.Equal(20, w.MainParty.ItemRoster.GetItemNumber(grain));
            Assert.Equal(new[] { "Quartermaster : No carry capacity left for supplies." }, InformationManager.Messages);

            (w, grain) = FoodWorld(partyGrain: 28); // stock for the 14 days
            // 28 grain already cover 14 days for 20 men eating 2 a day, so nothing is bought.
            Assert.Equal(28, w.MainParty.ItemRoster.GetItemNumber(grain));
            Assert.Equal(10000, w.Player.Gold);

            (w, grain) = FoodWorld(marketFood: false);
            // With no food on sale the party ends with none and spends nothing.
            Assert.Equal(0, w.MainParty.ItemRoster.TotalFood);
            Assert.Equal(10000, w.Player.Gold);
        }

        /// <summary>The player alone in a hideout with two bandit parties.</summary>
        private static (World, MobileParty[] bandits) HideoutWorld(int playerLevel, int banditsEach = 10, params string[] config)
        {
            var w = new World();
            // The player's level sets how many men the lure counts against the bandits, as the
            // worked sums below show.
            w.Player.Level = playerLevel;
            var hideout = new Settlement("Hideout", w.Culture, isHideout: true);
            CharacterObject looter = w.Troop("looter", 0, Occupation.Bandit);
            // Two bandit parties of banditsEach looters each; 10 each gives the 20 used in the
            // sums.
            var bandits = new[] { new MobileParty("Looters 1") { IsBandit = true }, new MobileParty("Looters 2") { IsBandit = true } };
            foreach (MobileParty party in bandits)
            {
                party.AddElementToMemberRoster(looter, banditsEach);
                EnterSettlementAction.ApplyForParty(party, hideout);
            }
            // Config strings go to Start, so a test can turn the lure off.
            w.Start(config);
            EnterSettlementAction.ApplyForParty(w.MainParty, hideout);
            // Tests begin on the hideout menu, after the player's party has entered.
            GameMenu.SwitchToMenu("hideout_place");
            return (w, bandits);
        }

        /// <summary>
        /// Ids of the options the current menu shows, in order.
        /// </summary>
        private static string[] Options() => GameMenu.Current.GetShownOptions().Select(o => o.Option.Id).ToArray();

        [Fact]
        public void Bandits_are_lured_out_of_a_hideout()
        {
            var (w, bandits) = HideoutWorld(playerLevel: 1);
            // With 20 bandits at level 1 the lure is the only option.
            var (option, args) = Assert.Single(GameMenu.Current.GetShownOptions());
            Assert.Equal(("Try to lure bandits out", GameMenuOption.LeaveType.Continue), (option.ToString(), args.optionLeaveType));
            GameMenu.Current.RunOption("trick");
            Assert.Equal("hideout_lure_wait", GameMenu.Current.StringId);
            // Wait runs the lure's wait through to its end.
            GameMenu.Current.Wait();
            // Attack max(1, (0 + 1 * 2 + 0 - 6) * (20 / 8 / 2)^2) = 1, defense (25 + 3 + 1) * 10 = 290: no roll passes it,
            // and 20 bandits outnumber level 1 + 1 man, so both parties run out.
            Assert.Equal("hideout_lure_results", GameMenu.Current.StringId);
            Assert.EndsWith("A group of bandits is trying to escape the hideout and running in the direction of your troops.", GameMenu.Current.ToString());
            Assert.Equal(49, w.Player.GetSkillXp(DefaultSkills.Engineering)); // 5 + 2 * 10 * 2 as engineer, 45 / 10 as a hero of the party
            Assert.Equal(5, w.Player.GetSkillXp(DefaultSkills.Roguery));
            Assert.Equal(new[] { "fight" }, Options());

            // Fighting takes the player out of the hideout, sends both bandit parties after him
            // and starts an encounter with the first.
            GameMenu.Current.RunOption("fight");
            Assert.Null(w.MainParty.CurrentSettlement);
            Assert.All(bandits, b => Assert.Equal((null, w.MainParty), (b.CurrentSettlement, b.TargetParty)));
            Assert.Equal((w.MainParty.Party, bandits[0].Party), PlayerEncounter.Current);
        }

        [Fact]
        public void Hideout_lure_rules()
        {
            HideoutWorld(playerLevel: 30);                  // defense 1160 and 20 bandits against 30 + 1: nobody comes out
            GameMenu.Current.RunOption("trick");
            GameMenu.Current.Wait();
            Assert.EndsWith("But nobody moves from inside the hideout.", GameMenu.Current.ToString());
            // When nobody comes out, leaving is all that is offered.
            Assert.Equal(new[] { "leave" }, Options());

            var (w, bandits) = HideoutWorld(playerLevel: 1, banditsEach: 14);
            w.Player.SetSkillValue(DefaultSkills.Engineering, 300); // defense 290 / 906 = 0: each party loses 14 / 5 (or 14 / 7, should no one run)
            GameMenu.Current.RunOption("trick");
            GameMenu.Current.Wait();
            Assert.Equal(new[] { 2, 2 }, bandits.Select(b => b.MemberRoster.TotalWounded));

            HideoutWorld(playerLevel: 1);                   // leaving the wait starts the next one from nothing
            GameMenu.Current.RunOption("trick");
            // Four hours go by before the player leaves.
            for (int hour = 0; hour < 4; hour++) GameMenu.Current.Tick(CampaignTime.Hours(1));
            GameMenu.Current.RunOption("leave");
            Assert.Equal("hideout_place", GameMenu.Current.StringId);
            GameMenu.Current.RunOption("trick");
            GameMenu.Current.Tick(CampaignTime.Hours(1));
            // One hour after restarting gives 1/8, so the wait lasts eight hours and the four
            // hours before were dropped.
            Assert.Equal(1 / 8f, GameMenu.Current.Progress);

            HideoutWorld(playerLevel: 1, banditsEach: 8);   // 16 bandits in two parties: too few
            // No lure option with 16 bandits.
            Assert.Empty(Options());
            // With 20 bandits the lure still disappears when the config turns it off.
            HideoutWorld(playerLevel: 1, 10, "hideout_lure=false");
            Assert.Empty(Options());
        }
    }
}
