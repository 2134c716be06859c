// Stand-in of the game: the actions that move heroes, parties, gold and troops.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class AddCompanionAction
    {
        public static void Apply(Clan clan, Hero companion)
        {
            companion.Clan = clan;
            companion.isCompanion = true;
        }
    }

    public static class EnterSettlementAction
    {
        /// <summary>A party enters: the game fires SettlementEntered.</summary>
        public static void ApplyForParty(MobileParty party, Settlement settlement)
        {
            party.CurrentSettlement = settlement;
            CampaignEvents.SettlementEntered.Invoke(party, settlement, party.LeaderHero);
        }

        public static void ApplyForCharacterOnly(Hero hero, Settlement settlement) => hero.stayingIn = settlement;
    }

    public static class LeaveSettlementAction
    {
        /// <summary>A party leaves: the game fires OnSettlementLeft.</summary>
        public static void ApplyForParty(MobileParty party)
        {
            Settlement settlement = party.CurrentSettlement;
            party.CurrentSettlement = null;
            if (settlement != null) CampaignEvents.OnSettlementLeftEvent.Invoke(party, settlement);
        }

        public static void ApplyForCharacterOnly(Hero hero) => hero.stayingIn = null;
    }

    public static class GiveGoldAction
    {
        /// <summary>
        /// disableNotification is ignored in this stub; in the game it suppresses the notification
        /// that can be shown for the gold change.
        /// </summary>
        public static void ApplyForCharacterToSettlement(Hero giverHero, Settlement settlement, int goldAmount, bool disableNotification = false)
        {
            giverHero.Gold -= goldAmount;
            Component(settlement).Gold += goldAmount;
        }

        public static void ApplyForSettlementToCharacter(Settlement giverSettlement, Hero recipientHero, int goldAmount, bool disableNotification = false)
        {
            Component(giverSettlement).Gold -= goldAmount;
            recipientHero.Gold += goldAmount;
        }

        private static SettlementComponent Component(Settlement settlement) => (SettlementComponent)settlement.Town ?? settlement.Village;
    }

    public static class RecruitAction
    {
        public static void ApplyRecruitMercenary(MobileParty side1Party, Settlement settlement, CharacterObject subject, int number)
        {
            settlement.Town.MercenaryData.Number -= number;
            side1Party.MemberRoster.AddToCounts(subject, number);
        }
    }
}
