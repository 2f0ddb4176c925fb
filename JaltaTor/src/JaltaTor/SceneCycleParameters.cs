/*
 * Asset listing candidate scene cycles, each pairing a scene id with its sound data.
 */
using System.Collections.Generic;
using UnityEngine;


namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/Level/RandomSceneCycle", order = 1)]
    public class SceneCycleParameters : ScriptableObject
    {
        public List<SceneCycleTmp> possibleScene;
    }
}
