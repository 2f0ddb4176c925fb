/*
 * Tutorial variant of GameplayRules that adds reward grants and per-mechanic learning and rollback
 * toggles, with a trigger position and timing values for the shoot lesson and a trigger position
 * for the token lesson.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/Tuto/TutoGameplayRules", order = 1)]
public class TutoGameplayRule : GameplayRules
{
    public bool GiveRareBox;
    public bool GiveToken;

    [Header("Gameplay - Tap")]
    public bool RollBackOnTapMiss;
    public bool LearnToTap;

    [Header("Gameplay - Scoot")]
    public bool LearnToScoot;

    [Header("Gameplay - Shoot")]
    public bool RollBackOnMiss;
    public bool LearnToShoot;
    /// <summary>
    /// Same default as TriggerTokenPosition, but each asset can change the two independently.
    /// </summary>
    public Vector2 TriggerPosition = new Vector2(9.5f, 1.75f);
    public float timeLearnToShoot = 5.0f;
    public float secondLearnToShoot = 5.0f;
    public float durationLearnToShoot = 4.0f;

    [Header("Gameplay - Token")]
    public bool LearnToGetToken;
    public bool RollBackOnTokenMiss;
    public Vector2 TriggerTokenPosition = new Vector2(9.5f,1.75f);
}
