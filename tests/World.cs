using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UsefullCompanions.Tests
{
    /// <summary>
    /// A small world in a new campaign: the player's clan and party, a town of the player's clan with
    /// a market, and an AI clan with a lord. Start loads the module as the game does and starts the campaign.
    /// </summary>
    internal class World
    {
        public readonly Campaign Campaign = new Campaign();
        public readonly CultureObject Culture = new CultureObject("empire");
        public readonly Clan PlayerClan = new Clan("Player clan");
        public readonly Hero Player;
        public readonly MobileParty MainParty;
        public readonly Settlement Town;
        public readonly Clan AiClan = new Clan("AI clan");
        public readonly Hero Lord;
        public List<MBSubModuleBase> Modules;

        public World()
        {
            Player = NewHero("Player", PlayerClan);
            Player.Gold = 10000;
            Hero.MainHero = PlayerClan.Leader = Player;
            MainParty = new MobileParty("Player's party", Player);
            Town = new Settlement("Town", Culture) { OwnerClan = PlayerClan };
            new Town(Town);
            Lord = NewHero("Lord", AiClan);
            AiClan.Leader = Lord;
        }

        public Hero NewHero(string name, Clan clan, params (SkillObject, int)[] skills)
        {
            var hero = new Hero(name) { Clan = clan, Culture = Culture };
            foreach (var (skill, value) in skills) hero.SetSkillValue(skill, value);
            return hero;
        }

        /// <summary>A companion of the clan, in the party when one is given.</summary>
        public Hero Companion(string name, Clan clan, MobileParty party, params (SkillObject, int)[] skills)
        {
            Hero hero = NewHero(name, null, skills);
            AddCompanionAction.Apply(clan, hero);
            hero.HasMet = clan == PlayerClan;
            party?.AddElementToMemberRoster(hero.CharacterObject, 1);
            return hero;
        }

        public CharacterObject Troop(string id, int tier, Occupation occupation = Occupation.Soldier) => new CharacterObject(id, occupation, Culture, tier);

        /// <summary>Loads the module with these config lines in its config file, then starts the campaign.</summary>
        public World Start(params string[] config)
        {
            Modules = LoadModule(config);
            Campaign.Start(Modules);
            return this;
        }

        public static List<MBSubModuleBase> LoadModule(params string[] config)
        {
            string file = Path.Combine("UsefullCompanions", "config.txt");
            Directory.CreateDirectory("UsefullCompanions");
            File.WriteAllLines(file, config);
            try { return ModuleLoader.LoadSubModules(Path.Combine(AppContext.BaseDirectory, "SubModule.xml"), AppContext.BaseDirectory); }
            finally { File.Delete(file); }
        }

        public static string[] Names<T>(IEnumerable<T> items) => items.Select(i => i.GetType().Name).ToArray();
    }
}
