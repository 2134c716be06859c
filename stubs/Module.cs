// Stand-in of the game: the module loader and the sub-module base class the game creates from SubModule.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        /// <summary>Start-up hook, called once when the game loads the module.</summary>
        public virtual void OnSubModuleLoad() { }
        /// <summary>Called at each campaign start, with the starter that holds the game's models and behaviours.</summary>
        public virtual void OnGameStart(Game game, IGameStarter gameStarterObject) { }
    }

    public static class ModuleLoader
    {
        /// <summary>
        /// Reads a SubModule.xml, loads each DLL it names from binDir, creates the sub-module class it
        /// names and calls its start-up hook, as the game does.
        /// </summary>
        public static List<MBSubModuleBase> LoadSubModules(string subModuleXml, string binDir)
        {
            var modules = new List<MBSubModuleBase>();
            foreach (XElement sub in XDocument.Load(subModuleXml).Root.Element("SubModules").Elements("SubModule"))
            {
                Assembly dll = Assembly.LoadFrom(Path.Combine(binDir, (string)sub.Element("DLLName").Attribute("value")));
                Type type = dll.GetType((string)sub.Element("SubModuleClassType").Attribute("value"), true);
                var module = (MBSubModuleBase)Activator.CreateInstance(type);
                module.OnSubModuleLoad();
                modules.Add(module);
            }
            return modules;
        }
    }
}

namespace TaleWorlds.Core
{
    using TaleWorlds.ObjectSystem;

    public interface IGameStarter { }

    public class Game
    {
        public static Game Current { get; internal set; }
        public MBObjectManager ObjectManager { get; } = new MBObjectManager();
    }
}

namespace TaleWorlds.ObjectSystem
{
    public class MBObjectBase
    {
        public string StringId { get; set; }
    }

    public class MBObjectManager
    {
        private readonly Dictionary<string, MBObjectBase> objects = new Dictionary<string, MBObjectBase>();
        public static MBObjectManager Instance => Game.Current?.ObjectManager;

        public void RegisterObject(MBObjectBase obj)
        {
            objects[obj.GetType().Name + ":" + obj.StringId] = obj;
        }

        public T GetObject<T>(string id) where T : MBObjectBase
        {
            return objects.TryGetValue(typeof(T).Name + ":" + id, out var obj) ? (T)obj : null;
        }

        /// <summary>Forgets the object; a hero also leaves the campaign's hero list.</summary>
        public void UnregisterObject(MBObjectBase obj)
        {
            objects.Remove(obj.GetType().Name + ":" + obj.StringId);
            if (obj is TaleWorlds.CampaignSystem.Hero hero) TaleWorlds.CampaignSystem.Campaign.Current.heroes.Remove(hero);
        }
    }
}
