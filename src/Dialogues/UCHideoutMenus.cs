/*
 * Provides the callbacks for a hideout lure menu chain. An option opens when enough non-player
 * troops hold the hideout and leads to a timed wait. When the wait finishes, it rolls an outcome,
 * wounds bandits, awards Engineering and Roguery XP, and picks the bandit parties that come out.
 * Two fields carry state between callbacks. lureProgress collects waited hours against lureTarget
 * and is reset on finishing or leaving. partyList holds the chosen parties for the result menu's
 * leave and fight conditions and for the fight consequence.
 */
using NoHarmony2;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace UsefullCompanions.Dialogues
{
    class UCHideoutMenus
    {
        public float lureProgress = 0;
        /// <summary>
        /// The wait bar shows lureProgress / lureTarget, so 2 hours waited show as 0.25.
        /// </summary>
        public float lureTarget = 8;
        public List<MobileParty> partyList = new List<MobileParty>();

		#region BanditHideout
		public bool Engineer_bandit_hideout_condition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Continue;
            int npcNb = Settlement.CurrentSettlement.Parties.Where(p => p.LeaderHero == null || !p.LeaderHero.IsHumanPlayerCharacter).Count();
            int npcSoldiers = Settlement.CurrentSettlement.Parties.Where(p => p.LeaderHero == null || !p.LeaderHero.IsHumanPlayerCharacter).Sum(p => p.MemberRoster.TotalHealthyCount);
            // Because && binds before ||, the hideout check applies to both cases. The option
            // needs more than two non-player parties with over 21 healthy troops in total, or
            // exactly two parties with over 17. Non-player parties of any kind are counted, not
            // only bandits.
            if ((npcNb > 2 && npcSoldiers > 21 || npcNb == 2 && npcSoldiers > 17) && Settlement.CurrentSettlement.IsHideout()) return true;
            else return false;
        }

        public void Engineer_bandit_hideout_consequence(MenuCallbackArgs args)
        {
            GameMenu.SwitchToMenu("hideout_lure_wait");
        }

        public bool Hideout_lure_wait_on_condition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.ForceToGiveUpMission;
            return true;
        }

        public void Hideout_lure_wait_on_tick(MenuCallbackArgs args, CampaignTime campaignTime)
        {
            lureProgress += (float)campaignTime.ToHours;
            args.MenuContext.GameMenu.SetProgressOfWaitingInMenu(lureProgress / lureTarget);
        }
        
        public void hideout_lure_wait_leave_on_consequence(MenuCallbackArgs args)
        {
            lureProgress = 0;
            GameMenu.SwitchToMenu("hideout_place");
        }

        public void Hideout_lure_wait_on_consequence(MenuCallbackArgs args)
        {
            // Only bandit and bandit-boss parties take part in the outcome, unlike the count that
            // made the option available.
            List<MobileParty> npcBandit = Settlement.CurrentSettlement.Parties.Where(p => p.IsBandit || p.IsBanditBossParty).ToList();
            int npcNb = npcBandit.Count();
            int npcSoldiers = npcBandit.Sum(p => p.MemberRoster.TotalHealthyCount);
            bool escapeBandits = true;
            int loses = 0;
            partyList.Clear();

            int easeXP = 5;
            int witsXP = 5;

            int attack = MobileParty.MainParty.EffectiveEngineer.GetSkillValue(DefaultSkills.Engineering)
                       + Math.Min(MobileParty.MainParty.MemberRoster.TotalHealthyCount, 20) * 2
                       + MobileParty.MainParty.EffectiveScout.GetSkillValue(DefaultSkills.Roguery) / 5;
            if (MobileParty.MainParty.EffectiveEngineer != MobileParty.MainParty.LeaderHero)
                attack += MobileParty.MainParty.LeaderHero.GetSkillValue(DefaultSkills.Engineering) / 10;
            // Average troops per bandit party, divided by 8 and squared, scales the score.
            // Engineering 50 + 40 for men + 6 for Roguery 30 gives 96. With three parties, the
            // party-count term gives 96 - 4 = 92. Those three parties holding 24 troops average 8,
            // so the factor is 1 and the score stays 92. The result is never below 1.
            attack = (int)Math.Max(1, (attack + (npcNb - 5) * 2) * Math.Pow(npcSoldiers / 8d / npcNb, 2));

            // Defense is the threshold for a d100 roll. A level-10 leader with 30 men, no
            // prisoners and attack 92 gives 850 / 92 = 9. Any roll above 9, about 90%, clears
            // escapeBandits.
            int defense = (25 + MobileParty.MainParty.LeaderHero.Level * 3 + MobileParty.MainParty.MemberRoster.TotalManCount + MobileParty.MainParty.PrisonRoster.TotalManCount / 2) * 10 / attack;

            if (new Random().Next(100) > defense)
            {
                escapeBandits = false;
                easeXP += 10;
                witsXP += (npcSoldiers + MobileParty.MainParty.MemberRoster.TotalManCount) / MobileParty.MainParty.EffectiveScout.Level;
            }

            // attack now becomes a wound divisor: max(defense plus 0 to 29, 50) / 10, so at least
            // 5. It gets 2 more when escapeBandits holds. With defense 9, that is 5, or 7.
            attack = Math.Max(defense + new Random().Next(30), 50) / 10;
            if (escapeBandits) attack += 2;
            foreach (MobileParty bandit in npcBandit)
            {
                if (bandit.MemberRoster.TotalHealthyCount > attack)
                {
                    // A party with 12 healthy troops and divisor 5 gets 12 / 5 = 2 wounded.
                    // Parties at or below the divisor lose none.
                    int lostTroop = bandit.MemberRoster.TotalHealthyCount / attack;
                    bandit.MemberRoster.WoundNumberOfTroopsRandomly(lostTroop);
                    loses += lostTroop;
                }
                // This test uses the bandit total from before the wounding and nothing from the
                // single party. In this branch, every bandit party is added or none is.
                if (escapeBandits && npcSoldiers > MobileParty.MainParty.LeaderHero.Level + MobileParty.MainParty.MemberRoster.TotalHealthyCount
                                            - MobileParty.MainParty.EffectiveScout.GetSkillValue(DefaultSkills.Roguery) / 10)
                {
                    partyList.Add(bandit);
                    easeXP += bandit.MemberRoster.TotalHealthyCount * 2;
                }
            }

            if(!escapeBandits)
            {
                // When escapeBandits is false, exactly one random bandit party comes out and
                // raises both XP totals.
                MobileParty party = npcBandit.GetRandomElement();
                partyList.Add(party);
                easeXP += party.MemberRoster.TotalHealthyCount * 10;
                witsXP += party.MemberRoster.TotalHealthyCount * 2;
            }
            easeXP += loses * 5;
            MobileParty.MainParty.EffectiveEngineer.AddSkillXp(DefaultSkills.Engineering, easeXP);
            MobileParty.MainParty.EffectiveScout.AddSkillXp(DefaultSkills.Roguery, witsXP);
            // Each hero in the main party's roster also gets a tenth of both totals, on top of the
            // full amounts given to the engineer and the scout.
            foreach (Hero hero in MobileParty.MainParty.MemberRoster.GetTroopRoster().Where(p => p.Character.IsHero).Select(p => p.Character.HeroObject))
            {
                hero.AddSkillXp(DefaultSkills.Engineering, easeXP / 10);
                hero.AddSkillXp(DefaultSkills.Roguery, witsXP / 10);
            }

            if (partyList.Count() > 0) GameTexts.SetVariable("UC_LURE_RESULT", "{=UCDh0006}A group of bandits is trying to escape the hideout and running in the direction of your troops.");
            else GameTexts.SetVariable("UC_LURE_RESULT", "{=UCDh0007}But nobody moves from inside the hideout.");

            lureProgress = 0;
            GameMenu.SwitchToMenu("hideout_lure_results");            
        }

        public bool Hideout_result_leave_on_condition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leave;
            // The leave and fight options are mutually exclusive, both decided by whether any
            // party was picked.
            return partyList.Count() == 0;
        }

        public bool Hidout_result_fight_on_condition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.SiegeAmbush;
            return partyList.Count() > 0;
        }

        public void Hidout_result_fight_on_consequence(MenuCallbackArgs args)
        {
            // Ends the hideout encounter first. Then each picked party leaves and engages the main
            // party, and the encounter starts with the first one. The fight option's condition
            // keeps partyList from being empty here.
            if (MobileParty.MainParty.CurrentSettlement != null)
            {
                PlayerEncounter.LeaveSettlement();
            }
            PlayerEncounter.Finish(true);
            foreach (MobileParty party in partyList)
            {
                LeaveSettlementAction.ApplyForParty(party);
                party.SetMoveEngageParty(MobileParty.MainParty);
            }
            Campaign.Current.HandlePartyEncounterEvent(MobileParty.MainParty.Party, partyList[0].Party);
        }
        #endregion
    }
}
