/*
 * Helpers for hero lifecycle. UCCreateNewWanderer, which UCWanderers calls, makes a special hero
 * from a template at a chosen age. It derives skills from the template's traits, gives every
 * armor, horse and weapon item in both equipment sets the companion modifiers, and then sets the
 * hero Active. RemoveHero detaches a hero from its notable settlement, clan and party, then
 * unregisters it from the game's object manager.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using MountAndBlade.CampaignBehaviors;

namespace UsefullCompanions.Utils
{
    ///<summary> Methods for dealing with hero lifecycle. </summary>
    class UCHeroManip
    {
        /**
         * Manipulations with hero's object to make him a planet dust.
         */
        public static bool RemoveHero(Hero h)
        {
            // References are cleared before unregistering. The method returns true on every path
            // that completes.
            h.StayingInSettlementOfNotable = null;
            h.Clan = null;
            if (h.PartyBelongedTo != null)
                h.PartyBelongedTo.MemberRoster.RemoveTroop(h.CharacterObject);
            Game.Current.ObjectManager.UnregisterObject(h);

            return true;
        }

        /**
         * Create new wanderer, based on the given template.
         * Used to replenish amount of spawnable companions and make some starting settlements more alive.
         */
        public static Hero UCCreateNewWanderer(Settlement spawnSettlement, CharacterObject template = null)
        {
            int age;
            // A template younger than coming-of-age + 5 gets an age from coming-of-age + 5 plus
            // 0..26; with coming of age at 18 that gives 23..49. An older template gets its own
            // age plus 0..9.
            if (template.Age < Campaign.Current.Models.AgeModel.HeroComesOfAge + 5)
                age = Campaign.Current.Models.AgeModel.HeroComesOfAge + 5 + MBRandom.RandomInt(27);
            else
                age = (int)(template.Age + MBRandom.RandomInt(10));

            Hero wanderer = HeroCreator.CreateSpecialHero(template, spawnSettlement, null, null, age);

            // Skills come from the template's traits through the campaign's hero-creation
            // behaviour.
            Campaign.Current.GetCampaignBehavior<IHeroCreationCampaignBehavior>().DeriveSkillsFromTraits(wanderer, template);

            // Both the battle and the civilian sets are adjusted, so a companion's civilian gear
            // also gets the modifiers.
            AdjustEquipmentImp(wanderer.BattleEquipment);
            AdjustEquipmentImp(wanderer.CivilianEquipment);

            wanderer.ChangeState(Hero.CharacterStates.Active);

            return wanderer;
        }

        private static void AdjustEquipmentImp(Equipment equipment)
        {
            // The three modifiers are looked up by id on every call.
            ItemModifier excellent_modifier_armor = MBObjectManager.Instance.GetObject<ItemModifier>("companion_armor");
            ItemModifier excellent_modifier_weapon = MBObjectManager.Instance.GetObject<ItemModifier>("companion_weapon");
            ItemModifier excellent_modifier_horse = MBObjectManager.Instance.GetObject<ItemModifier>("companion_horse");

            // Checks slots 0..11 and skips empty ones. Armor is tested before horse and horse
            // before weapon, so an item with several components gets the first matching modifier.
            for (int i = 0; i < 12; i++)
            {
                // equipment[i] is read into a local, and a new element is written back whenever
                // the modifier changes.
                EquipmentElement equipmentElement = equipment[i];
                if (equipmentElement.Item != null)
                {
                    if (equipmentElement.Item.ArmorComponent != null)
                    {
                        equipment[i] = new EquipmentElement(equipmentElement.Item, excellent_modifier_armor);
                    }
                    else if (equipmentElement.Item.HorseComponent != null)
                    {
                        equipment[i] = new EquipmentElement(equipmentElement.Item, excellent_modifier_horse);
                    }
                    else if (equipmentElement.Item.WeaponComponent != null)
                    {
                        equipment[i] = new EquipmentElement(equipmentElement.Item, excellent_modifier_weapon);
                    }
                }
            }
        }

        public static Hero RebuildHero(Hero bugged)
        {
            return null;
        }
    }
}
