/*
 * Player voice asset that can be created from the Create menu and adds nothing to the VoicesSfx
 * base it inherits.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "PlayerSfx", menuName = "Data/Sound/PlayerSfx", order = 0)]
    public class PlayerSfx : VoicesSfx
    {

    }
}
