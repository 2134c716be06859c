// Stand-in of the game: items, equipment and item rosters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public enum WeaponClass { Undefined, OneHandedSword, Mace, OneHandedAxe, TwoHandedSword, Spear, Bow, Crossbow, Javelin, Arrow, Bolt }

    public class ItemModifier : MBObjectBase
    {
        public ItemModifier(string id) { StringId = id; }
    }

    public class WeaponComponentData
    {
        public WeaponClass WeaponClass { get; set; }
        public int WeaponLength { get; set; }
        public int MissileSpeed { get; set; }
        /// <summary>For ammunition and thrown weapons, the stack size.</summary>
        public int MaxDataValue { get; set; }
    }

    public class WeaponComponent
    {
        public WeaponComponent(params WeaponComponentData[] weapons) { Weapons = weapons.ToList(); }
        public List<WeaponComponentData> Weapons { get; }
    }

    public class ArmorComponent { }
    public class HorseComponent { }

    public class ItemObject : MBObjectBase
    {
        public enum ItemTypeEnum
        {
            Invalid, Horse, OneHandedWeapon, TwoHandedWeapon, Polearm, Arrows, Bolts, Shield, Bow, Crossbow, Thrown, Goods,
            HeadArmor, BodyArmor, LegArmor, HandArmor, Animal, Book, ChestArmor, Cape, HorseHarness, Bullets, Banner
        }

        public ItemObject(string id, ItemTypeEnum type, int value, float weight = 1f)
        {
            StringId = id;
            Name = new TextObject(id);
            ItemType = type;
            Value = value;
            Weight = weight;
        }

        public TextObject Name { get; set; }
        public ItemTypeEnum ItemType { get; }
        public bool IsFood { get; set; }
        public int Value { get; set; }
        public float Weight { get; set; }
        public SkillObject RelevantSkill { get; set; }
        public int Difficulty { get; set; }
        public float Tierf { get; set; }
        public CultureObject Culture { get; set; }
        public WeaponComponent WeaponComponent { get; set; }
        public ArmorComponent ArmorComponent { get; set; }
        public HorseComponent HorseComponent { get; set; }
        public override string ToString() => Name.ToString();
    }

    public struct EquipmentElement
    {
        public EquipmentElement(ItemObject item, ItemModifier itemModifier = null) { Item = item; ItemModifier = itemModifier; }
        public ItemObject Item { get; }
        public ItemModifier ItemModifier { get; }
        public bool IsEmpty => Item == null;
        /// <summary>
        /// The modifier is ignored, so a modified item is worth its plain Value here; the game
        /// scales an item's value by its modifier's price factor.
        /// </summary>
        public int ItemValue => Item?.Value ?? 0;
        public float Weight => Item?.Weight ?? 0f;
        public int Ammo => Item?.WeaponComponent?.Weapons.FirstOrDefault()?.MaxDataValue ?? 0;
    }

    public class Equipment
    {
        public const int SlotCount = 12;
        private readonly EquipmentElement[] slots = new EquipmentElement[SlotCount];
        public EquipmentElement this[int index] { get => slots[index]; set => slots[index] = value; }
    }

    public struct ItemRosterElement
    {
        public ItemRosterElement(ItemObject item, int amount, ItemModifier itemModifier = null) : this(new EquipmentElement(item, itemModifier), amount) { }
        public ItemRosterElement(EquipmentElement equipmentElement, int amount) { EquipmentElement = equipmentElement; Amount = amount; }
        public EquipmentElement EquipmentElement { get; }
        public int Amount { get; }
        public bool IsEmpty => Amount <= 0 || EquipmentElement.IsEmpty;
    }

    public class ItemRoster : IEnumerable<ItemRosterElement>
    {
        private readonly List<ItemRosterElement> elements = new List<ItemRosterElement>();

        public int TotalFood => elements.Where(e => e.EquipmentElement.Item.IsFood).Sum(e => e.Amount);
        public int FoodVariety => elements.Count(e => e.EquipmentElement.Item.IsFood && e.Amount > 0);
        public float TotalWeight => elements.Sum(e => e.Amount * e.EquipmentElement.Weight);
        public int GetItemNumber(ItemObject item) => elements.Where(e => e.EquipmentElement.Item == item).Sum(e => e.Amount);
        public void Add(ItemRosterElement element) => AddToCounts(element.EquipmentElement, element.Amount);
        public void Remove(ItemRosterElement element) => AddToCounts(element.EquipmentElement, -element.Amount);

        /// <summary>Changes the count of an item (with its modifier); a count that falls to zero or below goes when removeDepleted.</summary>
        public int AddToCounts(EquipmentElement rosterElement, int number, bool removeDepleted = true)
        {
            int i = elements.FindIndex(e => e.EquipmentElement.Item == rosterElement.Item && e.EquipmentElement.ItemModifier == rosterElement.ItemModifier);
            int amount = (i < 0 ? 0 : elements[i].Amount) + number;
            var element = new ItemRosterElement(rosterElement, amount);
            if (amount <= 0 && removeDepleted) { if (i >= 0) elements.RemoveAt(i); }
            else if (i < 0) elements.Add(element);
            else elements[i] = element;
            return amount;
        }

        public IEnumerator<ItemRosterElement> GetEnumerator() => elements.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DefaultItems
    {
        public static ItemObject Tools { get; } = new ItemObject("tools", ItemObject.ItemTypeEnum.Goods, 50, 1f);
    }
}
