/*
 * Stores one set of game tuning values as a Unity asset: shot accuracy adjustments, drop chance
 * increments, per-ad-type limits, in-game coin reward thresholds, builder cost and damage
 * multipliers, and tutorial reminder counts. It holds data only and has no methods.
 * CreateAssetMenu lets designers create several such assets, and ProgressionDatabase picks one of
 * them by asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "ProgressionData", menuName = "Data/ProgressionData")]
    public class ProgressionData : ScriptableObject
    {
        [Tooltip("-5 -> means all raccoons will shoot 5° better >?  ")]
        public int FirstShootAccuracyImprecisionCorrectif;
        
        [Tooltip("+50 -> means all raccoons will try to reajust their previous shoot by random between ( usually 0+50 and brain value+nextvalue here")]
        public int CorrectionPercentageMinAjustement;
        [Tooltip("-50 -> means all raccoons will try to reajust their previous shoot by random between ( usually 0+previous value here and brain value -50) ")]
        public int CorrectionPercentageMaxAjustement;
        [Tooltip("-5 -> means all raccoons will ajust their shoot by : brain value - 5 clamp to zero")]
        public int ImprecisionCorrectif;
        
        [Header("Increantal Chance")]
        [Tooltip("0 mean that you will not have aditional chance of dropping box")]
        [Range(0,1)]
        public float BoxChanceIncrement;
        [Tooltip("0 mean that you will not have aditional chance of dropping token")]
        [Range(0,1)]
        public float TokenChanceIncrement;

        [Header("Ads Limitation")]
        [Tooltip("the list of rewards add limitation. Don't put duplicate in this! Also a ads type isn't present in there it will no be restricted")]
        public List<AdsLimitation> adsLimitations;
        
        [Header("Economy - Ingame")]
        [Range(0,1)]
        public float thresholdExceptional = 0.75f;
        [Range(0,1)]
        public float thresholdGood = 0.5f;
        public float coinAjustement = 3f;
        public float mulitplierExceptional = 2f;
        public float multiplierGood = 1.5f;
        
        
        [Header("Economy - Builder")]
        public float overallCoinCostMultiplier = 1f;
        public float overallKeyCostMultiplier = 1f;
        
        [Header("Difficulty - Damage")]
        public float overallPlayerDamageMultiplier = 1f;
        public float overallRaccoonDamageMultiplier = 1f;
        public float overallKnockbackPowerMultiplier = 1f;
        
        [Header("AI")]
        [Tooltip("2 -> means all raccoons will have 2 times more chances to hit on first shoot")]
        public float FirstShootAccuracyMulitplier = 1f;

        [Header("Tuto Reminder")] 
        public uint MaxConsecutiveShootForTapReminder = 3;
        public uint MaxConsecutiveBattleForScootReminder = 5;
        public uint MaxConsecutiveBattleForScootReminderButWithToken = 3;
    }
}
