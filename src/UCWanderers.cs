/*
 * Keeps the wanderer pool topped up and spread across towns. On a new game or a load it collects
 * wanderer templates that are strong in companion traits or skills, and reads the minimum count
 * from config. Each week it counts wanderers and sorts towns into three groups: towns with no
 * companion candidates are marked for spawning, towns with fewer than two for filling, and crowded
 * towns give up their candidates beyond five. It then creates wanderers until the shortfall is
 * covered and moves the surplus into the underfilled towns.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace UsefullCompanions
{
    internal class UCWanderers : CampaignBehaviorBase
    {
        /// <summary>
        /// UCCreateWanderers picks a random entry from this list for each wanderer it creates.
        /// </summary>
        internal List<CharacterObject> wandererTemplates = new List<CharacterObject>();
        /// <summary>
        /// This is 0 until UCWandererInit reads the configured minimum.
        /// </summary>
        private ushort minwanderers = 0;

        public override void RegisterEvents()
        {
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, UCWandererInit);
            CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, UCWandererInit);
            CampaignEvents.WeeklyTickEvent.AddNonSerializedListener(this, WeeklyTickEvent);
        }

        public override void SyncData(IDataStore dataStore) { }

        private void WeeklyTickEvent()
        {
            UCWandererManagement();
        }

        /**
         * Generate a list of wanderer templates to be used as a base to spawn companions.
         * Include templates that will be the most extreme ones, so any "off" types wanderers will be replaced with more variable ones.
         * (F.e. we don't need hunters without scouting skill and surgeons without medicine skill)
         */
        private void UCWandererInit(CampaignGameStarter game)
        {
            // Only wanderer-occupation templates are kept. A template needs any listed trait above
            // zero, or Scouting, Medicine, Steward or Engineering above 50.
            foreach(CharacterObject w in CharacterObject.Templates.Where(x => x.Occupation == Occupation.Wanderer && x.IsTemplate))
            {
                if (w.GetTraitLevel(DefaultTraits.Surgery) > 0 ||
                    w.GetTraitLevel(DefaultTraits.HillScoutSkills) > 0 ||
                    w.GetTraitLevel(DefaultTraits.DesertScoutSkills) > 0 ||
                    w.GetTraitLevel(DefaultTraits.Manager) > 0 ||
                    w.GetTraitLevel(DefaultTraits.SteppeScoutSkills) > 0 ||
                    w.GetTraitLevel(DefaultTraits.WoodsScoutSkills) > 0 ||
                    w.GetTraitLevel(DefaultTraits.MarshesLore) > 0 ||
                    w.GetTraitLevel(DefaultTraits.Siegecraft) > 0 ||
                    w.GetTraitLevel(DefaultTraits.Politician) > 0 ||
                    w.GetSkillValue(DefaultSkills.Scouting) > 50 ||
                    w.GetSkillValue(DefaultSkills.Medicine) > 50 ||
                    w.GetSkillValue(DefaultSkills.Steward) > 50 ||
                    w.GetSkillValue(DefaultSkills.Engineering) > 50
                   )
                    wandererTemplates.Add(w);
            }

            // UsefullCompanions stores this entry as a ushort with a default of 30, which this
            // cast unboxes.
            minwanderers = (ushort)NoHarmony2.NHLoader.instance.configMod["wanderers_min_spawn"].Item1;
        }

        /// <summary>
        /// This is cleared once the wanderer count reaches the minimum. No code here sets it back
        /// to true.
        /// </summary>
        private bool generatemore = true;
        /// <summary>
        /// While this is true, dead wanderers are left out of the count, so they are replaced.
        /// </summary>
        private bool replacedead = true;

        private void UCWandererManagement()
        {
            // delta is the shortfall: a minimum of 30 with 24 counted wanderers gives 6, and 35
            // counted gives −5.
            int delta = minwanderers - Hero.All.Where(w => w.IsWanderer && !(w.IsDead && replacedead)).Count();
            // Only a negative delta stops generation. A delta of exactly zero keeps it on but
            // creates nothing this week.
            if(generatemore && delta < 0)
                generatemore = false;

            List<Town> townsToSpawnIn = new List<Town>();
            List<Hero> heroesToMove = new List<Hero>();
            List<Settlement> townsToFill = new List<Settlement>();

            foreach (Town t in Town.AllTowns)
            {
                // Counts the town's heroes without a party whose CanBeCompanion is true.
                int companionCount = t.Settlement.HeroesWithoutParty.Where(wdr => wdr.CanBeCompanion).Count();

                // A town with no candidates is queued for spawning while generation is on.
                // Otherwise, a town with fewer than two candidates, including zero, is queued to
                // receive moved heroes.
                if (companionCount < 1 && generatemore) //no companions, spawn some
                    townsToSpawnIn.Add(t);
                else if(companionCount < 2) //less than 2 companions
                    townsToFill.Add(t.Settlement);

                if(companionCount >= 5) //too much
                {
                    // Walks the list from the end and keeps the first five candidates found. Every
                    // earlier candidate is queued to move, so with 7 candidates the two nearest
                    // the front leave.
                    for(int wcount = 0, i = t.Settlement.HeroesWithoutParty.Count - 1; i >= 0; i--)
                    {
                        if (t.Settlement.HeroesWithoutParty[i].CanBeCompanion)
                        {
                            if (wcount >= 5)
                                heroesToMove.Add(t.Settlement.HeroesWithoutParty[i]);
                            else
                                wcount++;
                        }
                    }
                }
            }

            // Spawning runs before moving, so newly created wanderers are never in heroesToMove.
            UCCreateWanderers(townsToSpawnIn, delta);

            MoveWanderers(heroesToMove, townsToFill);
        }

        private void UCCreateWanderers(List<Town> townsToSpawnIn, int delta)
        {
            if (!generatemore)
                return;

            // Shuffling stops the delta cap from always favouring the towns that come first in
            // Town.AllTowns.
            townsToSpawnIn.Shuffle();
            foreach (Town t in townsToSpawnIn) //spawn novice companions
            {
                // With a delta of 3 and 10 empty towns, only 3 of the shuffled towns get a
                // wanderer.
                if (delta <= 0)
                    break;

                CharacterObject template = wandererTemplates.GetRandomElement();
                Hero h = Utils.UCHeroManip.UCCreateNewWanderer(t.Settlement, template);

                // The new hero is placed in the town, and its last-seen information is cached and
                // synced to that town before OnHeroCreated is dispatched.
                EnterSettlementAction.ApplyForCharacterOnly(h, t.Settlement);
                h.CacheLastSeenInformation(t.Settlement, false);
                h.SyncLastSeenInformation();

                CampaignEventDispatcher.Instance.OnHeroCreated(h, false);

                delta--;
            }
        }

        private void MoveWanderers(List<Hero> heroesToMove, List<Settlement> townsToFill)
        {
            // Fills towns from the end of townsToFill, one hero each, taking heroes from the front
            // of heroesToMove. With 3 heroes and 2 towns, one hero stays where it is.
            for(int j = townsToFill.Count - 1; j >= 0 && heroesToMove.Count > 0; j--) //move some wanderers if needed
            {
                // A hero that is still in a settlement leaves it before entering the new one.
                if (heroesToMove[0].CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForCharacterOnly(heroesToMove[0]);
                }

                EnterSettlementAction.ApplyForCharacterOnly(heroesToMove[0], townsToFill[j]);
                heroesToMove.RemoveAt(0);
            }
        }
    }
}
