/*
 * Replaces the default chance that a disguised player is detected in a settlement. Militia and
 * garrison rosters are summed into a troop count and a level total weighted by troop count, which
 * gives their average level. That average and the player clan's renown make a penalty. The main
 * hero's Roguery, scaled by the TwoFaced perk, and the effective scout's Roguery make the bonus.
 * The result is 0.003 × Roguery − penalty + 0.3, clamped to 0..1.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace UsefullCompanions
{
    public class UCDisguiseDetectionModel : DefaultDisguiseDetectionModel
    {
        public override float CalculateDisguiseDetectionProbability(Settlement settlement)
        {
            // Adds Number × Level per roster element, so dividing by troopCount later gives the
            // average troop level.
            float troopLevels = 0.0f;
            int troopCount = 0;
            Hero effectiveScout = MobileParty.MainParty.EffectiveScout;
            PartyComponent militiaPartyComponent = settlement.MilitiaPartyComponent;
            if (militiaPartyComponent != null && militiaPartyComponent.Party != null)
            {
                foreach (TroopRosterElement troopRosterElement in militiaPartyComponent.Party.MemberRoster.GetTroopRoster())
                {
                    troopCount += troopRosterElement.Number;
                    troopLevels += troopRosterElement.Number * troopRosterElement.Character.Level;
                }
            }
            Town town = settlement.Town;
            if (town != null && town.GarrisonParty != null)
            {
                foreach (TroopRosterElement troopRosterElement in town.GarrisonParty.MemberRoster.GetTroopRoster())
                {
                    troopCount += troopRosterElement.Number;
                    troopLevels += troopRosterElement.Number * troopRosterElement.Character.Level;
                }
            }
            float roguerySkill = Hero.MainHero.GetSkillValue(DefaultSkills.Roguery);
            if (Hero.MainHero.GetPerkValue(DefaultPerks.Roguery.TwoFaced) && roguerySkill > 0.0)
            {
                // With TwoFaced the skill is multiplied by PrimaryBonus as a percent: skill 100
                // with a bonus of 50 becomes 50.
                roguerySkill *= DefaultPerks.Roguery.TwoFaced.PrimaryBonus * 0.01f;
            }
            // Math.Max(1, …) keeps an empty settlement from dividing by zero, which leaves only
            // the renown term. With renown 500 and average level 20 the penalty is 0.05 + 0.1 =
            // 0.15.
            float detectionPenalty = 0.0001f * Clan.PlayerClan.Renown + 0.005f * troopLevels / Math.Max(1, troopCount);
            if (effectiveScout != null && effectiveScout != Hero.MainHero)
            {
                if (effectiveScout.GetPerkValue(DefaultPerks.Roguery.TwoFaced) && effectiveScout.GetSkillValue(DefaultSkills.Roguery) > 0.0)
                {
                    // A scout who is not the main hero adds a fifth of its Roguery. With TwoFaced,
                    // that fifth is further multiplied by PrimaryBonus × 0.005.
                    roguerySkill += effectiveScout.GetSkillValue(DefaultSkills.Roguery) / 5f * DefaultPerks.Roguery.TwoFaced.PrimaryBonus * 0.005f;
                }
                else
                {
                    roguerySkill += effectiveScout.GetSkillValue(DefaultSkills.Roguery) / 5f;
                }
            }
            // With Roguery 100 and a penalty of 0.15 this gives 0.3 + 0.3 − 0.15 = 0.45.
            return MathF.Clamp(0.003f * roguerySkill - detectionPenalty + 0.3f, 0.0f, 1f);
        }
    }
}
