// Replacement of NoHarmony2, the small loader library the add-on builds on. No registry serves it:
// it is written from the add-on's own calls alone. It declares config options, reads overrides from
// a key=value file, and at campaign start installs, replaces and removes models and behaviours.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace NoHarmony2
{
    public enum TaskMode { Add }

    public static class NHFiles
    {
        public static string logFile = "NoHarmony.txt";
        /// <summary>Folder, relative to the working folder, that holds the config file and the log.</summary>
        public static string confDir = "NoHarmony";
        public static bool localized;
        public static string logDateFormat = "yyyy-MM-dd HH:mm:ss";
        public const string configFile = "config.txt";
    }

    public abstract class NHLoader : MBSubModuleBase
    {
        public static NHLoader instance;
        /// <summary>Option name to (value, description, needs restart).</summary>
        public Dictionary<string, (object, string, bool)> configMod = new Dictionary<string, (object, string, bool)>();
        private readonly List<(string, Action<CampaignGameStarter>)> tasks = new List<(string, Action<CampaignGameStarter>)>();

        public abstract void NoHarmonyInit();
        public abstract void NoHarmonyLoad();

        public override void OnSubModuleLoad()
        {
            NoHarmonyInit();
            string file = Path.Combine(NHFiles.confDir, NHFiles.configFile);
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq < 0 || line.TrimStart().StartsWith("#")) continue;
                string key = line.Substring(0, eq).Trim();
                if (!configMod.TryGetValue(key, out var option)) continue;
                option.Item1 = Convert.ChangeType(line.Substring(eq + 1).Trim(), option.Item1.GetType(), CultureInfo.InvariantCulture);
                configMod[key] = option;
            }
        }

        public override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            tasks.Clear();
            NoHarmonyLoad();
            if (!(gameStarterObject is CampaignGameStarter starter)) return;
            foreach (var (name, task) in tasks)
            {
                task(starter);
                Log(name);
            }
        }

        public void ReplaceModel<TNew, TOld>(TaskMode mode) where TNew : TOld, new() where TOld : GameModel
            => tasks.Add(("Replace model " + typeof(TOld).Name + " by " + typeof(TNew).Name, s => Replace<GameModel, TOld>(s.Models, new TNew())));

        public void ReplaceBehavior<TNew, TOld>(TaskMode mode) where TNew : TOld, new() where TOld : CampaignBehaviorBase
            => tasks.Add(("Replace behavior " + typeof(TOld).Name + " by " + typeof(TNew).Name, s => Replace<CampaignBehaviorBase, TOld>(s.CampaignBehaviors, new TNew())));

        public void RemoveBehavior<T>() where T : CampaignBehaviorBase
            => tasks.Add(("Remove behavior " + typeof(T).Name, s => s.CampaignBehaviors.RemoveAll(b => b is T)));

        public void AddBehavior<T>() where T : CampaignBehaviorBase, new()
            => tasks.Add(("Add behavior " + typeof(T).Name, s => s.AddBehavior(new T())));

        /// <summary>Puts the new item in the place of the old one where present, else adds it.</summary>
        private static void Replace<TBase, TOld>(List<TBase> list, TBase item)
        {
            int i = list.FindIndex(x => x is TOld);
            if (i < 0) list.Add(item);
            else list[i] = item;
        }

        private static void Log(string line)
        {
            Directory.CreateDirectory(NHFiles.confDir);
            File.AppendAllText(Path.Combine(NHFiles.confDir, NHFiles.logFile),
                DateTime.Now.ToString(NHFiles.logDateFormat, CultureInfo.InvariantCulture) + " " + line + Environment.NewLine);
        }
    }
}
