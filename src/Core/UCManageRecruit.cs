/*
 * Grows caravans that enter towns with mercenaries of the town's culture, paying from their trade
 * gold and giving their leaders skill XP. A second routine spends a Charm-based allowance of
 * recruitment XP on regular prisoner stacks. The mercenary cache is filled on first use by
 * CaravanEnterCity, when it is empty.
 */
using NoHarmony2;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace UsefullCompanions.Core
{
    class UCManageRecruit
    {
        /// <summary>
        /// Cache of characters whose occupation is Mercenary. GetMercenary returns null while it is
        /// empty.
        /// </summary>
        public List<CharacterObject> mercList = new List<CharacterObject>();
        private readonly int mercTierMin = 4;

        internal void MercListInit()
        {
            foreach (CharacterObject characterObject in CharacterObject.All)
            {
                if (characterObject.Occupation == Occupation.Mercenary)
                    mercList.Add(characterObject);
            }
        }

        public CharacterObject GetMercenary(CultureObject culture, int leaderScore)
        {
            // The tier cap rises by one per 25 Leadership from a base of 4. For example,
            // Leadership 60 gives 4 + 2 = 6.
            int tiermax = mercTierMin + leaderScore / 25;
            // If no mercenary matches the culture and tier, GetRandomElement has an empty list to
            // pick from and returns null.
            return mercList.Where(m => m.Culture == culture && m.Tier <= tiermax).ToList().GetRandomElement();
        }

        internal void CaravanEnterCity(MobileParty party, Settlement settlement)
        {
            if (party == null || !party.IsCaravan || !settlement.IsTown || party.LeaderHero == null) return;
            party.LeaderHero.AddSkillXp(DefaultSkills.Trade, 10f);

            // Recruits only while at least two slots are free. Under half the size limit, five
            // join; otherwise one. With a limit of 40: 15 members get 5, 30 get 1, 39 get none.
            if (party.Party.NumberOfRegularMembers < party.Party.PartySizeLimit - 1)
            {
                if (mercList.Count == 0) MercListInit();
                int mercCount = 1;
                if (party.Party.NumberOfRegularMembers < party.Party.PartySizeLimit / 2) mercCount = 5;
                CharacterObject mercenary = GetMercenary(settlement.Culture, party.LeaderHero.GetSkillValue(DefaultSkills.Leadership));
                if (mercenary == null) return;
                party.AddElementToMemberRoster(mercenary, mercCount);
                // For example, five tier-4 mercenaries give 40 XP in both Leadership and Tactics.
                party.LeaderHero.AddSkillXp(DefaultSkills.Leadership, (mercenary.Tier * 2 * mercCount));
                party.LeaderHero.AddSkillXp(DefaultSkills.Tactics, (mercenary.Tier * 2 * mercCount));
                int recruitCost = Campaign.Current.Models.PartyWageModel.GetTroopRecruitmentCost(mercenary, party.LeaderHero, false);
                party.PartyTradeGold -= recruitCost * mercCount;
            }
        }

        internal void RecruitPrisoners(MobileParty party)
        {
            if (party.EffectiveQuartermaster == null) return;
            // Charm sets both the XP per stack and how many stacks are touched. Charm 60 gives 3
            // XP each to at most 4 stacks.
            int conformPerXP = 1 + party.EffectiveQuartermaster.GetSkillValue(DefaultSkills.Charm) / 25;
            int prisonerRecruit = conformPerXP + 1;

            TroopRoster captives = party.PrisonRoster;
            // Starting at a random offset and wrapping with the modulo spreads the XP over
            // different stacks from call to call.
            int rndIndex = MBRandom.RandomInt(captives.Count);
            for (int i = 0; i < captives.Count && prisonerRecruit > 0; i++) //try al captives
            {
                int trueIndex = (i + rndIndex) % captives.Count;

                CharacterObject characterObject = captives.GetCharacterAtIndex(trueIndex);
                if (!characterObject.IsRegular) continue; //bandits and troops

                int conformityNeeded = captives.GetElementNumber(trueIndex) * characterObject.ConformityNeededToRecruitPrisoner;

                // Only stacks still short of the conformity for their whole size (count times the
                // per-troop need) get XP and use up the allowance.
                if (captives.GetElementXp(trueIndex) < conformityNeeded)
                {
                    captives.AddXpToTroopAtIndex(conformPerXP, trueIndex);
                    party.EffectiveQuartermaster.AddSkillXp(DefaultSkills.Charm, (characterObject.Tier * 3 + 5));
                    prisonerRecruit--;
                }
            }
        }
    }
}
