/*
 * Opens the "TournamentFight" mission in the given scene with the sandbox initializer record. Its
 * behaviour list puts UCPrivateTournament next to the standard arena, AI, boundary and highlight
 * logic, and hands it the fight controller that the list also holds.
 */
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Source.Missions;
using SandBox;
using SandBox.Source.Missions;

namespace UsefullCompanions.Tournaments
{
    [MissionManager]
    internal class UCMissionStarter
    {
        [MissionMethod]
        public static Mission StartTournament(string scene, TournamentGame tournamentGame, Settlement settlement, CultureObject culture, bool isPlayerParticipating)
        {
            return MissionState.OpenNew("TournamentFight", SandBoxMissions.CreateSandBoxMissionInitializerRecord(scene, "", false), (Mission missionController) =>
            {
                // The controller is built once and used twice, so UCPrivateTournament gets the
                // very instance that runs as a mission behaviour.
                TournamentFightMissionController fightController = new TournamentFightMissionController(culture);
                // Each mission run gets new behaviour objects, because this lambda builds the
                // array each time it is called.
                return new MissionBehaviour[]
                {
                    new CampaignMissionComponent(),
                    fightController,
                    new UCPrivateTournament(tournamentGame, settlement, fightController),
                    new AgentVictoryLogic(),
                    new MissionAgentPanicHandler(),
                    new AgentBattleAILogic(),
                    new ArenaAgentStateDeciderLogic(),
                    new MissionHardBorderPlacer(),
                    new MissionBoundaryPlacer(),
                    new MissionOptionsComponent(),
                    new HighlightsController(),
                    new SandboxHighlightsController()
                };
            }, true, true);
        }
    }
}
