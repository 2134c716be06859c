/*
 * Turns party and settlement state into skill XP. PartyXP rewards a party's role holders and, for
 * caravans, the leader and optionally the player clan leader. DailyXP rewards each governor from
 * the settlement they govern. Neither method keeps state between calls.
 */
using NoHarmony2;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace UsefullCompanions.Core
{
    class UCManageXP
    {
        public void PartyXP(MobileParty mobileParty)
        {
            if (mobileParty.LeaderHero == null) return;

            //Roles XP
            if (mobileParty.EffectiveScout != null)
                mobileParty.EffectiveScout.AddSkillXp(DefaultSkills.Roguery, (mobileParty.Party.NumberOfPrisoners * 2));
            if (mobileParty.EffectiveSurgeon != null)
                mobileParty.EffectiveSurgeon.AddSkillXp(DefaultSkills.Steward, (mobileParty.Party.NumberOfPackAnimals / 2));
            // Charm XP is given only for morale above 65. For example, morale 80 gives 30 XP.
            if (mobileParty.EffectiveQuartermaster != null)
                mobileParty.EffectiveQuartermaster.AddSkillXp(DefaultSkills.Charm, Math.Max(0, mobileParty.Morale - 65 ) * 2);

            if (mobileParty.IsCaravan)
            {
                mobileParty.LeaderHero.AddSkillXp(DefaultSkills.Steward, (mobileParty.Party.NumberOfRegularMembers * 2));
                mobileParty.LeaderHero.AddSkillXp(DefaultSkills.Scouting, 10);
                // When caravanXP_to_player is set and the human player leads the caravan's clan,
                // the player gains Trade XP equal to the owner's caravan income divided by 25. For
                // example, 500 income gives 20 XP.
                if (mobileParty.IsCaravan && (bool)NHLoader.instance.configMod["caravanXP_to_player"].Item1 &&
                        mobileParty.LeaderHero.Clan != null && mobileParty.LeaderHero.Clan.Leader != null &&
                        mobileParty.LeaderHero.Clan.Leader.IsHumanPlayerCharacter)
                    mobileParty.LeaderHero.Clan.Leader.AddSkillXp(DefaultSkills.Trade,
                        Campaign.Current.Models.ClanFinanceModel.CalculateOwnerIncomeFromCaravan(mobileParty) / 25);
            }
        }

        public void DailyXP()
        {
            //Hero XP
            for (int i = Hero.All.Count - 1; i >= 0; i--)
            {
                if (Hero.All[i] == null) continue;
                Hero hero = Hero.All[i];
                Town town = hero.GovernorOf;
                if (town != null)
                {
                    // A governed settlement that is not a town gets the smaller Engineering award
                    // and no Trade XP.
                    if (town.IsTown)
                    {
                        hero.AddSkillXp(DefaultSkills.Trade, town.TradeTaxAccumulated / 10);
                        hero.AddSkillXp(DefaultSkills.Engineering, 25);
                    }
                    else hero.AddSkillXp(DefaultSkills.Engineering, 12);
                    // A negative prosperity change counts as zero, and each bound village adds 5.
                    // A change of 2 with two villages gives 10 + 10 = 20.
                    hero.AddSkillXp(DefaultSkills.Steward, Math.Max((town.ProsperityChange * 5f),0f) + town.Settlement.BoundVillages.Count * 5);
                    hero.AddSkillXp(DefaultSkills.Leadership, town.GetNumberOfTroops() / 5);
                    hero.AddSkillXp(DefaultSkills.Charm, (town.Loyalty) / 2f);
                }
            }
        }
    }
}
