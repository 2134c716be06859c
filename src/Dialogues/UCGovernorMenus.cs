/*
 * Callbacks for the governor town menus: opening the governor and supporter menus, buying
 * notables' support, and starting a private tournament. Each condition sets its option's icon, and
 * for purchases its enabled state and tooltip, then returns whether the option shows. The
 * consequences switch menus, spend gold or tools, and change supporters through ChangeSupport.
 * Per-head prices are held in two fields read by both the condition and the matching consequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace UsefullCompanions.Dialogues
{
    class UCGovernorMenus
    {
        // Governor menu
        public bool Gov_menu_on_condition(MenuCallbackArgs args)
        { 
            args.optionLeaveType = GameMenuOption.LeaveType.Submenu;
            // Union merges clan heroes and companions without duplicates; the menu shows if any of
            // them governs the current settlement's town.
            foreach (Hero g in Clan.PlayerClan.Heroes.Union<Hero>(Clan.PlayerClan.Companions))
            {
                if (g.GovernorOf == Settlement.CurrentSettlement.Town) return true;
            }
            return false;
        } 
       public void Gov_menu_on_consequence(MenuCallbackArgs args)
        { 
            GameMenu.SwitchToMenu("governor_options");
        }
        //Supporter Menu
        public bool Supporter_menu_on_condition(MenuCallbackArgs args)
        { 
            args.optionLeaveType = GameMenuOption.LeaveType.Bribe;
            // Checks notables of the town and of every bound village; a single one not supporting
            // the player clan is enough.
            foreach (Hero h in Settlement.CurrentSettlement.Notables.Union(Settlement.CurrentSettlement.BoundVillages.SelectMany(v => v.Settlement.Notables)))
            {
                if (h.SupporterOf != Clan.PlayerClan) return true;
            }
            return false;
        } 
       public void Supporter_menu_on_consequence(MenuCallbackArgs args)
        { 
            GameMenu.SwitchToMenu("governor_supporter_menu");
        }
        //Notables
        private ushort notablesgold = 1000;
        private ushort ruralgold = 500;
        /// <summary>
        /// Cost is notablesgold per town notable not yet supporting, so 3 such notables need 3000
        /// gold. With less clan gold, the option stays visible but disabled; when none remain, it
        /// is hidden.
        /// </summary>
        public bool Notables_support_on_condition(MenuCallbackArgs args)
        { 
            args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
            List<Hero> notables = Settlement.CurrentSettlement.Notables.Where(n => n.SupporterOf != Clan.PlayerClan).ToList();  
            if (Clan.PlayerClan.Gold < notablesgold*notables.Count) args.IsEnabled = false;
            args.Tooltip = new TextObject("{=UCMsg030}Requires {UC_gm_notablesgold} gold");
            GameTexts.SetVariable("UC_gm_notablesgold", notablesgold*notables.Count);
            if (notables.Count > 0) return true;
            return false;
        } 
        public bool Rural_support_on_condition(MenuCallbackArgs args)
        { 
            args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
            List<Hero> villagers = Settlement.CurrentSettlement.BoundVillages.SelectMany(v => v.Settlement.Notables.Where(n => n.SupporterOf != Clan.PlayerClan)).ToList();  
            // Needs ruralgold per unsupporting village notable plus one Tools item per bound
            // village, counting every village; 2 villages with 3 such notables need 1500 gold and
            // 2 tools.
            if (Clan.PlayerClan.Gold < ruralgold*villagers.Count || MobileParty.MainParty.ItemRoster.GetItemNumber(DefaultItems.Tools) < Settlement.CurrentSettlement.BoundVillages.Count()) args.IsEnabled = false;
            args.Tooltip = new TextObject("{=UCMsg031}Requires {UC_gm_ruralgold} gold and {UC_gm_ruraltools}");
            GameTexts.SetVariable("UC_gm_ruralgold", ruralgold*villagers.Count);
            GameTexts.SetVariable("UC_gm_ruraltools", Settlement.CurrentSettlement.BoundVillages.Count().ToString() + " " + DefaultItems.Tools.Name);
            if (villagers.Count > 0)return true;
            return false;
        }
        public void Notables_support_on_consequence(MenuCallbackArgs args)
        { 
            byte t=0;
            foreach (Hero h in Settlement.CurrentSettlement.Notables)
            {
                // Gold is deducted for every notable not yet supporting, whether or not
                // ChangeSupport actually switches them.
                if (h.SupporterOf != Clan.PlayerClan) 
                {
                    t += ChangeSupport(h);
                    Clan.PlayerClan.Leader.Gold -=notablesgold;
                }
            }
            // Reopens the supporter menu so its options are re-evaluated against the new
            // supporters and gold.
            Supporter_menu_on_consequence(args);
        }
        public void Rural_support_on_consequence(MenuCallbackArgs args)
        { 
            // Tools are removed up front, one per bound village, before any notable is processed.
            MobileParty.MainParty.ItemRoster.Remove(new ItemRosterElement(DefaultItems.Tools, Settlement.CurrentSettlement.BoundVillages.Count()));
            byte t=0;
            foreach (Hero h in Settlement.CurrentSettlement.BoundVillages.SelectMany(v => v.Settlement.Notables))
            {
                if (h.SupporterOf != Clan.PlayerClan) 
                {
                    Clan.PlayerClan.Leader.Gold -=ruralgold;
                    t += ChangeSupport(h);
                }
            }
            Supporter_menu_on_consequence(args);
        }
        public bool Leave_on_condition(MenuCallbackArgs args)
        { 
            args.optionLeaveType = GameMenuOption.LeaveType.Leave;
            return true;
        }
       public void Leave_on_consequences(MenuCallbackArgs args)
        { 
            GameMenu.SwitchToMenu("town");
        }
        public byte ChangeSupport(Hero h) 
        {
            // Returns 0 for heroes already supporting the player clan and for heroes that are
            // neither notable nor rural notable.
            if (h.SupporterOf == Clan.PlayerClan ||(!h.IsNotable && !h.IsRuralNotable) ) return 0;
            else
            {
                if (h.SupporterOf != null)
                {
                    // A notable with a patron stays if it likes that patron's leader more than the
                    // player, or if its player relation is 0 or below. With 10 toward the leader
                    // and 15 toward the player it switches; with 20 and 15 it does not. A notable
                    // with no patron switches regardless.
                    if(h.GetRelation(h.SupporterOf.Leader)>h.GetRelationWithPlayer() || h.GetRelationWithPlayer() <= 0) return 0; 
                }
                h.SupporterOf = Clan.PlayerClan;
                return 1;
            }
            
        }

        // Private Tournament
        public bool Private_tournament_on_condition(MenuCallbackArgs args)
        { 
            return true;
        }
        public void Private_tournament_on_consequence(MenuCallbackArgs args)
        {
            // The new tournament is registered for the current town before the menu returns to
            // town, the game is prepared, and the player is entered by the tournament's type.
            TournamentGame pt = new Tournaments.UCPrivateTournamentGame(Settlement.CurrentSettlement.Town);
            Campaign.Current.TournamentManager.AddTournament(pt);
            GameMenu.SwitchToMenu("town");
            pt.PrepareForTournamentGame(true);
            Campaign.Current.TournamentManager.OnPlayerJoinTournament(pt.GetType(), Settlement.CurrentSettlement);
        }      
      
    }
}
