/*
 * Adds no members; it gives enemies a distinct asset type and create-menu entry.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "DataEnemy", menuName = "Data/PlayableCharacter/Enemy", order = 1)]
    public class DataEnemy : DataPlayableCharacter
    {
        
    }   
}
