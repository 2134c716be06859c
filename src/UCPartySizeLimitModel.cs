/*
 * Raises party limits using companion skills. A mobile caravan with an effective quartermaster
 * gains member slots equal to Steward / 10. Any mobile party with an effective scout gains
 * prisoner slots equal to Roguery / 25.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace UsefullCompanions
{
	class UCPartySizeLimitModel : DefaultPartySizeLimitModel
    {
		private int stewardPerMember = 10;

        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
			ExplainedNumber result = base.GetPartyMemberSizeLimit(party, includeDescriptions);

			// IsMobile is tested first so that MobileParty is only read for mobile parties.
			if (party.IsMobile && party.MobileParty.EffectiveQuartermaster != null && party.MobileParty.IsCaravan)
			{
				int stewardSkill = party.MobileParty.EffectiveQuartermaster.GetSkillValue(DefaultSkills.Steward);
				// Integer division drops the remainder: Steward 95 adds 9 slots.
				result.Add(stewardSkill / stewardPerMember, new TextObject("{=UCmps001}Quartermaster's stewardship", null), null);
			}
			return result;
		}

        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
			ExplainedNumber result = base.GetPartyPrisonerSizeLimit(party, includeDescriptions);
			if (party.IsMobile && party.MobileParty.EffectiveScout != null)
			{
				// Roguery 60 adds 60 / 25 = 2 prisoner slots.
				result.Add(party.MobileParty.EffectiveScout.GetSkillValue(DefaultSkills.Roguery) / 25, new TextObject("{=UCmps002}Scout's roguery", null), null);
			}
			return result;
		}
	}    
}
