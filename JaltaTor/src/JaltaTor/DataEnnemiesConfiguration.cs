/*
 * Creatable asset holding an inspector-edited enemy list; Enemies returns that same list instance,
 * so edits made through it change the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
[CreateAssetMenu(fileName = "Data", menuName = "Data/EnnemyConfiguration", order = 1)]
public class DataEnnemiesConfiguration : ScriptableObject
{
    public List<ConfiguredEnemy> Enemies
    {
        get => _enemies;
    }

    [SerializeField]
    private List<ConfiguredEnemy> _enemies = new List<ConfiguredEnemy>();
}
}
