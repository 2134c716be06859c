/*
 * Starts a World with default and with changed config and checks which models and campaign
 * behaviours the module installs, replaces or drops.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using Xunit;

namespace UsefullCompanions.Tests
{
    public class LoadTests
    {
        [Fact]
        public void The_module_installs_its_models_and_behaviours_as_its_config_says()
        {
            var world = new World().Start();
            // Only the first three models are compared; they are the module's, ahead of the rest.
            Assert.Equal(new[] { "UCDisguiseDetectionModel", "UCInventoryCapacityModel", "UCPartySizeLimitModel" }, World.Names(world.Campaign.Starter.Models)[..3]);
            Assert.Equal(new[] { "GarrisonTroopsCampaignBehavior", "CompanionGrievanceBehavior", "HeroCreationCampaignBehavior", "UCMainBehavior", "UCRewards", "UCAIBehavior", "Fixes", "UCDialogues", "UCWanderers" },
                World.Names(world.Campaign.Starter.CampaignBehaviors));

            // Spaces around the equals sign and a capitalised True are accepted, as the missing
            // grievance behaviour shows.
            world = new World().Start("UC_party_size_model=false", "remove_auto_give_troops=true", "disable_companion_complains = True");
            Assert.Equal(typeof(DefaultPartySizeLimitModel), world.Campaign.Models.PartySizeLimitModel.GetType());
            // Looking up the game's garrison behaviour type finds UCGarrisonTroops, so it stands
            // in place of the game's one.
            Assert.Equal("UCGarrisonTroops", world.Campaign.GetCampaignBehavior<GarrisonTroopsCampaignBehavior>().GetType().Name);
            Assert.Null(world.Campaign.GetCampaignBehavior<CompanionGrievanceBehavior>());
        }
    }
}
