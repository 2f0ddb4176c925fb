/*
 * Boss form of the enemy data asset, adding a pre-shoot behaviour and a tap behaviour on top of
 * DataEnemy.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/PlayableCharacter/Boss", order = 1)]
    public class DataBoss : DataEnemy
    {
        [SerializeField] private BossBehavior _preShootBehavior;
        [SerializeField] private TapBehavior _tapBossBehavior;

        public BossBehavior PreShootBehavior => _preShootBehavior;
        public TapBehavior TapBossBehavior => _tapBossBehavior;
    }
}
