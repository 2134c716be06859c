/*
 * Reports whether any ongoing campaign quest has a runtime type name equal to questType.
 */
using System;
using TaleWorlds.CampaignSystem;

namespace UsefullCompanions.Utils
{
    class UCQuestTools
    {
        /**
         * Check if there is active quest of the given type.
         */
        public static bool CheckActiveQuest(string questType)
        {
            foreach (QuestBase quest in Campaign.Current.QuestManager.Quests)
            {
                if (!quest.IsOngoing)
                {
                    continue;
                }

                string questName = quest.GetType().ToString();
                // Nested types print as Outer+Inner, so this keeps the text after the first '+',
                // turning "Ns.Behavior+MyQuest" into "MyQuest". With no '+', IndexOf gives −1 and
                // the full name, namespace included, is compared.
                questName = questName.Substring(questName.IndexOf("+") + 1);

                if (questName == questType)
                    return true;
            }

            return false;
        }
    }
}
