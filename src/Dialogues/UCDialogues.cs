/*
 * Campaign behavior that adds companion conversations, optional hideout-lure menus and automatic
 * food buying. When a session launches, it registers the inventory-inspection line and the
 * quartermaster dialogue tree. The conditions and consequences in that tree read and flip fields
 * on the single quarterMaster instance. The hideout menus are added only when the mod setting
 * enables them. Each time a settlement is left, the same instance shops for food if management is
 * on, and its settings are saved and loaded with the campaign.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Overlay;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace UsefullCompanions.Dialogues
{
    class UCDialogues : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, AddPlayerConversations);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, AddUCMenus);
            // Fires for every party leaving any settlement; Q_auto_buy_food narrows this down to
            // the player's party.
            CampaignEvents.OnSettlementLeftEvent.AddNonSerializedListener(this, Q_auto_buy_food);
        }
        public override void SyncData(IDataStore dataStore)
        {
            // Values are passed by ref, so on load the stored values overwrite the quartermaster's
            // state; sDays and goldMax are bytes, which holds the 7–28 day and 1–20 percent
            // choices offered below.
            dataStore.SyncData<bool>("UC_ressuply_active", ref quarterMaster.active);
            dataStore.SyncData<byte>("UC_ressuply_day", ref quarterMaster.sDays);
            dataStore.SyncData<byte>("UC_ressuply_gold", ref quarterMaster.goldMax);
            dataStore.SyncData<bool>("UC_ressuply_moral", ref quarterMaster.improveM);

        }
        /// <summary>
        /// Shared state: every dialogue delegate and the settlement-left handler use this one
        /// instance, so choices made in conversation drive later shopping and are what gets saved.
        /// </summary>
        protected readonly UCQuarterMaster quarterMaster = new UCQuarterMaster();

        private void AddPlayerConversations(CampaignGameStarter gStart)
        {
            // Offered among a hero's main options only when Clan_member_manage_inventory_condition
            // passes; after the inventory screen, conversation continues at lord_pretalk.
            gStart.AddPlayerLine("clan_member_manage_inventory", "hero_main_options", "lord_pretalk", "{=UCDp0001}Let me inspect your inventory.", new ConversationSentence.OnConditionDelegate(Clan_member_manage_inventory_condition), new ConversationSentence.OnConsequenceDelegate(Clan_member_manage_inventory_consequence), 100, null, null);

            //QuarterMaster
            gStart.AddPlayerLine("quartermaster_manage_suplies","companion_role","quartermaster_resupply","{=UCDqs001}Let's talk party food supplies.",new ConversationSentence.OnConditionDelegate(quarterMaster.QMainCondition),null,100,null,null);
            // The player line from companion_role leads to quartermaster_resupply, where only one
            // of these two NPC lines matches, chosen by active; both continue to
            // quartermaster_menu. The active text fills {UC_QM_DAYS}, {UC_QM_GOLD} and
            // {UC_QM_MORAL} from game text variables.
            gStart.AddDialogLine("quartermaster_manage_on","quartermaster_resupply","quartermaster_menu","{=UCDqs002}I am currently managing the food supplies.\n{UC_QM_DAYS}\n{UC_QM_GOLD}\n{UC_QM_MORAL}",new ConversationSentence.OnConditionDelegate(() => quarterMaster.active),null,100,null);
            gStart.AddDialogLine("quartermaster_manage_off","quartermaster_resupply","quartermaster_menu","{=UCDqs003}I am not managing the food supplies.",new ConversationSentence.OnConditionDelegate(() => !quarterMaster.active),null);
            // Each activate line flips active and loops back to quartermaster_resupply, so the NPC
            // immediately restates the new state; only the line matching the current state is
            // offered.
            gStart.AddPlayerLine("quartermaster_activate_on","quartermaster_menu","quartermaster_resupply","{=UCDqs004}I want you to manage the food supplies.",new ConversationSentence.OnConditionDelegate(()=> !quarterMaster.active),new ConversationSentence.OnConsequenceDelegate(() => quarterMaster.active = !quarterMaster.active));
            gStart.AddPlayerLine("quartermaster_activate_off","quartermaster_menu","quartermaster_resupply","{=UCDqs005}Stop managing food supplies.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.active),new ConversationSentence.OnConsequenceDelegate(() => quarterMaster.active = !quarterMaster.active));
            // Stock and gold settings are reachable only while management is active.
            gStart.AddPlayerLine("quartermaster_change_day","quartermaster_menu","quartermaster_day_conf","{=UCDqs006}Change stock quantity.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.active),null);
            gStart.AddPlayerLine("quartermaster_change_gold","quartermaster_menu","quartermaster_gold_conf","{=UCDqs007}Change allocated funds.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.active),null);
            // Both morale lines call SwitchMoralBoost; the condition only picks the wording: on
            // when improveM is false, off when it is true.
            gStart.AddPlayerLine("quartermaster_moral_on","quartermaster_menu","quartermaster_resupply","{=UCDqs008}Try to maximize party moral.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.active && !quarterMaster.improveM),new ConversationSentence.OnConsequenceDelegate(quarterMaster.SwitchMoralBoost),100,null,null);
            gStart.AddPlayerLine("quartermaster_moral_off","quartermaster_menu","quartermaster_resupply","{=UCDqs009}Always buy the cheapest.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.active && quarterMaster.improveM),new ConversationSentence.OnConsequenceDelegate(quarterMaster.SwitchMoralBoost),100,null,null);
            gStart.AddPlayerLine("quartermaster_exit","quartermaster_menu","companion_role_pretalk","{=UCDqs010}Let's talk about something else.",null,null);

            //Day conf
            quarterMaster.Refresh();
            // Day submenu loop: the NPC reports {UC_QM_DAYS}, and each choice returns to
            // quartermaster_day_conf so the report repeats. The option equal to the current sDays
            // is hidden; with sDays 14, only 7, 21 and 28 are offered.
            gStart.AddDialogLine("quartermaster_day_report","quartermaster_day_conf","quartermaster_day_options","{UC_QM_DAYS}",null,null,100,null);
            gStart.AddPlayerLine("quartermaster_day_1","quartermaster_day_options","quartermaster_day_conf","{=UCDqs011}I want 7 days of food-stock.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.sDays != 7),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetDay(7)));
            gStart.AddPlayerLine("quartermaster_day_2","quartermaster_day_options","quartermaster_day_conf","{=UCDqs012}I want 14 days of food-stock.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.sDays != 14),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetDay(14)));
            gStart.AddPlayerLine("quartermaster_day_3","quartermaster_day_options","quartermaster_day_conf","{=UCDqs013}I want 21 days of food-stock.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.sDays != 21),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetDay(21)));
            gStart.AddPlayerLine("quartermaster_day_4","quartermaster_day_options","quartermaster_day_conf","{=UCDqs014}I want 28 days of food-stock.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.sDays != 28),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetDay(28)));
            // Leaves the day submenu for quartermaster_resupply, where the NPC restates all
            // settings.
            gStart.AddPlayerLine("quartermaster_exit","quartermaster_day_options","quartermaster_resupply","{=UCDqs010}Let's talk about something else.",null,null);
            
            //Gold conf
            gStart.AddDialogLine("quartermaster_day_report","quartermaster_gold_conf","quartermaster_gold_options","{UC_QM_GOLD}",null,null,100,null);
            // The gold submenu works the same way with the percentages 1, 5, 10 and 20 in goldMax;
            // with goldMax 5, only 1, 10 and 20 show.
            gStart.AddPlayerLine("quartermaster_gold_1","quartermaster_gold_options","quartermaster_gold_conf","{=UCDqs015}Use maximum 1% of our gold.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.goldMax != 1),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetGold(1)));
            gStart.AddPlayerLine("quartermaster_gold_1","quartermaster_gold_options","quartermaster_gold_conf","{=UCDqs016}Use maximum 5% of our gold.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.goldMax != 5),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetGold(5)));
            gStart.AddPlayerLine("quartermaster_gold_1","quartermaster_gold_options","quartermaster_gold_conf","{=UCDqs017}Use maximum 10% of our gold.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.goldMax != 10),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetGold(10)));
            gStart.AddPlayerLine("quartermaster_gold_1","quartermaster_gold_options","quartermaster_gold_conf","{=UCDqs018}Use maximum 20% of our gold.",new ConversationSentence.OnConditionDelegate(()=> quarterMaster.goldMax != 20),new ConversationSentence.OnConsequenceDelegate(()=> quarterMaster.SetGold(20)));
            gStart.AddPlayerLine("quartermaster_exit","quartermaster_gold_options","quartermaster_resupply","{=UCDqs010}Let's talk about something else.",null,null);

        }
        private void AddUCMenus(CampaignGameStarter gStart)
        {
            // Any exception while reading the setting or adding menus is swallowed, so the game
            // runs on without the rest of the hideout menus; options added before the throw stay
            // registered.
            try
            {
                
            // configMod maps a setting name to a tuple whose first item holds the flag as an
            // object; the cast throws if it is not a bool, which the catch absorbs.
            if ((bool)NoHarmony2.NHLoader.instance.configMod["hideout_lure"].Item1)
            {
                // One UCHideoutMenus instance backs every hideout callback below, and its
                // lureTarget is handed to the wait menu.
                UCHideoutMenus h = new UCHideoutMenus();
                
                // Adds the lure option to hideout_place. It enters a wait menu that shows only its
                // progress option, and that flow ends in a results menu where leaving or fighting
                // is offered by its own conditions.
                gStart.AddGameMenuOption("hideout_place", "trick", "{=UCDh0001}Try to lure bandits out", h.Engineer_bandit_hideout_condition, h.Engineer_bandit_hideout_consequence, false, -1, true);
                gStart.AddWaitGameMenu("hideout_lure_wait", "{=UCDh0002}Setting up the traps", null, h.Hideout_lure_wait_on_condition, h.Hideout_lure_wait_on_consequence, h.Hideout_lure_wait_on_tick, GameMenu.MenuAndOptionType.WaitMenuShowOnlyProgressOption, GameOverlays.MenuOverlayType.None, h.lureTarget);
                // AlwaysTrue keeps the stop option available throughout the wait, with the leave
                // icon.
                gStart.AddGameMenuOption("hideout_lure_wait", "leave", "{=UCDh0003}Stop and do something else", AlwaysTrue, h.hideout_lure_wait_leave_on_consequence, false, -1, false);
                gStart.AddGameMenu("hideout_lure_results", "{=UCDh0005}You hear screams of surprise coming from inside as you trigger the traps. \n{UC_LURE_RESULT}",null,GameOverlays.MenuOverlayType.None);
                gStart.AddGameMenuOption("hideout_lure_results", "leave","{=UCDh0003}Stop and do something else", h.Hideout_result_leave_on_condition, h.hideout_lure_wait_leave_on_consequence, false, -1, false);
                gStart.AddGameMenuOption("hideout_lure_results", "fight","{=UCDh0004}Prepare to fight them", h.Hidout_result_fight_on_condition, h.Hidout_result_fight_on_consequence, false, -1, false);
            }
            }
            catch{}
        }
        public bool AlwaysTrue(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leave;
            return true;
        }
        //Game menus subs
        private void Q_auto_buy_food(MobileParty mp, Settlement se) //Autobuy food on shops
        {
            // Shops only for the player's party, only while management is on, and only when the
            // party has an effective quartermaster; se is the settlement just left.
            if (quarterMaster.active && mp == MobileParty.MainParty && mp.EffectiveQuartermaster != null) quarterMaster.SupplyShopping(mp, se);
        }

        //Campaign start subs
        private bool Clan_member_manage_inventory_condition()
        {
            Hero hero = Hero.OneToOneConversationHero;
            // The hero must be a player-clan member leading their own party, and that party must
            // not be a caravan, militia or villager party; a null hero or party fails here.
            if (hero != null && hero.Clan == Clan.PlayerClan && hero.PartyBelongedTo != null && hero.PartyBelongedTo.LeaderHero == hero && !hero.PartyBelongedTo.IsCaravan && !hero.PartyBelongedTo.IsMilitia && !hero.PartyBelongedTo.IsVillager)
            {
                return true;
            }
            return false;
        }

        private void Clan_member_manage_inventory_consequence()
        {
            // Opens the inventory exchange between the player's party and the talking hero's
            // party, relying on the condition having confirmed that party exists.
            InventoryManager.OpenScreenAsInventoryOf(CharacterObject.PlayerCharacter.HeroObject.PartyBelongedTo.Party, Hero.OneToOneConversationHero.PartyBelongedTo.Party);
        }
    

    }
}
