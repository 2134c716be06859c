/*
 * Runs a tournament in a settlement's arena with individual scoring, at most four teams of eight
 * per match.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace UsefullCompanions.Tournaments
{
    class UCPrivateTournamentGame : TournamentGame
    {
        public UCPrivateTournamentGame(Town town) : base(town, null)
        {
            this.Mode = TournamentGame.QualificationMode.IndividualScore;
        }



        public override TextObject GetMenuText()
        {
            return GameTexts.FindText("str_fighting_menu_text", null);
        }



        public override void OpenMission(Settlement settlement, bool isPlayerParticipating)
        {
            // A town uses its wall level as the scene level; for example, level-2 walls load the
            // level-2 arena. Any other settlement uses level 1.
            int sceneLevels = settlement.IsTown ? settlement.GetComponent<Town>().GetWallLevel() : 1;
            SandBoxManager.Instance.SandBoxMissionManager.OpenTournamentFightMission(LocationComplex.Current.GetScene("arena", sceneLevels), this, settlement, settlement.Culture, isPlayerParticipating);
        }



        public override int MaxTeamSize
        {
            get
            {
                return 8;
            }
        }



        public override int MaxTeamNumberPerMatch
        {
            get
            {
                return 4;
            }
        }
    }
}
