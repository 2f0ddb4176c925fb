using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Asset listing the panel prefabs the menu UI instantiates in Init.
    /// </summary>
    [CreateAssetMenu(fileName = "UIMenuDatabase", menuName = "Data/UI/UIMenuDatabase", order = 1)]
    public class UIMenuDatabase : ScriptableObject
    {
        [SerializeField]
        public List<DirtyDicoMenuPanel> panels;
    }
}
