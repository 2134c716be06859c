// Stand-in of the game: its default models and default campaign behaviours, plain versions.
using System.Collections.Generic;
using System.Linq;
using MountAndBlade.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.SandBox.GameComponents.Map
{
    public class DefaultDisguiseDetectionModel : GameModel
    {
        /// <summary>0.3, plus 0.003 a point of the player's Roguery, within 0..1.</summary>
        public virtual float CalculateDisguiseDetectionProbability(Settlement settlement)
            => MathF.Clamp(0.3f + 0.003f * Hero.MainHero.GetSkillValue(DefaultSkills.Roguery), 0f, 1f);
    }
}

namespace TaleWorlds.CampaignSystem.SandBox.GameComponents.Party
{
    public class DefaultInventoryCapacityModel : GameModel
    {
        /// <summary>100, plus 10 a man and 10 a spare mount, plus 40 a pack animal.</summary>
        public virtual ExplainedNumber CalculateInventoryCapacity(MobileParty mobileParty, bool includeDescriptions = false, int additionalTroops = 0,
            int additionalSpareMounts = 0, int additionalPackAnimals = 0, bool includeFollowers = false)
            => new ExplainedNumber(100 + 10 * (mobileParty.MemberRoster.TotalManCount + additionalTroops + additionalSpareMounts)
                + 40 * (mobileParty.Party.NumberOfPackAnimals + additionalPackAnimals));
    }

    public class DefaultPartySizeLimitModel : GameModel
    {
        /// <summary>A mobile party: 20, plus its leader's level.</summary>
        public virtual ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
            => new ExplainedNumber(party.IsMobile ? 20 + (party.MobileParty.LeaderHero?.Level ?? 0) : 0);

        /// <summary>A mobile party: 10, plus half its leader's level.</summary>
        public virtual ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
            => new ExplainedNumber(party.IsMobile ? 10 + (party.MobileParty.LeaderHero?.Level ?? 0) / 2 : 0);
    }
}

namespace TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors
{
    /// <summary>A lord's party entering a settlement his clan owns leaves half of each of its regular troops in the garrison.</summary>
    public class GarrisonTroopsCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents() => CampaignEvents.SettlementEntered.AddNonSerializedListener(this, OnSettlementEntered);
        public override void SyncData(IDataStore dataStore) { }

        public virtual void OnSettlementEntered(MobileParty mobileParty, Settlement settlement, Hero hero)
        {
            MobileParty garrison = settlement.Town?.GarrisonParty;
            if (mobileParty == null || mobileParty == MobileParty.MainParty || mobileParty.IsCaravan || mobileParty.LeaderHero == null
                || garrison == null || settlement.OwnerClan != mobileParty.LeaderHero.Clan) return;
            foreach (TroopRosterElement troop in mobileParty.MemberRoster.GetTroopRoster().Where(t => !t.Character.IsHero))
            {
                mobileParty.MemberRoster.AddToCounts(troop.Character, -troop.Number / 2);
                garrison.MemberRoster.AddToCounts(troop.Character, troop.Number / 2);
            }
        }
    }

    /// <summary>Plain stand-in of the behaviour by which companions complain; it does nothing here.</summary>
    public class CompanionGrievanceBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents() { }
        public override void SyncData(IDataStore dataStore) { }
    }

    public class HeroCreationCampaignBehavior : CampaignBehaviorBase, IHeroCreationCampaignBehavior
    {
        private static readonly Dictionary<TraitObject, SkillObject> traitSkills = new Dictionary<TraitObject, SkillObject>
        {
            { DefaultTraits.Surgery, DefaultSkills.Medicine }, { DefaultTraits.HillScoutSkills, DefaultSkills.Scouting },
            { DefaultTraits.DesertScoutSkills, DefaultSkills.Scouting }, { DefaultTraits.SteppeScoutSkills, DefaultSkills.Scouting },
            { DefaultTraits.WoodsScoutSkills, DefaultSkills.Scouting }, { DefaultTraits.MarshesLore, DefaultSkills.Scouting },
            { DefaultTraits.Manager, DefaultSkills.Steward }, { DefaultTraits.Siegecraft, DefaultSkills.Engineering },
            { DefaultTraits.Politician, DefaultSkills.Charm },
        };

        public override void RegisterEvents() { }
        public override void SyncData(IDataStore dataStore) { }

        /// <summary>The template's skills, plus 25 for each level of a trait that leads to a skill.</summary>
        public void DeriveSkillsFromTraits(Hero hero, CharacterObject template)
        {
            foreach (SkillObject skill in DefaultSkills.All)
                hero.SetSkillValue(skill, template.GetSkillValue(skill)
                    + traitSkills.Where(t => t.Value == skill).Sum(t => 25 * template.GetTraitLevel(t.Key)));
        }
    }
}

namespace MountAndBlade.CampaignBehaviors
{
    public interface IHeroCreationCampaignBehavior
    {
        void DeriveSkillsFromTraits(Hero hero, CharacterObject template);
    }
}
