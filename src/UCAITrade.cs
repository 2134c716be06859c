/*
 * Chooses, buys and equips better battle gear for a hero from one settlement's item stock. The
 * constructor captures the settlement's item roster and its town. UpgradeToTemplate first seeds
 * the shared shopingList array through InitShopingList with scores for what the hero already
 * wears. It then scores every affordable roster item with ItemSlot and ItemScore, keeping the best
 * item for each of the 12 equipment slots. Finally it buys each winner through AchatItem, sells
 * the item it replaces through VenteItem, and writes the winner into the hero's battle equipment.
 */
using System;
using System.Collections.Generic;

using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Library;


namespace UsefullCompanions
{
    class UCAITrade
    {
        /// <summary>
        /// Stock that UpgradeToTemplate scans for candidate items.
        /// </summary>
        private ItemRoster itemList;
        /// <summary>
        /// Town that sets buy and sell prices, and whose owner's roster gains or loses the traded
        /// items.
        /// </summary>
        private readonly Town townObject;
        /// <summary>
        /// Divisors that ItemScore applies to weight penalties, keyed by equipment slot index; a
        /// larger value means weight matters less in that slot. Slot 0's value is also used for
        /// shields.
        /// </summary>
        Dictionary<int, byte> slotWeights = new Dictionary<int, byte>() { {0, 15 }, { 5, 10 }, { 6, 60 }, { 7, 5 }, { 8, 5 }, { 9, 10 }, { 11, 80 } };

        (EquipmentElement, float)[] shopingList = new (EquipmentElement, float)[12];

        /// <summary>
        /// In ItemScore, 20 / 10 is integer division giving 2, so an item of the hero's culture has
        /// its score multiplied by 3.
        /// </summary>
        byte cultureBoost = 20;

        public UCAITrade(Settlement tradeTown)
        {
            itemList = tradeTown.ItemRoster;
            townObject = tradeTown.Town;
        }

        #region UsefullCompanions Auto Templatage

        /// <summary>
        /// Seeds each slot with the current item's score so that only better items replace it; a
        /// weapon slot whose item type differs from the plan stays at score 0.
        /// </summary>
        public void InitShopingList(Hero h, UCAIBehavior.UCHeroPlanner hp)
        {
            for (int i = 0; i < shopingList.Length; i++)
            {
                // ItemSlot never returns slot 4, so that slot is never planned or bought.
                if (i == 4 || h.BattleEquipment[i].Item is null)
                    continue;

                // Slot 4 is already skipped, so this applies to weapon slots 0 to 3: a weapon that
                // does not match the planned type keeps score 0 and can be replaced by anything
                // that scores above zero.
                if (i < 5 && hp.weap[i] != h.BattleEquipment[i].Item.ItemType)
                    continue;
                
                shopingList[i].Item1 = h.BattleEquipment[i];
                shopingList[i].Item2 = ItemScore(h.BattleEquipment[i], h,hp, ItemSlot(h.BattleEquipment[i].Item.ItemType, hp).Item2);
            }
        }

        public void UpgradeToTemplate(Hero h, UCAIBehavior.UCHeroPlanner hp)
        {
            InitShopingList(h, hp);
            float score;
            int slotIdx = 0;
            byte slotWeight = 0;
            foreach (ItemRosterElement e in itemList)
            {
                if (e.EquipmentElement.IsEmpty)
                    continue;
                // Skips items worth more than a tenth of the clan's gold; with 20000 gold,
                // anything valued over 2000 is ignored.
                if (e.EquipmentElement.ItemValue > h.CompanionOf.Gold * 0.1)
                    continue;
                (slotIdx, slotWeight) = ItemSlot(e.EquipmentElement.Item.ItemType, hp);
                if (slotIdx == -1)
                {
                    continue;
                }
                score = ItemScore(e.EquipmentElement, h, hp,slotWeight);
                // The comparison is strict, so on a tie the item seen first, or the item already
                // worn, is kept.
                if (score > shopingList[slotIdx].Item2)
                {
                    shopingList[slotIdx].Item2 = score;
                    shopingList[slotIdx].Item1 = e.EquipmentElement;
                }
            }
            for (int i = 0; i < shopingList.Length; i++)
            {
                // Skips slots whose winner is the same item with the same modifier as the one
                // already worn, so nothing is traded for nothing.
                if (h.BattleEquipment[i].Item == shopingList[i].Item1.Item && h.BattleEquipment[i].ItemModifier == shopingList[i].Item1.ItemModifier)
                    continue;
                // A score of 0 means no candidate beat an unusable or missing item, so there is
                // nothing to buy.
                if (shopingList[i].Item2 == 0)
                    continue;
                // The old item is sold only after the purchase succeeds, so a failed purchase
                // leaves the slot untouched.
                if (AchatItem(shopingList[i].Item1, h))
                {
                    if (!h.BattleEquipment[i].IsEmpty)
                        VenteItem(h.BattleEquipment[i], h);
                    h.BattleEquipment[i] = shopingList[i].Item1;
                }

            }

        }

        public bool AchatItem(EquipmentElement obj, Hero hero)
        {
            // Purchase price at this town for the hero's party.
            int p = townObject.GetItemPrice(obj,hero.PartyBelongedTo);
            // Refuses the purchase unless the clan keeps at least 1000 gold afterwards; with 3000
            // gold, anything priced above 2000 is refused.
            if (hero.CompanionOf.Gold - 1000 < p)
                return false;
            
            // Takes one unit from the town owner's roster, and the clan leader then pays the
            // settlement.
            townObject.Owner.ItemRoster.AddToCounts(obj, -1, true);
            GiveGoldAction.ApplyForCharacterToSettlement(hero.CompanionOf.Leader, townObject.Settlement, p, true);
            return true;
        }

        public bool VenteItem(EquipmentElement obj, Hero hero)
        {
            // Passing true asks for the selling price rather than the buying price.
            int p = townObject.GetItemPrice(obj, hero.PartyBelongedTo,true);
            townObject.Owner.ItemRoster.AddToCounts(obj, 1, true);
            GiveGoldAction.ApplyForSettlementToCharacter(townObject.Settlement, hero.CompanionOf.Leader, p, true);
            return true;
        }


        /// <summary>
        /// Maps an item type to an equipment slot and its weight divisor. It returns slot -1 for
        /// types that cannot be worn, and a divisor of 1 when none applies, which includes horses.
        /// </summary>
        public (int, byte) ItemSlot(ItemObject.ItemTypeEnum type, UCAIBehavior.UCHeroPlanner hp)
        {
            int slot = -1;
            byte w = 1;
            switch (type)
            {
                case ItemObject.ItemTypeEnum.Invalid:
                case ItemObject.ItemTypeEnum.Goods:
                case ItemObject.ItemTypeEnum.Animal:
                case ItemObject.ItemTypeEnum.Book:
                case ItemObject.ItemTypeEnum.Banner:
                    break;
                case ItemObject.ItemTypeEnum.LegArmor:
                    slot = 7;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.Cape:
                    slot = 9;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.HorseHarness:
                    slot = 11;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.BodyArmor:
                case ItemObject.ItemTypeEnum.ChestArmor:
                    slot = 6;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.HandArmor:
                    slot = 8;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.HeadArmor:
                    slot = 5;
                    w = slotWeights[slot];
                    break;
                case ItemObject.ItemTypeEnum.Horse:
                    slot = 10;
                    break;
                default:
                    // Weapons go to whichever of slots 0 to 3 the planner assigned that type to.
                    // There is no break, so if the type is planned twice, the highest index wins;
                    // if it is not planned, the slot stays -1.
                    for (int i = 0; i < 4; i++)
                    {
                        if (hp.weap[i] == type)
                            slot = i;
                    }
                    // Shields get slot 0's divisor of 15 in whichever weapon slot they land.
                    if (type == ItemObject.ItemTypeEnum.Shield)
                        w = slotWeights[0];
                    break;
            }
            return (slot, w);
        }
        
        

        /// <summary>
        /// Scores an item for this hero, where a higher score is better. The score is 0 when the
        /// hero lacks the skill, or when a mounted hero is offered a melee weapon shorter than 75.
        /// </summary>
        public float ItemScore(EquipmentElement item, Hero hero, UCAIBehavior.UCHeroPlanner hp, byte slotWeight = 1)
        {
            if (hero.GetSkillValue(item.Item.RelevantSkill) < item.Item.Difficulty)
            {
                return 0;
            }


            // Base score comes from the item's tier; for example, tier 3 gives 30.2.
            float score = item.Item.Tierf * 10 + 0.2F;

            if (item.Item.ItemType == ItemObject.ItemTypeEnum.OneHandedWeapon ||
                item.Item.ItemType == ItemObject.ItemTypeEnum.TwoHandedWeapon ||
                item.Item.ItemType == ItemObject.ItemTypeEnum.Polearm)
            {
                if (hp.mounted)
                {
                    if (item.Item.WeaponComponent.Weapons[0].WeaponLength < 75)
                        return 0;
                    // Mounted heroes favour reach twice as strongly as foot heroes.
                    score += item.Item.WeaponComponent.Weapons[0].WeaponLength / 10;
                }
                else
                {

                    score += item.Item.WeaponComponent.Weapons[0].WeaponLength / 20;
                }
            }
            if (item.Item.Culture == hero.Culture)
            {
                score *= 1 + cultureBoost / 10;
            }
            if (item.Item.ItemType == ItemObject.ItemTypeEnum.OneHandedWeapon)
            {
                if (item.Item.WeaponComponent.Weapons[0].WeaponClass == WeaponClass.Mace || item.Item.WeaponComponent.Weapons[0].WeaponClass == WeaponClass.OneHandedAxe)
                {
                    if (hero.GetPerkValue(DefaultPerks.OneHanded.ToBeBlunt))
                        score *= 1.05f;
                }
            }
            if (item.Item.ItemType != ItemObject.ItemTypeEnum.Horse)
            {
                // Every item except a horse gets one extra point.
                score++;
            }
            if (item.Item.ItemType == ItemObject.ItemTypeEnum.Thrown || item.Item.ItemType == ItemObject.ItemTypeEnum.Bow || item.Item.ItemType == ItemObject.ItemTypeEnum.Crossbow)
            {
                score += item.Item.WeaponComponent.Weapons[0].MissileSpeed / 10;
            }
            
            if (item.Item.ItemType == ItemObject.ItemTypeEnum.Thrown || item.Item.ItemType == ItemObject.ItemTypeEnum.Arrows || item.Item.ItemType == ItemObject.ItemTypeEnum.Bolts || item.Item.ItemType == ItemObject.ItemTypeEnum.Bullets)
            {
                // Ammunition gains slowly with stack size; for example, 34 ammo adds 6.
                score += (float)Math.Sqrt(2 + (item.Ammo));
            }
            if (!(item.Item.ItemType == ItemObject.ItemTypeEnum.Shield || item.Item.ItemType == ItemObject.ItemTypeEnum.Horse))
            {
                // Weight penalty, except for shields and horses; for example, weight 12, an
                // armorClass of 2 and the body slot's divisor of 60 subtract 0.1.
                score -= item.Weight / hp.armorClass / slotWeight;
            }
            return score;
        }

        #endregion
    }
}
