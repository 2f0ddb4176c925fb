/*
 * Serializable pair that links an EGamePanelID to a Unity GameObject panel.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public struct DirtyDicoGamePanel
    {
        public EGamePanelID id;
        public GameObject panel;
    }

}
