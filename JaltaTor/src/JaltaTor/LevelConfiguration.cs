/*
 * Abstract asset base giving every level type shared gameplay rules and a battle-completion event;
 * only subclasses can become assets.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor
{
    public  abstract class LevelConfiguration : ScriptableObject
    {
        [Header("Gameplay")]
        public GameplayRules gameplayRules;
        public BattleCompletionEvent battleCompletion;
    }
}
