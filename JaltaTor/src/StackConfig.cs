/*
 * Component exposing a Bounds set in the inspector through a read/write StackBounds property.
 */
using UnityEngine;

public class StackConfig : MonoBehaviour
{
    [SerializeField]
    private Bounds _bounds;

    public Bounds StackBounds
    {
        get => _bounds;
        set => _bounds = value;
    }
}
