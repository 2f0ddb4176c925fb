/*
 * Keeps a list of ProgressionData assets and looks one up by its Unity asset name, falling back to
 * the first entry when no name matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "ProgressionDatabase", menuName = "Database/ProgressionDatabase")]

    public class ProgressionDatabase : ScriptableObject
    {
        public List<ProgressionData> progressionDatas;

        public ProgressionData GetProgressionData(string progressionData)
        {
            for (int i = 0; i < progressionDatas.Count; i++)
            {
                // Names are compared exactly and case-sensitively, and the first match in list
                // order wins.
                if (progressionDatas[i].name == progressionData)
                {
                    return progressionDatas[i];
                }
            }
            // With an empty list, this logs an error and returns null.
            if (progressionDatas.Count > 0)
            {
                return progressionDatas[0];
            }
            JALNERIA.LogError("No Progression Data in database");
            return null;
        }
    }
}
