// Stand-in of the game: parties, troop rosters, settlements, towns and villages.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class MobileParty
    {
        /// <summary>A party of the current campaign; its leader, if any, joins its roster.</summary>
        public MobileParty(string name, Hero leader = null)
        {
            Name = new TextObject(name);
            Party = new PartyBase(this, null);
            Campaign.Current.parties.Add(this);
            if (leader == null) return;
            LeaderHero = leader;
            MemberRoster.AddToCounts(leader.CharacterObject, 1);
        }

        public static MobileParty MainParty => Hero.MainHero?.PartyBelongedTo;
        public static IReadOnlyList<MobileParty> All => Campaign.Current.parties.ToList();

        public TextObject Name { get; }
        public Hero LeaderHero { get; set; }
        public PartyBase Party { get; }
        public TroopRoster MemberRoster => Party.MemberRoster;
        public TroopRoster PrisonRoster => Party.PrisonRoster;
        public ItemRoster ItemRoster => Party.ItemRoster;
        public Settlement CurrentSettlement { get; internal set; }
        public bool IsCaravan { get; set; }
        public bool IsMilitia { get; set; }
        public bool IsVillager { get; set; }
        public bool IsBandit { get; set; }
        public bool IsBanditBossParty { get; set; }
        public int PartyTradeGold { get; set; }
        public float Morale { get; set; } = 50f;
        public int InventoryCapacity => (int)Campaign.Current.Models.InventoryCapacityModel.CalculateInventoryCapacity(this).ResultNumber;
        public float TotalWeightCarried => ItemRoster.TotalWeight;
        public Hero Scout { get; set; }
        public Hero Surgeon { get; set; }
        public Hero Engineer { get; set; }
        public Hero Quartermaster { get; set; }
        public Hero EffectiveScout => Scout ?? LeaderHero;
        public Hero EffectiveSurgeon => Surgeon ?? LeaderHero;
        public Hero EffectiveEngineer => Engineer ?? LeaderHero;
        public Hero EffectiveQuartermaster => Quartermaster ?? LeaderHero;
        /// <summary>The party this one moves to engage.</summary>
        public MobileParty TargetParty { get; private set; }

        public void AddElementToMemberRoster(CharacterObject troop, int count) => MemberRoster.AddToCounts(troop, count);
        public void SetMoveEngageParty(MobileParty party) => TargetParty = party;
        public override string ToString() => Name.ToString();
    }

    public class PartyBase
    {
        internal PartyBase(MobileParty mobileParty, Settlement settlement)
        {
            MobileParty = mobileParty;
            Settlement = settlement;
            MemberRoster = new TroopRoster(mobileParty);
            PrisonRoster = new TroopRoster(null, isPrisonRoster: true);
        }

        public bool IsMobile => MobileParty != null;
        public MobileParty MobileParty { get; }
        public Settlement Settlement { get; }
        public TroopRoster MemberRoster { get; }
        public TroopRoster PrisonRoster { get; }
        public ItemRoster ItemRoster { get; } = new ItemRoster();
        public int NumberOfRegularMembers => MemberRoster.TotalRegulars;
        public int NumberOfPrisoners => PrisonRoster.TotalManCount;
        public int NumberOfPackAnimals => ItemRoster.Where(e => e.EquipmentElement.Item.ItemType == ItemObject.ItemTypeEnum.Animal).Sum(e => e.Amount);
        public int PartySizeLimit => (int)Campaign.Current.Models.PartySizeLimitModel.GetPartyMemberSizeLimit(this).ResultNumber;
        public int PrisonerSizeLimit => (int)Campaign.Current.Models.PartySizeLimitModel.GetPartyPrisonerSizeLimit(this).ResultNumber;
    }

    public class PartyComponent
    {
        public PartyComponent(MobileParty mobileParty) { MobileParty = mobileParty; }
        public MobileParty MobileParty { get; }
        public PartyBase Party => MobileParty?.Party;
    }

    public struct TroopRosterElement
    {
        public TroopRosterElement(CharacterObject character, int number, int woundedNumber, int xp)
        {
            Character = character; Number = number; WoundedNumber = woundedNumber; Xp = xp;
        }

        public CharacterObject Character { get; }
        public int Number { get; }
        public int WoundedNumber { get; }
        public int Xp { get; }
    }

    /// <summary>Stacks of troops: how many, how many wounded, and the XP (a prisoner's conformity) of each stack.</summary>
    public class TroopRoster
    {
        private class Stack { public CharacterObject Character; public int Number, Wounded, Xp; }
        private readonly List<Stack> stacks = new List<Stack>();
        private readonly MobileParty owner;
        private readonly bool isPrisonRoster;

        internal TroopRoster(MobileParty owner, bool isPrisonRoster = false) { this.owner = owner; this.isPrisonRoster = isPrisonRoster; }

        public int Count => stacks.Count;
        public int TotalManCount => stacks.Sum(s => s.Number);
        public int TotalHealthyCount => stacks.Sum(s => s.Number - s.Wounded);
        public int TotalWounded => stacks.Sum(s => s.Wounded);
        public int TotalRegulars => stacks.Where(s => !s.Character.IsHero).Sum(s => s.Number);
        public CharacterObject GetCharacterAtIndex(int index) => stacks[index].Character;
        public int GetElementNumber(int index) => stacks[index].Number;
        public int GetElementXp(int index) => stacks[index].Xp;
        public void AddXpToTroopAtIndex(int xp, int index) => stacks[index].Xp += xp;
        public List<TroopRosterElement> GetTroopRoster() => stacks.Select(s => new TroopRosterElement(s.Character, s.Number, s.Wounded, s.Xp)).ToList();

        public void AddToCounts(CharacterObject troop, int count, int woundedCount = 0)
        {
            Stack stack = stacks.FirstOrDefault(s => s.Character == troop);
            if (stack == null) stacks.Add(stack = new Stack { Character = troop });
            stack.Number += count;
            stack.Wounded = System.Math.Min(stack.Number, stack.Wounded + woundedCount);
            if (stack.Number <= 0) stacks.Remove(stack);
            if (troop.IsHero && owner != null)
                troop.HeroObject.PartyBelongedTo = stack.Number > 0 ? owner : null;
            if (troop.IsHero && isPrisonRoster)
                troop.HeroObject.IsPrisoner = stack.Number > 0;
        }

        public void RemoveTroop(CharacterObject troop, int numberToRemove = 1) => AddToCounts(troop, -numberToRemove);

        /// <summary>Wounds healthy regular troops one by one, each from a stack drawn at random.</summary>
        public void WoundNumberOfTroopsRandomly(int count)
        {
            for (int i = 0; i < count; i++)
            {
                List<Stack> healthy = stacks.Where(s => !s.Character.IsHero && s.Number > s.Wounded).ToList();
                if (healthy.Count == 0) return;
                healthy[MBRandom.RandomInt(healthy.Count)].Wounded++;
            }
        }
    }

    public class Settlement : MBObjectBase
    {
        private readonly bool isHideout;

        public Settlement(string name, CultureObject culture = null, bool isHideout = false)
        {
            StringId = name;
            Name = new TextObject(name);
            Culture = culture;
            this.isHideout = isHideout;
            Party = new PartyBase(null, this);
            Campaign.Current.settlements.Add(this);
        }

        /// <summary>The settlement the player's party is in.</summary>
        public static Settlement CurrentSettlement => MobileParty.MainParty?.CurrentSettlement;
        public TextObject Name { get; }
        public CultureObject Culture { get; set; }
        public Clan OwnerClan { get; set; }
        public PartyBase Party { get; }
        public ItemRoster ItemRoster => Party.ItemRoster;
        public Town Town { get; internal set; }
        public Village Village { get; internal set; }
        public bool IsTown => Town != null && Town.IsTown;
        public bool IsCastle => Town != null && Town.IsCastle;
        public bool IsVillage => Village != null;
        public bool IsHideout() => isHideout;
        public PartyComponent MilitiaPartyComponent { get; set; }
        public IEnumerable<Hero> Notables => Hero.All.Where(h => h.StayingInSettlementOfNotable == this).ToList();
        public IReadOnlyList<Hero> HeroesWithoutParty => Hero.All.Where(h => h.PartyBelongedTo == null && h.stayingIn == this).ToList();
        public IReadOnlyList<Village> BoundVillages => Campaign.Current.settlements.ToList().Where(s => s.Village?.Bound == this).Select(s => s.Village).ToList();
        public IEnumerable<MobileParty> Parties => MobileParty.All.Where(p => p.CurrentSettlement == this).ToList();
        public T GetComponent<T>() where T : class => Town as T ?? Village as T;
        public override string ToString() => Name.ToString();
    }

    public abstract class SettlementComponent
    {
        protected SettlementComponent(Settlement settlement) { Settlement = settlement; }
        public Settlement Settlement { get; }
        public int Gold { get; set; }
        public PartyBase Owner => Settlement.Party;

        /// <summary>The item's value to buy, half of it to sell.</summary>
        public int GetItemPrice(EquipmentElement itemRosterElement, MobileParty clientParty, bool isSelling = false)
            => isSelling ? itemRosterElement.ItemValue / 2 : itemRosterElement.ItemValue;
    }

    public class Town : SettlementComponent
    {
        private Hero governor;

        public Town(Settlement settlement, bool isCastle = false) : base(settlement)
        {
            IsCastle = isCastle;
            settlement.Town = this;
        }

        public static IEnumerable<Town> AllTowns => Campaign.Current.settlements.ToList().Where(s => s.IsTown).Select(s => s.Town).ToList();
        public bool IsCastle { get; }
        public bool IsTown => !IsCastle;
        public int TradeTaxAccumulated { get; set; }
        public float ProsperityChange { get; set; }
        public float Loyalty { get; set; }
        public int WallLevel { get; set; } = 1;
        public MobileParty GarrisonParty { get; set; }
        public TownMercenaryData MercenaryData { get; } = new TownMercenaryData();

        public Hero Governor
        {
            get => governor;
            set
            {
                if (governor != null) governor.GovernorOf = null;
                governor = value;
                if (value != null) value.GovernorOf = this;
            }
        }

        /// <summary>The men of the garrison and of the militia.</summary>
        public int GetNumberOfTroops() => (GarrisonParty?.MemberRoster.TotalManCount ?? 0) + (Settlement.MilitiaPartyComponent?.Party?.MemberRoster.TotalManCount ?? 0);
        /// <summary>
        /// This returns the settable WallLevel, which is 1 unless a test sets it; the game instead
        /// reads the level of the town's fortifications building.
        /// </summary>
        public int GetWallLevel() => WallLevel;
    }

    public class Village : SettlementComponent
    {
        public Village(Settlement settlement, Settlement bound) : base(settlement)
        {
            Bound = bound;
            settlement.Village = this;
        }

        public Settlement Bound { get; }
    }

    public class TownMercenaryData
    {
        public CharacterObject TroopType { get; set; }
        public int Number { get; set; }
        public bool HasAvailableMercenary(Occupation occupation) => TroopType != null && Number > 0 && TroopType.Occupation == occupation;
    }

    public class Building
    {
        private readonly int constructionCost;
        /// <summary>
        /// The construction cost is fixed when the building is made and does not change with level,
        /// whereas the game reads it from the building type for the current level.
        /// </summary>
        public Building(string name, int constructionCost) { Name = new TextObject(name); this.constructionCost = constructionCost; }
        public TextObject Name { get; }
        public int GetConstructionCost() => constructionCost;
    }
}
