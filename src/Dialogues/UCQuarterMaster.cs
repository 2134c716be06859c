/*
 * Holds the player's quartermaster settings: an active flag, days of food to stock, the percent of
 * clan gold to spend, and a morale-or-cheapest strategy. Dialogue helpers toggle these settings
 * and refresh the text variables that describe them. SupplyShopping buys food for a party at a
 * town or village market. It works out a food shortfall from daily consumption and sorts the
 * market's food by price. It plans amounts in two passes, bounded by market stock, free carry
 * weight and a gold budget. Then it moves the goods and pays the settlement. The setters call
 * Refresh so the texts match the fields; SwitchManagement changes no text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;

namespace UsefullCompanions.Dialogues
{
    class UCQuarterMaster
    {
        public bool active = false;
        /// <summary>
        /// Days of food to keep. Refresh names 7, 14 and 21, and shows any other value as 28.
        /// </summary>
        public byte sDays = 14;
        /// <summary>
        /// The percent of clan gold the purchase budget may use. Refresh names 1, 5 and 10, and
        /// shows any other value as 20.
        /// </summary>
        public byte goldMax = 5;
        public bool improveM = true;
        /// <summary>
        /// Feeds the number of goods the morale strategy spreads the need across.
        /// </summary>
        public readonly byte maxDiversity = 12;


        #region diag

        public bool QMainCondition()
        {
            Hero currentHero = Hero.OneToOneConversationHero;
            // True only when the hero in the current one-to-one conversation is the main party's
            // effective quartermaster.
            return (MobileParty.MainParty.EffectiveQuartermaster == currentHero);
        }

        public void Refresh()
        {
            //Sdays
            if (sDays == 7)
                GameTexts.SetVariable("UC_QM_DAYS", "{=UCDqs019}I buy for 7 days of food");
            else if (sDays == 14)
                GameTexts.SetVariable("UC_QM_DAYS", "{=UCDqs020}I buy for 14 days of food");
            else if (sDays == 21)
                GameTexts.SetVariable("UC_QM_DAYS", "{=UCDqs021}I buy for 21 days of food");
            else
                GameTexts.SetVariable("UC_QM_DAYS", "{=UCDqs022}I buy for 28 days of food");

            //prct Gold
            if (goldMax == 1)
                GameTexts.SetVariable("UC_QM_GOLD", "{=UCDqs023}I use 1% of your gold at maximum for my purchases.");
            else if (goldMax == 5)
                GameTexts.SetVariable("UC_QM_GOLD", "{=UCDqs024}I use 5% of your gold at maximum for my purchases.");
            else if (goldMax == 10)
                GameTexts.SetVariable("UC_QM_GOLD", "{=UCDqs025}I use 10% of your gold at maximum for my purchases.");
            else
                GameTexts.SetVariable("UC_QM_GOLD", "{=UCDqs026}I use 20% of your gold at maximum for my purchases.");

            //Moral strategie
            if (improveM)
                GameTexts.SetVariable("UC_QM_MORAL", "{=UCDqs027}I try to maximize party's moral.");
            else
                GameTexts.SetVariable("UC_QM_MORAL", "{=UCDqs028}I always buy the cheapest.");
        }

        //Switch management parameters
        public void SwitchManagement()
        {
            // Refresh does not read active, so no text update is needed here.
            active = !active;
        }

        public void SwitchMoralBoost()
        {
            improveM = !improveM;
            Refresh();
        }

        public void SetDay(byte nbDays)
        {
            sDays = nbDays;
            Refresh();
        }

        public void SetGold(byte nGold)
        {
            goldMax = nGold;
            Refresh();
        }

        #endregion

        #region Seek supplies
        public void SupplyShopping(MobileParty mp, Settlement marketplace)
        {
            //search for a marketplace
            if (!marketplace.IsTown && !marketplace.IsVillage) return;

            //Prepare purchase
            float foodRation = -(Campaign.Current.Models.MobilePartyFoodConsumptionModel.CalculateDailyFoodConsumptionf(mp, false)).ResultNumber;
            // The consumption model gives a negative rate, which is negated into daily units. At 3
            // a day for 14 days, 42 are needed; with 20 food carried, 22 are bought. Nothing is
            // bought when the stock already covers the target.
            int foodToBuy = (int)(sDays * foodRation) - mp.ItemRoster.TotalFood;
            if (foodToBuy <= 0) return;
            // Multiplying before the integer division keeps precision. For example, 10,000 gold at
            // 5% gives 500.
            int goldTot = (mp.LeaderHero.Clan.Gold * goldMax) / 100;
            // Both passes take each planned purchase out of this free weight and out of goldTot.
            float carryCapTot = mp.InventoryCapacity - mp.TotalWeightCarried;

            Dictionary<ItemObject, ushort> currentFood = new Dictionary<ItemObject, ushort>();
            List<Tuple<ItemObject, ushort, ushort>> supplies = new List<Tuple<ItemObject, ushort, ushort>>();
            Dictionary<ItemObject, Tuple<ushort, ushort>> itemToBuy;

            //Fill in current food
            foreach (var item in mp.ItemRoster)
            {
                if (item.IsEmpty || !item.EquipmentElement.Item.IsFood) continue;
                currentFood.Add(item.EquipmentElement.Item, (ushort)item.Amount);
            }

            //Find all food off sale
            foreach (var item in marketplace.ItemRoster)
            {
                if (item.IsEmpty || !item.EquipmentElement.Item.IsFood) continue;
                if (marketplace.IsVillage) supplies.Add(new Tuple<ItemObject, ushort, ushort>(item.EquipmentElement.Item,
                    (ushort)item.Amount, (ushort)marketplace.Village.GetItemPrice(item.EquipmentElement, mp)));
                else supplies.Add(new Tuple<ItemObject, ushort, ushort>(item.EquipmentElement.Item,
                    (ushort)item.Amount, (ushort)marketplace.Town.GetItemPrice(item.EquipmentElement, mp)));
            }
            // Sorting by rising price makes both passes fill the shortfall from the cheapest goods
            // first.
            supplies = supplies.OrderBy(t => t.Item3).ToList();

            //Trt the shops, set buying quantities 90% of required, for cheapest until gold or carry capacity limits
            //One good cannot exceed 90% of sDay target
            //new vatriable - aimedQty destinated to to hit diversity target or 90% of food needed 
            itemToBuy = new Dictionary<ItemObject, Tuple<ushort, ushort>>();
            // First pass: sets one target per good and stops once the shortfall reaches zero.
            for (byte i = 0; i < supplies.Count && foodToBuy > 0; i++)
            {
                int aimedQty;
                // The morale strategy spreads the need across several goods. The cheapest strategy
                // aims at 90% of the shortfall. Below, that aim is cut by up to half when the next
                // good costs less than 5% more, leaving room for it.
                if (improveM)
                {
                    ushort currQty = 0;
                    if (currentFood.ContainsKey(supplies[i].Item1)) currQty = currentFood[supplies[i].Item1];
                    // Goods aimed for are (12 + 2 × market variety) / 3 in integer math. With 42
                    // needed and variety 6, that is 8 goods, so 42 / 8 = 5 units minus what is
                    // already held. The result is capped at 90% of the shortfall.
                    aimedQty = Math.Min((int)(sDays * foodRation / ((maxDiversity + marketplace.ItemRoster.FoodVariety * 2) / 3) - currQty),
                        (int)(foodToBuy * 0.9));
                }
                else aimedQty = (int)(foodToBuy * 0.9);

                //iron rule, buy only leaders choice
                if (!improveM && i + 1 < supplies.Count && supplies[i + 1].Item3 < supplies[i].Item3 * 1.05)
                    aimedQty -= Math.Min(supplies[i + 1].Item2, aimedQty / 2);

                //1 day adjustment
                if (supplies[i].Item1.Value * 0.1 < supplies[i].Item3) aimedQty -= (int)(foodRation);
                else if (supplies[i].Item1.Value * 0.8 > supplies[i].Item3) aimedQty += (int)(foodRation);
                // The adjustments above can make the aim negative. A good priced above a tenth of
                // its base value loses one day of food from its aim. One priced under 80% of its
                // value gains a day instead. So it is clamped before the caps.
                aimedQty = Math.Max(0, aimedQty);

                // A purchase never exceeds the market's stock of that good.
                if (aimedQty > supplies[i].Item2) aimedQty = supplies[i].Item2;

                //Check if we have enough carry cap and gold
                if (aimedQty * supplies[i].Item1.Weight > carryCapTot) aimedQty = (int)(carryCapTot / supplies[i].Item1.Weight);
                // Integer division drops the remainder. A budget of 500 at a price of 30 allows 16
                // units.
                if (aimedQty * supplies[i].Item3 > goldTot) aimedQty = goldTot / supplies[i].Item3;
                if (aimedQty > 0)
                {
                    itemToBuy.Add(supplies[i].Item1, new Tuple<ushort, ushort>((ushort)aimedQty, supplies[i].Item3));
                    foodToBuy -= (ushort)aimedQty;
                    carryCapTot -= aimedQty * supplies[i].Item1.Weight;
                    goldTot -= aimedQty * supplies[i].Item3;
                }
            }

            //Check if there is lack of gold or space
            bool sensibilizeMsg = false;
            // Second pass: tops up the remaining shortfall in price order. It stops after the
            // first good whose amount is cut by carry weight or gold, though that good is still
            // bought in the reduced amount.
            foreach (Tuple<ItemObject, ushort, ushort> t in supplies)
            {
                //sensibilize only one time
                if (sensibilizeMsg) break;
                ushort alreadyIn = 0;
                if (itemToBuy.ContainsKey(t.Item1)) alreadyIn = itemToBuy[t.Item1].Item1;

                //don't buy more than 90% of daily need
                int attempBuy = Math.Min(foodToBuy, t.Item2 - alreadyIn);
                // Skips goods already held beyond half the target under the morale strategy, or
                // beyond 90% under the cheapest one. Planned amounts count toward this; with a 42
                // target, the limits are 21 and 37.8.
                if (currentFood.ContainsKey(t.Item1))
                {
                    if (improveM && (currentFood[t.Item1] + alreadyIn) > foodRation * sDays / 2f)
                        attempBuy = 0;
                    else if (!improveM && currentFood[t.Item1] + alreadyIn > foodRation * sDays * 0.9)
                        attempBuy = 0;
                }

                //Don't buy more than 90% of daily need per good
                if (itemToBuy.ContainsKey(t.Item1)) alreadyIn = itemToBuy[t.Item1].Item1;
                else alreadyIn = 0;
                if (attempBuy > t.Item2 - alreadyIn) attempBuy = t.Item2 - alreadyIn;
                // A warning is shown only for the main party, and the flag ends the loop at the
                // next good.
                if (attempBuy * t.Item1.Weight > carryCapTot)
                {
                    attempBuy = (int)(carryCapTot / t.Item1.Weight);
                    sensibilizeMsg = true;
                    if (mp == MobileParty.MainParty)
                        InformationManager.DisplayMessage(new InformationMessage(mp.EffectiveQuartermaster.Name?.ToString() + new TextObject("{=UCDqs029} : No carry capacity left for supplies.").ToString()));
                }
                if (attempBuy * t.Item3 > goldTot)
                {
                    attempBuy = goldTot / t.Item3;
                    sensibilizeMsg = true;
                    if (mp == MobileParty.MainParty)
                        InformationManager.DisplayMessage(new InformationMessage(mp.EffectiveQuartermaster.Name?.ToString() + new TextObject("{=UCDqs030} : I need more funds to buy supplies.").ToString()));
                }

                //Set final purchase
                if (attempBuy > 0)
                {
                    // The second-pass amount is merged into the first-pass entry by replacing it
                    // at the same price.
                    if (itemToBuy.ContainsKey(t.Item1))
                    {
                        ushort alreadyInP = itemToBuy[t.Item1].Item1;
                        itemToBuy.Remove(t.Item1);
                        itemToBuy.Add(t.Item1, new Tuple<ushort, ushort>((ushort)(attempBuy + alreadyInP), t.Item3));
                    }
                    else itemToBuy.Add(t.Item1, new Tuple<ushort, ushort>((ushort)attempBuy, t.Item3));
                    foodToBuy -= (ushort)attempBuy;
                    carryCapTot -= attempBuy * t.Item1.Weight;
                    goldTot -= attempBuy * t.Item3;
                }
            }

            //Buy
            foreach (KeyValuePair<ItemObject, Tuple<ushort, ushort>> item in itemToBuy)
            {
                // Each planned good moves from the market roster to the party. The leader pays the
                // settlement quantity times the planned price.
                mp.ItemRoster.Add(new ItemRosterElement(item.Key, item.Value.Item1));
                marketplace.ItemRoster.Remove(new ItemRosterElement(item.Key, item.Value.Item1));
                GiveGoldAction.ApplyForCharacterToSettlement(mp.LeaderHero, marketplace, item.Value.Item1 * item.Value.Item2, true);
            }
        }

        #endregion
    }
}
