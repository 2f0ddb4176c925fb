/*
 * Asset of on/off switches for gameplay features, each defaulting to true; TutoGameplayRule
 * extends it with tutorial settings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/Gameplay/GameplayRules", order = 1)]
public class GameplayRules : ScriptableObject
{
    public bool CanSkipIntro = true;
    public bool CanGetToken = true;
    public bool CanIncDaily = true;
    public bool CanGetBoxes = true;
    public bool CanTap = true;
}
