/*
 * Serializable data classes for the display-obstruction JSON that JALNERIA.GetNotchInfo parses
 * with JsonUtility. The private fields are what JsonUtility fills, so their names must match the
 * JSON keys; the properties only expose them read-only. Each Obstruction is a rectangle in pixels
 * with a transparency flag, and the info class adds an orientation string that defaults to empty.
 */
using System;
using System.Collections.Generic;
using JaltaTor.Shop;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class Obstruction
    {
        public int Y
        {
            get => y;
        }

        public bool Transparent
        {
            get => transparent;
        }

        public int X
        {
            get => x;
        }

        public int Width
        {
            get => width;
        }

        public int Height
        {
            get => height;
        }

        [SerializeField]
        private int y;
        [SerializeField]
        private bool transparent;
        [SerializeField]
        private int x;
        [SerializeField]
        private int width;
        [SerializeField]
        private int height;
    }

    [Serializable]
    public class O7NotchInfo
    {
        public List<Obstruction> Obstructions
        {
            get => obstructions;
        }

        public string Orientation
        {
            get => orientation;
        }

        [SerializeField]
        private List<Obstruction> obstructions;
        [SerializeField]
        private string orientation = "";
    }
}
