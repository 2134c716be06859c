// Stand-in of the game: game menus, wait menus and their options, as the player meets them.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class MenuContext
    {
        public GameMenu GameMenu { get; internal set; }
    }

    public class MenuCallbackArgs
    {
        public MenuCallbackArgs(MenuContext menuContext) { MenuContext = menuContext; }
        public GameMenuOption.LeaveType optionLeaveType = GameMenuOption.LeaveType.Default;
        public bool IsEnabled = true;
        public TextObject Tooltip;
        public MenuContext MenuContext { get; }
    }

    public class GameMenuOption
    {
        public enum LeaveType { Default, Leave, Submenu, Bribe, Recruit, Continue, ForceToGiveUpMission, SiegeAmbush }
        public delegate bool OnConditionDelegate(MenuCallbackArgs args);
        public delegate void OnConsequenceDelegate(MenuCallbackArgs args);

        public GameMenuOption(string id, string text, OnConditionDelegate condition, OnConsequenceDelegate consequence, bool isLeave)
        {
            Id = id; Text = text; Condition = condition; Consequence = consequence; IsLeave = isLeave;
        }

        public string Id { get; }
        public string Text { get; }
        public OnConditionDelegate Condition { get; }
        public OnConsequenceDelegate Consequence { get; }
        public bool IsLeave { get; }
        /// <summary>The text as shown, its variables filled.</summary>
        public override string ToString() => new TextObject(Text).ToString();
    }

    public class GameMenu
    {
        public enum MenuAndOptionType { RegularMenuOption, WaitMenuShowProgressAndHoursOption, WaitMenuShowOnlyProgressOption, WaitMenuHideProgressAndHoursOption }
        public delegate void OnInitDelegate(MenuCallbackArgs args);
        public delegate void OnTickDelegate(MenuCallbackArgs args, CampaignTime dt);

        private readonly string text;
        private readonly OnInitDelegate init;
        private readonly GameMenuOption.OnConditionDelegate waitCondition;
        private readonly GameMenuOption.OnConsequenceDelegate waitConsequence;
        private readonly OnTickDelegate tick;
        private MenuContext context;

        public GameMenu(string id, string text, OnInitDelegate init, GameMenuOption.OnConditionDelegate waitCondition = null,
            GameMenuOption.OnConsequenceDelegate waitConsequence = null, OnTickDelegate tick = null, float targetWaitHours = 0f)
        {
            StringId = id; this.text = text; this.init = init; this.waitCondition = waitCondition;
            this.waitConsequence = waitConsequence; this.tick = tick; TargetWaitHours = targetWaitHours;
        }

        public string StringId { get; }
        /// <summary>
        /// A menu counts as a wait menu here only when it was given a tick delegate; the game
        /// decides by the menu's type, so a wait menu made without a tick is a regular menu in this
        /// stub.
        /// </summary>
        public bool IsWaitMenu => tick != null;
        public float TargetWaitHours { get; }
        public float Progress { get; private set; }
        public List<GameMenuOption> MenuOptions { get; } = new List<GameMenuOption>();
        /// <summary>The menu the player is in.</summary>
        public static GameMenu Current => Campaign.Current.menuContext.GameMenu;

        public static void SwitchToMenu(string menuId) => Campaign.Current.SwitchToMenu(menuId);
        public void SetProgressOfWaitingInMenu(float progress) => Progress = progress;

        internal void Open(MenuContext menuContext)
        {
            context = menuContext;
            Progress = 0f;
            init?.Invoke(new MenuCallbackArgs(context));
        }

        public override string ToString() => new TextObject(text).ToString();

        /// <summary>The options whose condition holds, each with the leave type, enabled flag and tooltip its condition set.</summary>
        public List<(GameMenuOption Option, MenuCallbackArgs Args)> GetShownOptions()
        {
            var shown = new List<(GameMenuOption, MenuCallbackArgs)>();
            foreach (GameMenuOption option in MenuOptions.ToList())
            {
                var args = new MenuCallbackArgs(context);
                if (option.Condition == null || option.Condition(args)) shown.Add((option, args));
            }
            return shown;
        }

        /// <summary>Chooses a shown, enabled option; false when there is none by that id.</summary>
        public bool RunOption(string optionId)
        {
            var (option, args) = GetShownOptions().FirstOrDefault(o => o.Option.Id == optionId && o.Args.IsEnabled);
            if (option == null) return false;
            option.Consequence?.Invoke(args);
            return true;
        }

        /// <summary>A wait menu's tick; once its progress reaches 1, the wait menu's consequence runs.</summary>
        public void Tick(CampaignTime dt)
        {
            var args = new MenuCallbackArgs(context);
            tick?.Invoke(args, dt);
            if (Progress >= 1f && (waitCondition == null || waitCondition(args)))
                waitConsequence?.Invoke(args);
        }

        /// <summary>Waits hour by hour while this wait menu is open.</summary>
        public void Wait()
        {
            for (int hour = 0; IsWaitMenu && Current == this && hour < 10000; hour++)
                Tick(CampaignTime.Hours(1f));
        }
    }
}

namespace TaleWorlds.CampaignSystem.Overlay
{
    public class GameOverlays
    {
        public enum MenuOverlayType { None, SettlementWithParties, Encounter }
    }
}
