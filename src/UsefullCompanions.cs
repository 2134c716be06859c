/*
 * Mod entry point built on the NoHarmony loader. NoHarmonyInit registers each config entry as a
 * default value, a localized description and a boolean flag, and sets the log and config file
 * names. It also publishes this loader as NHLoader.instance, through which UCWanderers reads its
 * config. NoHarmonyLoad reads keys that Init added and uses them to choose which models and
 * behaviours to replace, remove or add.
 */
using System.Linq;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using NoHarmony2;
using UsefullCompanions.Behaviors;
using UsefullCompanions.Dialogues;
using UsefullCompanions.Quests;
using UsefullCompanions.Utils;
using UsefullCompanions.Tournaments;

namespace UsefullCompanions
{
    public class UsefullCompanions : NHLoader
    {
        /// <summary>
        /// These switches are fixed in code, not read from config: as set, UCDialogues is added and
        /// UCSterilityQuest is not.
        /// </summary>
        private bool dialogues = true;
        private bool quests = false;

        public override void NoHarmonyInit()
        {
            configMod.Add("wanderers_management", (true, "{=UCCmv001}Enable wanderer management and increased spawn.", true));
            // The value is stored as a ushort because UCWanderers casts Item1 back to ushort.
            configMod.Add("wanderers_min_spawn", ((ushort)30, "{=UCCmv002}How many wanderers should be in game after the first week.", false));
            configMod.Add("caravanXP_to_player", (false, "{=UCCmv003}Gives some trade XP to player for caravan profit made?", false));
            configMod.Add("hideout_lure", (true, "{=UCCmv006}Enable the option to lure bandits out of their hideout.", true));
            configMod.Add("remove_auto_give_troops", (false, "{=UCCmv004}Should companions party be prevented to give troops to allied garrisons?", true));
            configMod.Add("disable_companion_complains", (false, "{=UCCmv005}Disable complains from companions and wanderers?", true));
            configMod.Add("UC_inventory_model", (true, "{=UCCmv007}Enable UC inventory size model.", true));
            configMod.Add("UC_party_size_model", (true, "{=UCCmv008}Enable UC party size model.", true));

            NHFiles.logFile = "UCNoHarmony.txt";
            NHFiles.confDir = "UsefullCompanions";
            NHFiles.localized = true;
            NHFiles.logDateFormat = "dd/MM/yy HH:mm:ss.fff";
            NHLoader.instance = this;
        }
        public override void NoHarmonyLoad()
        {
            // The disguise model always replaces the default. The inventory and party-size models
            // replace theirs only when their config switches are true.
            ReplaceModel<UCDisguiseDetectionModel, DefaultDisguiseDetectionModel>(TaskMode.Add);
            if ((bool)configMod["UC_inventory_model"].Item1)
                ReplaceModel<UCInventoryCapacityModel, DefaultInventoryCapacityModel>(TaskMode.Add);
            if ((bool)configMod["UC_party_size_model"].Item1)
                ReplaceModel<UCPartySizeLimitModel, DefaultPartySizeLimitModel>(TaskMode.Add);

            // When this switch is true, UCGarrisonTroops takes the place of
            // GarrisonTroopsCampaignBehavior.
            if ((bool)configMod["remove_auto_give_troops"].Item1)
                ReplaceBehavior<UCGarrisonTroops, GarrisonTroopsCampaignBehavior>(TaskMode.Add);

            if ((bool)configMod["disable_companion_complains"].Item1)
                RemoveBehavior<CompanionGrievanceBehavior>();

            // These four behaviours are added whatever the config says.
            AddBehavior<UCMainBehavior>();
            AddBehavior<UCRewards>();
            AddBehavior<UCAIBehavior>();
            AddBehavior<Fixes>();
            if (dialogues)
                AddBehavior<UCDialogues>();

            // UCWanderers is added only when wanderer management is enabled, so its weekly
            // spawning and moving depend on this switch.
            if((bool)configMod["wanderers_management"].Item1)
                AddBehavior<UCWanderers>();

            if (quests)
            {
                AddBehavior<UCSterilityQuest>();
            }
        }
    }
}
