// Stand-in of the game: the campaign, its start sequence, time, events, save data and models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// One campaign: its world (heroes, clans, parties, settlements, characters), its events and its
    /// time. Creating one makes it current, so a new campaign starts clean; then the world is built
    /// and Start runs the game's start sequence with the loaded modules.
    /// </summary>
    public class Campaign
    {
        public static Campaign Current { get; private set; }
        internal readonly List<Hero> heroes = new List<Hero>();
        internal readonly List<Clan> clans = new List<Clan>();
        internal readonly List<MobileParty> parties = new List<MobileParty>();
        internal readonly List<Settlement> settlements = new List<Settlement>();
        internal readonly List<CharacterObject> characters = new List<CharacterObject>();
        private readonly Dictionary<string, object> events = new Dictionary<string, object>();
        internal readonly List<string> messages = new List<string>();
        internal Hero mainHero, conversationHero;
        internal (PartyBase, PartyBase) inventoryScreen;
        internal (PartyBase, PartyBase)? encounter;
        internal MenuContext menuContext = new MenuContext();
        private int days;

        public Campaign()
        {
            Current = this;
            Game.Current = new Game();
        }

        public bool GameStarted { get; private set; }
        public GameModels Models { get; private set; }
        public CampaignGameStarter Starter { get; private set; }
        public CampaignTime Now { get; private set; }
        public TournamentManager TournamentManager { get; } = new TournamentManager();
        public QuestManager QuestManager { get; } = new QuestManager();
        public IEnumerable<Settlement> Settlements => settlements.ToList();

        /// <summary>New game: the start sequence, then OnNewGameCreated and OnSessionLaunched.</summary>
        public void Start(IEnumerable<MBSubModuleBase> modules) => Launch(modules, null);

        /// <summary>Load: the start sequence, each behaviour's SyncData from the save, then OnGameLoaded and OnSessionLaunched.</summary>
        public void Load(IEnumerable<MBSubModuleBase> modules, DataStore save) => Launch(modules, save);

        private void Launch(IEnumerable<MBSubModuleBase> modules, DataStore save)
        {
            events.Clear();
            GameStarted = false;
            Starter = new CampaignGameStarter();
            foreach (MBSubModuleBase module in modules)
                module.OnGameStart(Game.Current, Starter);
            Models = new GameModels(Starter.Models);
            foreach (CampaignBehaviorBase behavior in Starter.CampaignBehaviors)
                behavior.RegisterEvents();
            if (save == null)
                CampaignEvents.OnNewGameCreatedEvent.Invoke(Starter);
            else
            {
                save.IsSaving = false;
                foreach (CampaignBehaviorBase behavior in Starter.CampaignBehaviors)
                    behavior.SyncData(save);
                CampaignEvents.OnGameLoadedEvent.Invoke(Starter);
            }
            GameStarted = true;
            CampaignEvents.OnSessionLaunchedEvent.Invoke(Starter);
        }

        public DataStore Save()
        {
            var save = new DataStore { IsSaving = true };
            foreach (CampaignBehaviorBase behavior in Starter.CampaignBehaviors)
                behavior.SyncData(save);
            return save;
        }

        /// <summary>One day passes: the daily tick, the daily tick of each party, the after-daily tick, and each seventh day the weekly tick.</summary>
        public void PassDay()
        {
            Now = CampaignTime.Days(++days);
            CampaignEvents.DailyTickEvent.Invoke();
            foreach (MobileParty party in MobileParty.All)
                CampaignEvents.DailyTickPartyEvent.Invoke(party);
            CampaignEvents.AfterDailyTickEvent.Invoke();
            if (days % 7 == 0)
                CampaignEvents.WeeklyTickEvent.Invoke();
        }

        public T GetCampaignBehavior<T>() => Starter.CampaignBehaviors.OfType<T>().FirstOrDefault();

        public void HandlePartyEncounterEvent(PartyBase attacker, PartyBase defender) => encounter = (attacker, defender);

        internal void SwitchToMenu(string menuId)
        {
            GameMenu menu = Starter.GetMenu(menuId);
            menuContext.GameMenu = menu;
            menu.Open(menuContext);
        }

        internal T Event<T>(string name) where T : new()
        {
            if (!events.TryGetValue(name, out object e)) events[name] = e = new T();
            return (T)e;
        }
    }

    public struct CampaignTime
    {
        private readonly double hours;
        private CampaignTime(double hours) { this.hours = hours; }
        public static CampaignTime Zero => default;
        public static CampaignTime Now => Campaign.Current?.Now ?? Zero;
        public static CampaignTime Hours(float hours) => new CampaignTime(hours);
        public static CampaignTime Days(float days) => new CampaignTime(days * 24.0);
        public static CampaignTime DaysFromNow(float days) => new CampaignTime(Now.hours + days * 24.0);
        public double ToHours => hours;
        public static bool operator >(CampaignTime a, CampaignTime b) => a.hours > b.hours;
        public static bool operator <(CampaignTime a, CampaignTime b) => a.hours < b.hours;
    }

    public static class CampaignEvents
    {
        private static T E<T>([CallerMemberName] string name = null) where T : new() => Campaign.Current.Event<T>(name);
        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent => E<MbEvent<CampaignGameStarter>>();
        public static MbEvent<CampaignGameStarter> OnNewGameCreatedEvent => E<MbEvent<CampaignGameStarter>>();
        public static MbEvent<CampaignGameStarter> OnGameLoadedEvent => E<MbEvent<CampaignGameStarter>>();
        public static MbEvent<MobileParty, Settlement> OnSettlementLeftEvent => E<MbEvent<MobileParty, Settlement>>();
        public static MbEvent<MobileParty, Settlement, Hero> SettlementEntered => E<MbEvent<MobileParty, Settlement, Hero>>();
        public static MbEvent<Hero, Hero, bool> HeroesMarried => E<MbEvent<Hero, Hero, bool>>();
        public static MbEvent<Hero, bool> HeroCreated => E<MbEvent<Hero, bool>>();
        public static MbEvent DailyTickEvent => E<MbEvent>();
        public static MbEvent WeeklyTickEvent => E<MbEvent>();
        public static MbEvent AfterDailyTickEvent => E<MbEvent>();
        public static MbEvent<MobileParty> DailyTickPartyEvent => E<MbEvent<MobileParty>>();
        public static MbEvent<Town, Building, int> OnBuildingLevelChangedEvent => E<MbEvent<Town, Building, int>>();
        public static MbEvent<CharacterObject, Town> TournamentFinished => E<MbEvent<CharacterObject, Town>>();
    }

    /// <summary>An event: listeners in the order added; the game's part invokes it.</summary>
    public class MbEventBase<TAction> where TAction : Delegate
    {
        private readonly List<TAction> listeners = new List<TAction>();
        /// <summary>
        /// The owner is ignored in this stub; the game keeps it with the listener so that listeners
        /// can later be cleared by owner.
        /// </summary>
        public void AddNonSerializedListener(object owner, TAction action) => listeners.Add(action);
        protected List<TAction> Listeners() => listeners.ToList();
    }

    public class MbEvent : MbEventBase<Action>
    {
        public void Invoke() { foreach (var l in Listeners()) l(); }
    }

    public class MbEvent<T1> : MbEventBase<Action<T1>>
    {
        public void Invoke(T1 a) { foreach (var l in Listeners()) l(a); }
    }

    public class MbEvent<T1, T2> : MbEventBase<Action<T1, T2>>
    {
        public void Invoke(T1 a, T2 b) { foreach (var l in Listeners()) l(a, b); }
    }

    public class MbEvent<T1, T2, T3> : MbEventBase<Action<T1, T2, T3>>
    {
        public void Invoke(T1 a, T2 b, T3 c) { foreach (var l in Listeners()) l(a, b, c); }
    }

    public class CampaignEventDispatcher
    {
        public static CampaignEventDispatcher Instance { get; } = new CampaignEventDispatcher();
        public void OnHeroCreated(Hero hero, bool isBornNaturally) => CampaignEvents.HeroCreated.Invoke(hero, isBornNaturally);
    }

    public interface IDataStore
    {
        bool SyncData<T>(string key, ref T data);
    }

    /// <summary>Save data: a dictionary. Saving stores each value; loading reads back the keys present.</summary>
    public class DataStore : IDataStore
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public bool IsSaving { get; set; }

        public bool SyncData<T>(string key, ref T data)
        {
            if (IsSaving) values[key] = data;
            else if (values.TryGetValue(key, out object value)) data = (T)value;
            else return false;
            return true;
        }
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();
        public abstract void SyncData(IDataStore dataStore);
    }

    /// <summary>Records the types a behaviour declares for the save system.</summary>
    public abstract class SaveableCampaignBehaviorTypeDefiner
    {
        public int SaveBaseId { get; }
        public List<Type> DefinedTypes { get; } = new List<Type>();
        protected SaveableCampaignBehaviorTypeDefiner(int saveBaseId) { SaveBaseId = saveBaseId; }
        protected virtual void DefineClassTypes() { }
        protected virtual void DefineContainerDefinitions() { }
        protected virtual void DefineGenericStructDefinitions() { }
        /// <summary>
        /// saveId is ignored in this stub; the game registers each class under the definer's
        /// SaveBaseId plus this id.
        /// </summary>
        protected void AddClassDefinition(Type type, int saveId) => DefinedTypes.Add(type);
        protected void ConstructContainerDefinition(Type type) => DefinedTypes.Add(type);
        protected void ConstructGenericStructDefinition(Type type) => DefinedTypes.Add(type);
    }

    public abstract class GameModel { }

    /// <summary>The campaign's models, the last of each kind that the starter holds.</summary>
    public class GameModels
    {
        private readonly List<GameModel> models;
        public GameModels(IEnumerable<GameModel> models) { this.models = models.ToList(); }
        private T Get<T>() => models.OfType<T>().LastOrDefault();
        public DefaultDisguiseDetectionModel DisguiseDetectionModel => Get<DefaultDisguiseDetectionModel>();
        public DefaultInventoryCapacityModel InventoryCapacityModel => Get<DefaultInventoryCapacityModel>();
        public DefaultPartySizeLimitModel PartySizeLimitModel => Get<DefaultPartySizeLimitModel>();
        public PartyWageModel PartyWageModel => Get<PartyWageModel>();
        public ClanFinanceModel ClanFinanceModel => Get<ClanFinanceModel>();
        public MobilePartyFoodConsumptionModel MobilePartyFoodConsumptionModel => Get<MobilePartyFoodConsumptionModel>();
        public AgeModel AgeModel => Get<AgeModel>();
    }

    public class PartyWageModel : GameModel
    {
        /// <summary>30 gold, plus 40 a tier.</summary>
        public virtual int GetTroopRecruitmentCost(CharacterObject troop, Hero buyer, bool withoutItemCost) => 30 + 40 * troop.Tier;
    }

    public class ClanFinanceModel : GameModel
    {
        /// <summary>The owner takes a tenth of the caravan's trade gold.</summary>
        public virtual int CalculateOwnerIncomeFromCaravan(MobileParty caravan) => caravan.PartyTradeGold / 10;
    }

    public class MobilePartyFoodConsumptionModel : GameModel
    {
        /// <summary>One food a day for each ten men, and for each twenty prisoners; negative, as it is eaten.</summary>
        public virtual ExplainedNumber CalculateDailyFoodConsumptionf(MobileParty party, bool includeDescription)
            => new ExplainedNumber(-(party.MemberRoster.TotalManCount / 10f + party.PrisonRoster.TotalManCount / 20f));
    }

    public class AgeModel : GameModel
    {
        public virtual int HeroComesOfAge => 18;
    }

    /// <summary>A number with its parts: the adds are summed, then the factors multiply that sum by one plus their total.</summary>
    public struct ExplainedNumber
    {
        private float added, factor;
        private List<(string, float)> lines;

        public ExplainedNumber(float baseNumber = 0f, bool includeDescriptions = false, TextObject baseText = null)
        {
            BaseNumber = baseNumber;
            added = factor = 0f;
            lines = new List<(string, float)> { (baseText?.ToString() ?? "Base", baseNumber) };
        }

        public float BaseNumber { get; }
        public float ResultNumber => (BaseNumber + added) * (1f + factor);
        public IReadOnlyList<(string Name, float Value)> Lines => lines;

        public void Add(float value, TextObject description = null, TextObject variable = null)
        {
            added += value;
            lines.Add((description?.ToString(), value));
        }

        public void AddFactor(float value, TextObject description = null)
        {
            factor += value;
            lines.Add((description?.ToString() + " (factor)", value));
        }
    }

    /// <summary>
    /// Holds the game's default models and behaviours at campaign start, and the dialog lines and
    /// menus that behaviours add. The game's part shows lines and runs menus through it.
    /// </summary>
    public class CampaignGameStarter : IGameStarter
    {
        private readonly Dictionary<string, GameMenu> menus = new Dictionary<string, GameMenu>();

        public CampaignGameStarter()
        {
            Models.AddRange(new GameModel[] { new DefaultDisguiseDetectionModel(), new DefaultInventoryCapacityModel(), new DefaultPartySizeLimitModel(),
                new PartyWageModel(), new ClanFinanceModel(), new MobilePartyFoodConsumptionModel(), new AgeModel() });
            CampaignBehaviors.AddRange(new CampaignBehaviorBase[] { new GarrisonTroopsCampaignBehavior(), new CompanionGrievanceBehavior(), new HeroCreationCampaignBehavior() });
            AddGameMenu("hideout_place", "You are at the hideout.", null, Overlay.GameOverlays.MenuOverlayType.None);
        }

        public List<GameModel> Models { get; } = new List<GameModel>();
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new List<CampaignBehaviorBase>();
        public List<ConversationSentence> Sentences { get; } = new List<ConversationSentence>();

        public void AddBehavior(CampaignBehaviorBase behavior) => CampaignBehaviors.Add(behavior);

        /// <summary>
        /// The clickable condition and persuasion delegate are dropped in this stub; in the game
        /// the clickable condition can show a player line yet keep it from being chosen.
        /// </summary>
        public ConversationSentence AddPlayerLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate conditionDelegate,
            ConversationSentence.OnConsequenceDelegate consequenceDelegate, int priority = 100, object clickableConditionDelegate = null, object persuasionOptionDelegate = null)
            => AddLine(true, id, inputToken, outputToken, text, conditionDelegate, consequenceDelegate, priority);

        public ConversationSentence AddDialogLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate conditionDelegate,
            ConversationSentence.OnConsequenceDelegate consequenceDelegate, int priority = 100, object clickableConditionDelegate = null)
            => AddLine(false, id, inputToken, outputToken, text, conditionDelegate, consequenceDelegate, priority);

        private ConversationSentence AddLine(bool isPlayer, string id, string input, string output, string text,
            ConversationSentence.OnConditionDelegate condition, ConversationSentence.OnConsequenceDelegate consequence, int priority)
        {
            var line = new ConversationSentence(id, input, output, text, condition, consequence, priority, isPlayer);
            Sentences.Add(line);
            return line;
        }

        /// <summary>The lines from a token whose condition holds, highest priority first.</summary>
        public List<ConversationSentence> GetLines(string inputToken)
            => Sentences.Where(s => s.InputToken == inputToken && (s.Condition == null || s.Condition())).OrderByDescending(s => s.Priority).ToList();

        /// <summary>Says a line: runs its consequence and gives the token the conversation goes on from.</summary>
        public string Choose(ConversationSentence line)
        {
            line.Consequence?.Invoke();
            return line.OutputToken;
        }

        public void AddGameMenu(string menuId, string menuText, GameMenu.OnInitDelegate initDelegate, Overlay.GameOverlays.MenuOverlayType overlay)
            => menus[menuId] = new GameMenu(menuId, menuText, initDelegate);

        public void AddWaitGameMenu(string idString, string text, GameMenu.OnInitDelegate initDelegate, GameMenuOption.OnConditionDelegate condition,
            GameMenuOption.OnConsequenceDelegate consequence, GameMenu.OnTickDelegate tick, GameMenu.MenuAndOptionType type,
            Overlay.GameOverlays.MenuOverlayType overlay, float targetWaitHours)
            => menus[idString] = new GameMenu(idString, text, initDelegate, condition, consequence, tick, targetWaitHours);

        public void AddGameMenuOption(string menuId, string optionId, string optionText, GameMenuOption.OnConditionDelegate condition,
            GameMenuOption.OnConsequenceDelegate consequence, bool isLeave = false, int index = -1, bool isRepeatable = false)
        {
            List<GameMenuOption> options = GetMenu(menuId).MenuOptions;
            var option = new GameMenuOption(optionId, optionText, condition, consequence, isLeave);
            if (index < 0 || index > options.Count) options.Add(option);
            else options.Insert(index, option);
        }

        public GameMenu GetMenu(string menuId)
        {
            if (!menus.TryGetValue(menuId, out GameMenu menu))
                menus[menuId] = menu = new GameMenu(menuId, "", null);
            return menu;
        }
    }

    public class ConversationSentence
    {
        public delegate bool OnConditionDelegate();
        public delegate void OnConsequenceDelegate();

        public ConversationSentence(string id, string inputToken, string outputToken, string text, OnConditionDelegate condition, OnConsequenceDelegate consequence, int priority, bool isPlayer)
        {
            Id = id; InputToken = inputToken; OutputToken = outputToken; Text = text;
            Condition = condition; Consequence = consequence; Priority = priority; IsPlayer = isPlayer;
        }

        public string Id { get; }
        public string InputToken { get; }
        public string OutputToken { get; }
        public string Text { get; }
        public OnConditionDelegate Condition { get; }
        public OnConsequenceDelegate Consequence { get; }
        public int Priority { get; }
        public bool IsPlayer { get; }
        /// <summary>The text as shown, its variables filled.</summary>
        public override string ToString() => new TextObject(Text).ToString();
    }

    public static class InventoryManager
    {
        public static void OpenScreenAsInventoryOf(PartyBase rightParty, PartyBase leftParty) => Campaign.Current.inventoryScreen = (rightParty, leftParty);
        /// <summary>The two parties of the inventory screen opened last.</summary>
        public static (PartyBase Right, PartyBase Left) OpenedScreen => Campaign.Current.inventoryScreen;
    }

    public static class PlayerEncounter
    {
        /// <summary>The two parties of the encounter in progress, or null.</summary>
        public static (PartyBase Attacker, PartyBase Defender)? Current => Campaign.Current.encounter;
        public static void LeaveSettlement() => Actions.LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);

        public static void Finish(bool forcePlayerOutFromSettlement)
        {
            Campaign.Current.encounter = null;
            if (forcePlayerOutFromSettlement && MobileParty.MainParty.CurrentSettlement != null)
                LeaveSettlement();
        }
    }

    public class JournalLog
    {
        public JournalLog(TextObject text) { Text = text; }
        public TextObject Text { get; }
    }

    public abstract class QuestBase
    {
        protected QuestBase(string questId, Hero questGiver, CampaignTime duration, int rewardGold)
        {
            StringId = questId; QuestGiver = questGiver; QuestDueTime = duration; RewardGold = rewardGold;
        }

        public string StringId { get; }
        public Hero QuestGiver { get; }
        public CampaignTime QuestDueTime { get; }
        public int RewardGold { get; }
        public bool IsOngoing { get; protected set; } = true;
        public List<JournalLog> JournalEntries { get; } = new List<JournalLog>();
        public abstract TextObject Title { get; }
        public abstract bool IsRemainingTimeHidden { get; }
        protected abstract void InitializeQuestOnGameLoad();
        protected abstract void SetDialogs();

        protected JournalLog AddLog(TextObject text, bool hideInformation)
        {
            var log = new JournalLog(text);
            JournalEntries.Add(log);
            return log;
        }
    }

    public class QuestManager
    {
        public List<QuestBase> Quests { get; } = new List<QuestBase>();
    }

    public abstract class TournamentGame
    {
        public enum QualificationMode { TeamScore, IndividualScore }

        protected TournamentGame(Town town, ItemObject prize) { Town = town; Prize = prize; }
        public Town Town { get; }
        public ItemObject Prize { get; }
        public QualificationMode Mode { get; protected set; }
        public bool IsPlayerParticipating { get; private set; }
        public abstract TextObject GetMenuText();
        public abstract void OpenMission(Settlement settlement, bool isPlayerParticipating);
        public abstract int MaxTeamSize { get; }
        public abstract int MaxTeamNumberPerMatch { get; }
        public void PrepareForTournamentGame(bool isPlayerParticipating) => IsPlayerParticipating = isPlayerParticipating;
    }

    public class TournamentManager
    {
        public List<TournamentGame> Tournaments { get; } = new List<TournamentGame>();
        public (Type, Settlement) PlayerJoined { get; private set; }
        public void AddTournament(TournamentGame game) => Tournaments.Add(game);
        public void OnPlayerJoinTournament(Type gameType, Settlement settlement) => PlayerJoined = (gameType, settlement);
    }

    public class LocationComplex
    {
        public static LocationComplex Current { get; } = new LocationComplex();
        public string GetScene(string locationId, int upgradeLevel) => locationId + "_" + upgradeLevel;
    }
}

namespace TaleWorlds.CampaignSystem.SandBox
{
    /// <summary>Plain stand-in: the game's mission (3D battle) side is not rebuilt; nothing sets a mission manager.</summary>
    public class SandBoxManager
    {
        public static SandBoxManager Instance { get; } = new SandBoxManager();
        public ISandBoxMissionManager SandBoxMissionManager { get; set; }
    }

    public interface ISandBoxMissionManager
    {
        void OpenTournamentFightMission(string scene, TournamentGame tournamentGame, Settlement settlement, CultureObject culture, bool isPlayerParticipating);
    }
}
