/*
 * When a tournament finishes, the winner's clan leader receives 500 gold. This happens only if the
 * winner is a hero other than the human player's character and belongs to a clan that has a
 * leader. Nothing is saved, since SyncData is empty.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace UsefullCompanions
{
    internal class UCRewards : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.TournamentFinished.AddNonSerializedListener(this, OnTournamentWon);
        }

        public override void SyncData(IDataStore dataStore) { }

        private void OnTournamentWon(CharacterObject winner, Town place)
        {
            if (winner.IsHero)
            {
                Hero h = winner.HeroObject;
                if (!h.IsHumanPlayerCharacter && h != null && h.Clan != null)
                {
                    if (h.Clan.Leader != null)
                    {
                        h.Clan.Leader.Gold += 500;
                    }
                }
            }
        }
    }
}
