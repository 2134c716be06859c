/*
 * Sends campaign events to the XP and recruit managers. The global daily tick runs the daily XP.
 * Each party's daily tick runs per-party XP, and prisoner recruitment for the main party only.
 * Entering a settlement goes to the recruit manager's caravan handling. A building level change
 * gives the town governor Engineering XP. SyncData stores nothing, so the managers' fields are not
 * saved.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using UsefullCompanions.Dialogues;
using UsefullCompanions.Utils;
using UsefullCompanions.Core;

namespace UsefullCompanions
{
    internal class UCMainBehavior : CampaignBehaviorBase
    {
        readonly UCManageXP XPManager = new UCManageXP();
        readonly UCManageRecruit RecruitManager = new UCManageRecruit();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
            CampaignEvents.SettlementEntered.AddNonSerializedListener(this, OnSettlementEntered);
            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, DailyTickParty);
            CampaignEvents.OnBuildingLevelChangedEvent.AddNonSerializedListener(this, OnBuildingLevelChanged);
        }
        public override void SyncData(IDataStore dataStore) { }

        private void OnSettlementEntered(MobileParty party, Settlement settlement, Hero hero)
        {
            RecruitManager.CaravanEnterCity(party, settlement);
        }

        private void OnDailyTick()
        {
            XPManager.DailyXP();
        }

        private void DailyTickParty(MobileParty mobileParty)
        {
            XPManager.PartyXP(mobileParty);

            if(mobileParty == MobileParty.MainParty)
                RecruitManager.RecruitPrisoners(mobileParty);
        }
        private void OnBuildingLevelChanged(Town t, Building b, int i)
        {
            if(t.Governor != null)
            {
                // The XP amount is the building's GetConstructionCost value. A town without a
                // governor gives nothing.
                t.Governor.AddSkillXp(DefaultSkills.Engineering, b.GetConstructionCost());
            }
        }
    }
}
