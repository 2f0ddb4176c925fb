/*
 * Asset pairing a scene identifier string with the sub-region sound data used for it.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/Level/SceneCycle", order = 1)]
    public class SceneCycleTmp : ScriptableObject
    {
        public SubRegionSfx Sfx;
        public string SceneId;
    }
}
