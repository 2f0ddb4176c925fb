using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Voice bank of a character's animal; all content comes from VoicesSfx.
    /// </summary>
    [CreateAssetMenu(fileName = "AnimalVoicesSfx", menuName = "Data/Sound/AnimalVoicesSfx", order = 0)]
    public class AnimalVoicesSfx : VoicesSfx
    {

    }
}
