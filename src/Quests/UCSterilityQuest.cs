/*
 * Listens for marriages between heroes and defines a sterility quest with a journal log and a
 * hidden 720-day deadline. RegisterEvents subscribes OnHeroesMarried, which returns at once when
 * both spouses are fertile. The nested type definer registers the quest class with the save
 * system, so a saved quest can be reloaded, and on load InitializeQuestOnGameLoad rebuilds its
 * dialogs.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace UsefullCompanions.Quests
{
    class UCSterilityQuest : CampaignBehaviorBase
    {

        public override void RegisterEvents()
        {
            // The listener is not serialized, so RegisterEvents has to add it again in every
            // session.
            CampaignEvents.HeroesMarried.AddNonSerializedListener(this, OnHeroesMarried);
        }


        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnHeroesMarried(Hero h1, Hero h2, bool showNotification)
        {
            if (h1.IsFertile && h2.IsFertile) return;

            if (!h1.IsHumanPlayerCharacter && !h2.IsHumanPlayerCharacter)
            {
            }
        }


        public class UCSterilityQuestTypeDefiner : SaveableCampaignBehaviorTypeDefiner
        {
            public UCSterilityQuestTypeDefiner() : base(-2000556420)
            {
            }


            protected override void DefineClassTypes()
            {
                // Local id 1 identifies SterilityMain within this definer's save id.
                AddClassDefinition(typeof(SterilityMain), 1);
            }
        }


        internal class SterilityMain : QuestBase
        {
            public override TextObject Title
            {
                get
                {
                    return this._title;
                }
            }

            public override bool IsRemainingTimeHidden
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Passes zero as the reward.
            /// </summary>
            public SterilityMain(Hero questGiver) : base("uc_sterility_main", questGiver, CampaignTime.DaysFromNow(720f), 0)
            {
                this.SetDialogs();
                this.currentLog = base.AddLog(this.StartingQuestLog, false);
            }



            protected override void InitializeQuestOnGameLoad()
            {
                // Dialogs are not stored in the save, so they are set again after loading.
                this.SetDialogs();
            }




            protected override void SetDialogs()
            {
            }



            private TextObject StartingQuestLog
            {
                get
                {
                    // HERO is a text variable that has to be bound before it shows a hero link.
                    return new TextObject("You still do not have offspring, maybe you should ask {HERO.LINK} about the issue.");
                }
            }

            private JournalLog currentLog;

            private readonly TextObject _title = new TextObject("A cure for sterility.");
        }
    }
}
