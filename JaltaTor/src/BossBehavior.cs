/*
 * Empty ScriptableObject base from which boss behaviour parameter assets derive.
 */
using UnityEngine;

public abstract class BossBehavior : ScriptableObject
{
    
}
