/*
 * Extends the default inventory capacity with a single Steward-based factor on top of the base
 * result. A caravan led by a hero uses the leader's skill. Any other party with an effective
 * quartermaster uses that quartermaster's skill at a lower rate.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace UsefullCompanions
{
    /**
     * Party's inventory space model.
     */
    internal class UCInventoryCapacityModel : DefaultInventoryCapacityModel
    {
        private static readonly TextObject _quartermaster = new TextObject("{=UCmi0001}Quartermaster management");
        private static readonly TextObject _caravanleader = new TextObject("{=UCmi0002}Caravan Leader's skill");

        public override ExplainedNumber CalculateInventoryCapacity(MobileParty mobileParty, bool includeDescriptions = false, int additionalTroops = 0, int additionalSpareMounts = 0, int additionalPackAnimals = 0, bool includeFollowers = false)
        {
            ExplainedNumber result = base.CalculateInventoryCapacity(mobileParty, includeDescriptions, additionalTroops, additionalSpareMounts, additionalPackAnimals, includeFollowers);

            if (mobileParty.IsCaravan && mobileParty.LeaderHero != null)
            {
                // A leader with Steward 200 adds a factor of 200 / 2000 = 0.1.
                result.AddFactor(mobileParty.LeaderHero.GetSkillValue(DefaultSkills.Steward) / 2000f, _caravanleader);
            }
            else if(mobileParty.EffectiveQuartermaster != null)
            {
                // This branch is reached only when the caravan branch does not apply. Steward 250
                // adds 250 / 2500 = 0.1.
                result.AddFactor(mobileParty.EffectiveQuartermaster.GetSkillValue(DefaultSkills.Steward) / 2500f, _quartermaster);
            }

            return result;
        }
    }
}
