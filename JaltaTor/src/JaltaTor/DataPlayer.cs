/*
 * Adds no members; it gives player characters a distinct asset type and create-menu entry.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor {
    [CreateAssetMenu(fileName = "DataCharacter", menuName = "Data/PlayableCharacter/Tomsfriend", order = 1)]
    public class DataPlayer : DataPlayableCharacter
    {
        
    }
}
