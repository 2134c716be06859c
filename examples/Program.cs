// The start: does the game's part and no more. It loads the module as the game does (SubModule.xml),
// builds a small world, starts a campaign with the module, passes 7 days and prints what the module did.
using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

// The module list is only used at campaign.Start, where each module's OnGameStart runs with the
// new starter, so the world can be built in between.
var modules = ModuleLoader.LoadSubModules(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"), AppContext.BaseDirectory);
// The constructor makes this Campaign.Current and sets a new Game.Current. CampaignEvents look
// their events up through Campaign.Current, so every event call below depends on this line coming
// first.
var campaign = new Campaign();

// The world.
var empire = new CultureObject("empire");
// Level follows tier as 6 × tier + 1: a tier 1 recruit is level 7, a tier 4 legionary level 25 and
// a tier 0 looter level 1.
CharacterObject Troop(string id, int tier, Occupation occupation = Occupation.Soldier) => new CharacterObject(id, occupation, empire, tier) { Level = 6 * tier + 1 };
// Food is goods with IsFood set, and the final report picks the main party's food entries by this
// flag.
ItemObject Food(string id, int value) => new ItemObject(id, ItemObject.ItemTypeEnum.Goods, value) { IsFood = true };
// Clan may be null here; AddCompanionAction.Apply later sets it for companions and the governor.
Hero NewHero(string name, Clan clan, int level, params (SkillObject, int)[] skills)
{
    var h = new Hero(name) { Clan = clan, Level = level, Culture = empire };
    foreach (var (skill, value) in skills) h.SetSkillValue(skill, value);
    return h;
}
var recruit = Troop("imperial_recruit", 1);
var legionary = Troop("imperial_legionary", 4);
Troop("mercenary_spearman", 2, Occupation.Mercenary);
Troop("mercenary_cataphract", 5, Occupation.Mercenary);
var looter = Troop("looter", 0, Occupation.Bandit);
var grain = Food("grain", 10);
var fish = Food("fish", 14);
var cheese = Food("cheese", 30);

var playerClan = new Clan("Player clan") { Renown = 500 };
var player = NewHero("Player", playerClan, 12, (DefaultSkills.Roguery, 60), (DefaultSkills.Steward, 40));
player.Gold = 10000;
Hero.MainHero = playerClan.Leader = player;
var mainParty = new MobileParty("Player's party", player) { Morale = 80 };
// Builds a hero with no clan, then AddCompanionAction.Apply sets its Clan to the player clan and
// marks it a companion; the hero's character also joins the main party as one member.
Hero Companion(string name, params (SkillObject, int)[] skills)
{
    var h = NewHero(name, null, 8, skills);
    AddCompanionAction.Apply(playerClan, h);
    h.HasMet = true;
    mainParty.AddElementToMemberRoster(h.CharacterObject, 1);
    return h;
}
mainParty.Quartermaster = Companion("Quartermaster", (DefaultSkills.Steward, 125), (DefaultSkills.Charm, 60));
mainParty.Scout = Companion("Scout", (DefaultSkills.Roguery, 110), (DefaultSkills.Scouting, 70));
mainParty.Engineer = Companion("Engineer", (DefaultSkills.Engineering, 90));
mainParty.Surgeon = Companion("Surgeon", (DefaultSkills.Medicine, 80));
mainParty.AddElementToMemberRoster(recruit, 30);
mainParty.AddElementToMemberRoster(legionary, 10);
// These eight looters are the prisoners whose Xp the final report prints as conformity.
mainParty.PrisonRoster.AddToCounts(looter, 8);
mainParty.ItemRoster.Add(new ItemRosterElement(grain, 5));
mainParty.ItemRoster.Add(new ItemRosterElement(new ItemObject("mule", ItemObject.ItemTypeEnum.Animal, 200, 0f), 4));

var town = new Settlement("Town", empire) { OwnerClan = playerClan };
// The Town is not kept in a variable; from the next line on it is reached through town.Town.
new Town(town) { TradeTaxAccumulated = 600, ProsperityChange = 2.5f, Loyalty = 70 };
town.Town.Gold = 50000;
foreach (var (item, n) in new[] { (grain, 80), (fish, 40), (cheese, 20) }) town.ItemRoster.Add(new ItemRosterElement(item, n));
var sword = new ItemObject("imperial_sword", ItemObject.ItemTypeEnum.OneHandedWeapon, 400, 1.5f)
{
    Tierf = 3, Culture = empire, RelevantSkill = DefaultSkills.OneHanded,
    WeaponComponent = new WeaponComponent(new WeaponComponentData { WeaponClass = WeaponClass.OneHandedSword, WeaponLength = 90 })
};
town.ItemRoster.Add(new ItemRosterElement(sword, 3));
town.Town.GarrisonParty = new MobileParty("Town garrison");
town.Town.GarrisonParty.AddElementToMemberRoster(legionary, 25);
var militia = new MobileParty("Town militia") { IsMilitia = true };
militia.AddElementToMemberRoster(recruit, 40);
town.MilitiaPartyComponent = new PartyComponent(militia);
// The governor is placed with ApplyForCharacterOnly, which only records where the hero stays and
// fires no SettlementEntered event.
town.Town.Governor = NewHero("Governor", null, 10, (DefaultSkills.Steward, 50));
AddCompanionAction.Apply(playerClan, town.Town.Governor);
town.Town.Governor.HasMet = true;
EnterSettlementAction.ApplyForCharacterOnly(town.Town.Governor, town);
var village = new Settlement("Village", empire);
new Village(village, town) { Gold = 2000 };

var hideout = new Settlement("Hideout", empire, isHideout: true);
// These entries fire SettlementEntered before any behaviour has registered, and Start clears all
// events anyway, so no listener ever sees them.
for (int i = 1; i <= 2; i++)
{
    var bandits = new MobileParty("Looters " + i) { IsBandit = true };
    bandits.AddElementToMemberRoster(looter, 12);
    EnterSettlementAction.ApplyForParty(bandits, hideout);
}

var aiClan = new Clan("AI clan");
var lord = NewHero("Lord", aiClan, 20, (DefaultSkills.OneHanded, 120));
lord.Gold = 30000;
aiClan.Leader = lord;
var lordParty = new MobileParty("Lord's party", lord);
lordParty.AddElementToMemberRoster(legionary, 40);
var caravanMaster = NewHero("Caravan master", aiClan, 8, (DefaultSkills.Steward, 100), (DefaultSkills.Leadership, 50));
AddCompanionAction.Apply(aiClan, caravanMaster);
// With 4000 trade gold, the stock ClanFinanceModel would give the owner 4000 / 10 = 400.
var caravan = new MobileParty("Caravan", caravanMaster) { IsCaravan = true, PartyTradeGold = 4000 };
caravan.AddElementToMemberRoster(recruit, 8);

var wanderer = NewHero("Ana", null, 6, (DefaultSkills.Scouting, 90), (DefaultSkills.OneHanded, 40));
wanderer.CharacterObject.Occupation = Occupation.Wanderer;
// Placed like the governor, so no event is fired for her arrival.
EnterSettlementAction.ApplyForCharacterOnly(wanderer, village);
foreach (var (id, trait, skill) in new[] { ("healer", DefaultTraits.Surgery, DefaultSkills.Medicine), ("pathfinder", DefaultTraits.HillScoutSkills, DefaultSkills.Scouting), ("brawler", null, DefaultSkills.Athletics) })
{
    var template = new CharacterObject("wanderer_" + id, Occupation.Wanderer, empire, 3) { IsTemplate = true, Age = 24 };
    // The brawler has a null trait, so only its skill is set.
    if (trait != null) template.SetTraitLevel(trait, 2);
    template.SetSkillValue(skill, 40);
}

// The campaign starts with the module.
campaign.Start(modules);
// Start has run each module's OnGameStart on the starter, so these lists hold the seven default
// models and three default behaviours, followed by whatever the modules added.
Console.WriteLine("Models: " + string.Join(", ", campaign.Starter.Models.Select(m => m.GetType().Name)));
Console.WriteLine("Behaviors: " + string.Join(", ", campaign.Starter.CampaignBehaviors.Select(b => b.GetType().Name)));
void Figures()
{
    // Prints the result, then each line with its sign. For example, a base of 10 with one add of
    // 2.5 prints "12.5 (Base +10, Label +2.5)". Factor lines carry "(factor)" after their name.
    string Explain(ExplainedNumber n) => $"{n.ResultNumber:0.##} (" + string.Join(", ", n.Lines.Select(l => $"{l.Name} {l.Value:+0.###;-0.###}")) + ")";
    // Models returns the last model of each kind that the starter holds, so a module subclass
    // added after a default replaces it in these figures.
    var models = campaign.Models;
    foreach (var p in new[] { mainParty, caravan })
    {
        Console.WriteLine($"  {p}: size limit {Explain(models.PartySizeLimitModel.GetPartyMemberSizeLimit(p.Party))}, prisoner limit {Explain(models.PartySizeLimitModel.GetPartyPrisonerSizeLimit(p.Party))}");
        Console.WriteLine($"  {p}: inventory capacity {Explain(models.InventoryCapacityModel.CalculateInventoryCapacity(p))}, carried {p.TotalWeightCarried}");
    }
    Console.WriteLine($"  Disguise detection chance in {town}: {models.DisguiseDetectionModel.CalculateDisguiseDetectionProbability(town):0.###}");
}
int Wanderers() => Hero.All.Count(h => h.IsWanderer);
// A hero in a party is shown by the party, otherwise by the settlement, otherwise as nowhere.
string Where(Hero h) => h.PartyBelongedTo?.ToString() ?? h.CurrentSettlement?.ToString() ?? "nowhere";
Console.WriteLine("Before:");
Figures();
Console.WriteLine($"  Gold: player {player.Gold}, lord {lord.Gold}; main party food {mainParty.ItemRoster.TotalFood}; wanderers {Wanderers()}: " + string.Join(", ", Hero.All.Where(h => h.IsWanderer).Select(h => $"{h} in {Where(h)}")));

// The player asks the quartermaster to manage food, by dialog.
Hero.OneToOneConversationHero = mainParty.Quartermaster;
var starter = campaign.Starter;
foreach (string said in new[] { "Let's talk party food supplies.", "I want you to manage the food supplies." })
{
    // The first sentence is looked up under companion_role and the second under
    // quartermaster_menu. First throws if no visible line has exactly that text.
    var line = starter.GetLines(said.StartsWith("Let's") ? "companion_role" : "quartermaster_menu").First(l => l.ToString() == said);
    Console.WriteLine($"Player: {line}");
    // Choose runs the player line's consequence and returns its output token. The highest-priority
    // visible line under that token is taken as the quartermaster's answer.
    var answer = starter.GetLines(starter.Choose(line)).First();
    // Newlines are replaced so that each answer stays on one console line.
    Console.WriteLine($"Quartermaster: {answer.ToString().Replace('\n', ' ')}");
}

// Seven days.
var granary = new Building("Granary", 300);
// Each day's event is fired before PassDay, so listeners handle it ahead of that day's ticks. The
// lord enters and leaves at once on days 1 and 3, the caravan enters the town on day 2 and stays,
// and the main party passes through on day 4. The lord wins a tournament on day 5, and the granary
// reaches level 2 on day 6.
for (int day = 1; day <= 7; day++)
{
    switch (day)
    {
        case 1: EnterSettlementAction.ApplyForParty(lordParty, village); LeaveSettlementAction.ApplyForParty(lordParty); break;
        case 2: EnterSettlementAction.ApplyForParty(caravan, town); break;
        case 3: EnterSettlementAction.ApplyForParty(lordParty, town); LeaveSettlementAction.ApplyForParty(lordParty); break;
        case 4: EnterSettlementAction.ApplyForParty(mainParty, town); LeaveSettlementAction.ApplyForParty(mainParty); break;
        case 5: CampaignEvents.TournamentFinished.Invoke(lord.CharacterObject, town.Town); break;
        case 6: CampaignEvents.OnBuildingLevelChangedEvent.Invoke(town.Town, granary, 2); break;
    }
    // The campaign counts days itself from zero, so the seventh call here is the one that also
    // fires WeeklyTick.
    campaign.PassDay();
}

Console.WriteLine("After 7 days:");
Figures();
foreach (var h in Hero.All)
{
    // Heroes with no skill XP give an empty string and are skipped.
    string xp = string.Join(", ", DefaultSkills.All.Where(s => h.GetSkillXp(s) > 0).Select(s => $"{s} {h.GetSkillXp(s):0.#}"));
    if (xp != "") Console.WriteLine($"  {h} gained XP: {xp}");
}
Console.WriteLine($"  Gold: player {player.Gold}, lord {lord.Gold}, caravan trade gold {caravan.PartyTradeGold}, town {town.Town.Gold}");
Console.WriteLine($"  Main party food {mainParty.ItemRoster.TotalFood}: " + string.Join(", ", mainParty.ItemRoster.Where(e => e.EquipmentElement.Item.IsFood).Select(e => $"{e.EquipmentElement.Item} {e.Amount}")));
Console.WriteLine($"  Caravan troops {caravan.MemberRoster.TotalManCount}: " + string.Join(", ", caravan.MemberRoster.GetTroopRoster().Select(t => $"{t.Character} {t.Number}")));
Console.WriteLine($"  Prisoners' conformity: " + string.Join(", ", mainParty.PrisonRoster.GetTroopRoster().Select(t => $"{t.Character} {t.Xp}")));
// A party with no scout prints none, as does an empty first equipment slot.
Console.WriteLine($"  {lordParty} scout: {lordParty.Scout?.ToString() ?? "none"}; {wanderer}'s weapon: {wanderer.BattleEquipment[0].Item?.ToString() ?? "none"}");
Console.WriteLine($"  Wanderers {Wanderers()}: " + string.Join(", ", Hero.All.Where(h => h.IsWanderer).Select(h => $"{h} in {Where(h)}")));
foreach (string message in InformationManager.Messages) Console.WriteLine("  Message: " + message);
