/*
 * Asset listing the game-scene panel entries that UIGameManager.Init instantiates and registers by
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "UIGameDatabase", menuName = "Data/UI/UIGameDatabase", order = 1)]
    public class UIGameDatabase : ScriptableObject
    {
        [SerializeField]
        public List<DirtyDicoGamePanel> panels;
    }
}
