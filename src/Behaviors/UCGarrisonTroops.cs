/*
 * Overrides the game's garrison-troop behavior so that entering a settlement runs the base
 * handling only for some parties.
 */
using NoHarmony2;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace UsefullCompanions.Behaviors
{
    class UCGarrisonTroops : TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors.GarrisonTroopsCampaignBehavior
    {
        public override void OnSettlementEntered(MobileParty mobileParty, Settlement settlement, Hero hero)
        {
            bool clanSetting = (bool)NHLoader.instance.configMod["remove_auto_give_troops"].Item1;
            // Skips the base handling before the game starts, for parties without a leader hero,
            // or for player-clan leaders when remove_auto_give_troops is on. Short-circuiting
            // keeps LeaderHero non-null for the clan test.
            if (!( Campaign.Current.GameStarted && mobileParty != null && mobileParty.LeaderHero != null) ||
                  mobileParty.LeaderHero.Clan == Clan.PlayerClan && clanSetting) return;
            base.OnSettlementEntered(mobileParty, settlement, hero);
        }
    }
}
