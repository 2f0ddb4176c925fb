/*
 * Serializable pair that links an EMenuPanelID to a Unity GameObject panel.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public struct DirtyDicoMenuPanel
    {
        public EMenuPanelID id;
        public GameObject panel;
    }

}
