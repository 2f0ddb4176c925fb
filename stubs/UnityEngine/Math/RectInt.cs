// Stand-in for the Unity engine's RectInt, written for this project.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RectInt
    {
        public int x, y, width, height;

        public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public override string ToString() => $"(x:{x}, y:{y}, width:{width}, height:{height})";
    }
}
