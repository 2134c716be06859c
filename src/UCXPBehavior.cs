/*
 * Campaign behaviour that grants extra skill XP when caravans enter towns, each day to parties and
 * governors, and when buildings level up. Every week it also spreads surplus wanderers into towns
 * that have few of them. All five handlers are registered as non-serialized listeners, and
 * SyncData stores nothing, so the behaviour keeps no state between saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;

namespace UsefullCompanions
{
    class UCXPBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
            CampaignEvents.SettlementEntered.AddNonSerializedListener(this, OnSettlementEntered);
            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, DailyTickParty);
            CampaignEvents.WeeklyTickEvent.AddNonSerializedListener(this, WeeklyTickEvent);
            CampaignEvents.OnBuildingLevelChangedEvent.AddNonSerializedListener(this, OnBuildingLevelChanged);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        #region Xp tick

        private void OnSettlementEntered(MobileParty party, Settlement settlement, Hero hero)
        {
            // Other parties are checked only after the null test, because this event can fire
            // without a party.
            if (party is null)
                return;
            if (!party.IsCaravan || !settlement.IsTown || party.LeaderHero is null)
                return;
            party.LeaderHero.AddSkillXp(DefaultSkills.Trade, 10);
            // Recruits only while at least two slots are free.
            if (party.Party.NumberOfRegularMembers < party.Party.PartySizeLimit - 1)
            {
                if (settlement.Town.MercenaryData.HasAvailableMercenary(Occupation.Mercenary) ||
                    settlement.Town.MercenaryData.HasAvailableMercenary(Occupation.Soldier))
                {
                    CharacterObject unitType = settlement.Town.MercenaryData.TroopType;
                    int count = 1;
                    // Recruits 5 troops when the party is below half of its limit, otherwise 1.
                    // For example, with a limit of 40 and 15 members, it hires 5, grants 25
                    // Leadership XP and deducts 500 trade gold.
                    if (party.Party.NumberOfRegularMembers < party.Party.PartySizeLimit/2)
                        count = 5;
                    RecruitAction.ApplyRecruitMercenary(party, settlement, unitType, count);
                    party.LeaderHero.AddSkillXp(DefaultSkills.Leadership, 5 * count);
                    // The cost comes out of the caravan's trade gold rather than the clan's gold.
                    party.PartyTradeGold -= 100 * count;
                }
            }
        }

        void WeeklyTickEvent()
        {
            WandererManagement();
        }

        void OnDailyTick()
        {
            DailyXP();
        }

        private void DailyTickParty(MobileParty mobileParty)
        {

            if (mobileParty.LeaderHero is null)
                return;
            if (!(mobileParty.EffectiveScout is null))
                    mobileParty.EffectiveScout.AddSkillXp(DefaultSkills.Roguery, mobileParty.Party.NumberOfPrisoners * 2);
            if (!(mobileParty.EffectiveSurgeon is null))
                    mobileParty.EffectiveSurgeon.AddSkillXp(DefaultSkills.Steward, mobileParty.Party.NumberOfPackAnimals / 2);
            if (!(mobileParty.EffectiveQuartermaster is null))
                    mobileParty.EffectiveQuartermaster.AddSkillXp(DefaultSkills.Charm, Math.Max(0,mobileParty.Morale - 65)*2);
            
            if (mobileParty.IsCaravan)
                mobileParty.LeaderHero.AddSkillXp(DefaultSkills.Steward, mobileParty.Party.NumberOfRegularMembers*2);
            
        }

        void OnBuildingLevelChanged(Town t, Building b, int i)
        {

            if (t.Governor is null)
                return;
            // The governor gains Engineering XP equal to the building's construction cost.
            t.Governor.AddSkillXp(DefaultSkills.Engineering, b.GetConstructionCost());
        }

        private void DailyXP()
        {
            Town town;
            foreach (Hero h in Hero.All.Where(l => l.GovernorOf != null))
            {
                town = h.GovernorOf;
                // The try sits inside the loop, so one governor's failure shows a red message and
                // the remaining governors still get their XP.
                try
                {
                    if (town.IsTown)
                        h.AddSkillXp(DefaultSkills.Trade, town.TradeTaxAccumulated / 10);
                    // Falling prosperity counts as zero; each bound village adds 5.
                    h.AddSkillXp(DefaultSkills.Steward, Math.Max(town.ProsperityChange * 5, 0) + town.Settlement.BoundVillages.Count * 5);
                    h.AddSkillXp(DefaultSkills.Leadership, town.GetNumberOfTroops() / 5);
                    h.AddSkillXp(DefaultSkills.Charm, town.Loyalty / 2);
                }
                catch (Exception e)
                {
                    InformationManager.DisplayMessage(new InformationMessage("Error on XP daily " + e.GetType(), TaleWorlds.Library.Colors.Red));
                }
            }
        }
        #endregion

        #region Wanderer Management
        private void WandererManagement()
        {
            int nbCompanion = 0;
            List<Hero> wandererList = new List<Hero>();
            List<Settlement> townList = new List<Settlement>();
            foreach (Settlement t in Campaign.Current.Settlements)
            {
                if (t.IsTown)
                {
                    nbCompanion = 0;
                    // Counts up to three companion-eligible heroes per town. From the fourth on,
                    // they go into wandererList, so a town with 5 candidates gives up 2 of them.
                    for (int i = t.HeroesWithoutParty.Count - 1; i >= 0; i--)
                    {
                        if (t.HeroesWithoutParty[i].CanBeCompanion)
                        {
                            if (nbCompanion >= 3)
                            {
                                wandererList.Add(t.HeroesWithoutParty[i]);
                            }
                            else
                                nbCompanion++;
                        }
                    }
                    // Towns with at most one candidate become destinations.
                    if (nbCompanion <= 1)
                        townList.Add(t);
                }
            }
            // Each destination town gets at most one wanderer per week, taken from the front of
            // the list, and the loop stops once the list runs out.
            for (int i = townList.Count - 1; i >= 0; i--)
            {
                if (wandererList.Count == 0)
                    break;
                EnterSettlementAction.ApplyForCharacterOnly(wandererList[0], townList[i]);
                wandererList.RemoveAt(0);
            }
        }
        #endregion
    }
}
