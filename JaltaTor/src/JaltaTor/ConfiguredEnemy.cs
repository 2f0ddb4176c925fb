/*
 * Serializable entry pairing an enemy id with its brain and tap behaviour data.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class ConfiguredEnemy
    {
        [SerializeField]
        public string enemy_id;
        [SerializeField]
        public DataBrain brain;
        [SerializeField]
        public TapBehavior tap;
    }
}
