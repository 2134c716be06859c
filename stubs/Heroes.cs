// Stand-in of the game: heroes, clans, characters, skills, traits and perks.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class Hero : MBObjectBase
    {
        public enum CharacterStates { NotSpawned, Active, Dead }

        private readonly Dictionary<SkillObject, int> skills = new Dictionary<SkillObject, int>();
        private readonly Dictionary<SkillObject, float> skillXp = new Dictionary<SkillObject, float>();
        private readonly Dictionary<CharacterAttributesEnum, int> attributes = new Dictionary<CharacterAttributesEnum, int>();
        private readonly Dictionary<Hero, int> relations = new Dictionary<Hero, int>();
        private readonly HashSet<PerkObject> perks = new HashSet<PerkObject>();
        internal bool isCompanion;
        internal Settlement stayingIn;
        private Settlement lastSeenCache;

        /// <summary>A hero of the current campaign, with a character of his own.</summary>
        public Hero(string name, Occupation occupation = Occupation.Lord, CharacterObject character = null)
        {
            StringId = name;
            Name = new TextObject(name);
            CharacterObject = character ?? new CharacterObject(name, occupation);
            CharacterObject.HeroObject = this;
            HeroDeveloper = new HeroDeveloper(this);
            Campaign.Current.heroes.Add(this);
        }

        public static IReadOnlyList<Hero> All => Campaign.Current.heroes.ToList();
        public static Hero MainHero { get => Campaign.Current.mainHero; set => Campaign.Current.mainHero = value; }
        public static Hero OneToOneConversationHero { get => Campaign.Current.conversationHero; set => Campaign.Current.conversationHero = value; }

        public TextObject Name { get; set; }
        public Clan Clan { get; set; }
        public Clan CompanionOf => isCompanion ? Clan : null;
        public Clan SupporterOf { get; set; }
        public CharacterObject CharacterObject { get; }
        public CultureObject Culture { get => CharacterObject.Culture; set => CharacterObject.Culture = value; }
        public MobileParty PartyBelongedTo { get; internal set; }
        public Settlement CurrentSettlement => PartyBelongedTo != null ? PartyBelongedTo.CurrentSettlement : stayingIn;
        public Settlement StayingInSettlementOfNotable { get; set; }
        public Settlement BornSettlement { get; set; }
        /// <summary>Where the hero was last seen, once the cached sighting is synced.</summary>
        public Settlement LastSeenPlace { get; private set; }
        public Town GovernorOf { get; internal set; }
        public Equipment BattleEquipment { get; } = new Equipment();
        public Equipment CivilianEquipment { get; } = new Equipment();
        public HeroDeveloper HeroDeveloper { get; }
        public Hero Mother { get; set; }
        public Hero Father { get; set; }
        public List<Hero> Children { get; } = new List<Hero>();
        public int Gold { get; set; }
        public int Level { get; set; } = 1;
        public float Age { get; set; } = 30f;
        public CharacterStates HeroState { get; private set; } = CharacterStates.Active;
        public bool IsHumanPlayerCharacter => this == MainHero;
        public bool IsNotable { get; set; }
        public bool IsRuralNotable { get; set; }
        public bool IsFertile { get; set; } = true;
        public bool IsWanderer => CharacterObject.Occupation == Occupation.Wanderer;
        public bool IsDead => HeroState == CharacterStates.Dead;
        public bool CanBeCompanion => IsWanderer && Clan == null && !IsDead;
        public bool HasMet { get; set; }
        public bool IsPrisoner { get; internal set; }

        /// <summary>
        /// Only sums the raw XP, so the skill value never rises here; in the game, gained XP goes
        /// through the hero's development and can raise the skill.
        /// </summary>
        public void AddSkillXp(SkillObject skill, float xp)
        {
            skillXp[skill] = GetSkillXp(skill) + xp;
        }

        /// <summary>The XP the hero gained in a skill.</summary>
        public float GetSkillXp(SkillObject skill)
        {
            return skillXp.TryGetValue(skill, out float xp) ? xp : 0f;
        }

        public int GetSkillValue(SkillObject skill) => skill != null && skills.TryGetValue(skill, out int value) ? value : 0;
        public void SetSkillValue(SkillObject skill, int value) => skills[skill] = value;
        internal int TotalSkillValue => skills.Values.Sum();
        public bool GetPerkValue(PerkObject perk) => perks.Contains(perk);

        public void SetPerkValue(PerkObject perk, bool value)
        {
            if (value) perks.Add(perk);
            else perks.Remove(perk);
        }

        public int GetAttributeValue(CharacterAttributesEnum attribute) => attributes.TryGetValue(attribute, out int value) ? value : 0;
        public void SetAttributeValue(CharacterAttributesEnum attribute, int value) => attributes[attribute] = value;
        public int GetRelation(Hero other) => relations.TryGetValue(other, out int value) ? value : 0;
        public void SetRelation(Hero other, int value) => relations[other] = value;
        public float GetRelationWithPlayer() => GetRelation(MainHero);
        public void ChangeState(CharacterStates state) => HeroState = state;
        /// <summary>
        /// isNearby is ignored and only the settlement is kept until SyncLastSeenInformation copies
        /// it to LastSeenPlace; the game also keeps whether the sighting was nearby.
        /// </summary>
        public void CacheLastSeenInformation(Settlement settlement, bool isNearby) => lastSeenCache = settlement;
        public void SyncLastSeenInformation() => LastSeenPlace = lastSeenCache;
        public override string ToString() => Name.ToString();
    }

    public class HeroDeveloper
    {
        private readonly Hero hero;
        private readonly Dictionary<SkillObject, int> focus = new Dictionary<SkillObject, int>();
        public HeroDeveloper(Hero hero) { this.hero = hero; }
        /// <summary>The points the hero holds over all his skills.</summary>
        public int GetTotalSkillPoints() => hero.TotalSkillValue;
        public int GetFocus(SkillObject skill) => focus.TryGetValue(skill, out int value) ? value : 0;
        public void SetFocus(SkillObject skill, int value) => focus[skill] = value;
        /// <summary>Ten points for each level past the first.</summary>
        public int GetSkillPointsRequiredForLevel(int level) => 10 * (level - 1);
    }

    public class Clan : MBObjectBase
    {
        public Clan(string name)
        {
            StringId = name;
            Name = new TextObject(name);
            Campaign.Current.clans.Add(this);
        }

        public static IReadOnlyList<Clan> All => Campaign.Current.clans.ToList();
        public static Clan PlayerClan => Hero.MainHero?.Clan;
        public TextObject Name { get; }
        public Hero Leader { get; set; }
        public IReadOnlyList<Hero> Heroes => Hero.All.Where(h => h.Clan == this && !h.isCompanion).ToList();
        public IReadOnlyList<Hero> Companions => Hero.All.Where(h => h.CompanionOf == this).ToList();
        /// <summary>The clan's lords, who may lead parties.</summary>
        public IReadOnlyList<Hero> CommanderHeroes => Heroes.Where(h => !h.IsDead).ToList();
        /// <summary>
        /// A fixed 3 that may be set directly, whereas the game derives a clan's companion limit
        /// from its tier.
        /// </summary>
        public int CompanionLimit { get; set; } = 3;
        /// <summary>The clan's gold is its leader's.</summary>
        public int Gold => Leader?.Gold ?? 0;
        public float Renown { get; set; }
    }

    public class CultureObject : MBObjectBase
    {
        public CultureObject(string id) { StringId = id; }
    }

    public class CharacterObject : MBObjectBase
    {
        private readonly Dictionary<SkillObject, int> skills = new Dictionary<SkillObject, int>();
        internal readonly Dictionary<TraitObject, int> traits = new Dictionary<TraitObject, int>();
        private int level = 1;

        public CharacterObject(string id, Occupation occupation = Occupation.Soldier, CultureObject culture = null, int tier = 1)
        {
            StringId = id;
            Name = new TextObject(id);
            Occupation = occupation;
            Culture = culture;
            Tier = tier;
            Campaign.Current.characters.Add(this);
        }

        public static IEnumerable<CharacterObject> All => Campaign.Current.characters.ToList();
        public static IEnumerable<CharacterObject> Templates => All.Where(c => c.IsTemplate);
        public static CharacterObject PlayerCharacter => Hero.MainHero?.CharacterObject;

        public TextObject Name { get; set; }
        public Occupation Occupation { get; set; }
        public CultureObject Culture { get; set; }
        public int Tier { get; set; }
        public int Level { get => HeroObject?.Level ?? level; set => level = value; }
        public Hero HeroObject { get; internal set; }
        public bool IsHero => HeroObject != null;
        public bool IsRegular => !IsHero;
        /// <summary>Ten points of conformity a tier, and ten more, for each prisoner.</summary>
        public int ConformityNeededToRecruitPrisoner => 10 * (Tier + 1);
        public bool IsTemplate { get; set; }
        public float Age { get; set; } = 25f;
        public Equipment BattleEquipment { get; } = new Equipment();
        public Equipment CivilianEquipment { get; } = new Equipment();
        public int GetTraitLevel(TraitObject trait) => traits.TryGetValue(trait, out int value) ? value : 0;
        public void SetTraitLevel(TraitObject trait, int value) => traits[trait] = value;
        public int GetSkillValue(SkillObject skill) => HeroObject?.GetSkillValue(skill) ?? (skills.TryGetValue(skill, out int value) ? value : 0);
        public void SetSkillValue(SkillObject skill, int value) => skills[skill] = value;
        public override string ToString() => Name.ToString();
    }

    public static class HeroCreator
    {
        private static int created;

        /// <summary>A new hero from a template: its occupation, culture, traits and gear, at the age given; not yet spawned.</summary>
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement, Clan faction, Clan supporterOfClan, int age)
        {
            var character = new CharacterObject(template.StringId + "_" + ++created, template.Occupation, template.Culture, template.Tier);
            foreach (var trait in template.traits) character.SetTraitLevel(trait.Key, trait.Value);
            var hero = new Hero(template.Name.ToString(), template.Occupation, character)
            {
                Age = age, Clan = faction, SupporterOf = supporterOfClan, BornSettlement = bornSettlement
            };
            hero.StringId = character.StringId;
            for (int i = 0; i < Equipment.SlotCount; i++)
            {
                hero.BattleEquipment[i] = template.BattleEquipment[i];
                hero.CivilianEquipment[i] = template.CivilianEquipment[i];
            }
            hero.ChangeState(Hero.CharacterStates.NotSpawned);
            return hero;
        }
    }

    public class TraitObject : MBObjectBase
    {
        public TraitObject(string id) { StringId = id; }
    }

    public class PerkObject : MBObjectBase
    {
        public PerkObject(string id, float primaryBonus) { StringId = id; PrimaryBonus = primaryBonus; }
        public float PrimaryBonus { get; set; }
    }

    public static class DefaultTraits
    {
        public static TraitObject Surgery { get; } = new TraitObject("Surgery");
        public static TraitObject HillScoutSkills { get; } = new TraitObject("HillScoutSkills");
        public static TraitObject DesertScoutSkills { get; } = new TraitObject("DesertScoutSkills");
        public static TraitObject Manager { get; } = new TraitObject("Manager");
        public static TraitObject SteppeScoutSkills { get; } = new TraitObject("SteppeScoutSkills");
        public static TraitObject WoodsScoutSkills { get; } = new TraitObject("WoodsScoutSkills");
        public static TraitObject MarshesLore { get; } = new TraitObject("MarshesLore");
        public static TraitObject Siegecraft { get; } = new TraitObject("Siegecraft");
        public static TraitObject Politician { get; } = new TraitObject("Politician");
    }

    public static class DefaultPerks
    {
        public static class OneHanded
        {
            public static PerkObject ToBeBlunt { get; } = new PerkObject("ToBeBlunt", 5f);
        }

        public static class Roguery
        {
            public static PerkObject TwoFaced { get; } = new PerkObject("TwoFaced", 50f);
        }
    }
}

namespace TaleWorlds.CampaignSystem.SkillEffect
{
    public enum PerkRole { None, Surgeon, Scout, Quartermaster, Engineer }
}

namespace TaleWorlds.Core
{
    public enum Occupation { NotAssigned, Lord, Soldier, Mercenary, Bandit, Wanderer, Villager, Merchant }
    public enum CharacterAttributesEnum { Vigor, Control, Endurance }

    public class SkillObject : MBObjectBase
    {
        public SkillObject(string id) { StringId = id; }
        public override string ToString() => StringId;
    }

    public static class DefaultSkills
    {
        public static SkillObject OneHanded { get; } = new SkillObject("OneHanded");
        public static SkillObject TwoHanded { get; } = new SkillObject("TwoHanded");
        public static SkillObject Polearm { get; } = new SkillObject("Polearm");
        public static SkillObject Bow { get; } = new SkillObject("Bow");
        public static SkillObject Crossbow { get; } = new SkillObject("Crossbow");
        public static SkillObject Throwing { get; } = new SkillObject("Throwing");
        public static SkillObject Riding { get; } = new SkillObject("Riding");
        public static SkillObject Athletics { get; } = new SkillObject("Athletics");
        public static SkillObject Scouting { get; } = new SkillObject("Scouting");
        public static SkillObject Tactics { get; } = new SkillObject("Tactics");
        public static SkillObject Roguery { get; } = new SkillObject("Roguery");
        public static SkillObject Charm { get; } = new SkillObject("Charm");
        public static SkillObject Leadership { get; } = new SkillObject("Leadership");
        public static SkillObject Trade { get; } = new SkillObject("Trade");
        public static SkillObject Steward { get; } = new SkillObject("Steward");
        public static SkillObject Medicine { get; } = new SkillObject("Medicine");
        public static SkillObject Engineering { get; } = new SkillObject("Engineering");

        public static IReadOnlyList<SkillObject> All { get; } = new[] { OneHanded, TwoHanded, Polearm, Bow, Crossbow, Throwing, Riding, Athletics,
            Scouting, Tactics, Roguery, Charm, Leadership, Trade, Steward, Medicine, Engineering };
    }
}
