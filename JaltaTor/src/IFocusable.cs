/*
 * Lets implementers return a 2D point chosen by index, which defaults to 0.
 */
using UnityEngine;

public interface IFocusable
{
    Vector2 GetFocusableElement(int index = 0);
}
