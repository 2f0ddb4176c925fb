/*
 * Empty component that can only be added to an object that also has a Button.
 */
using UnityEngine.UI;
using UnityEngine;

namespace JaltaTor
{
    [RequireComponent(typeof(Button))]
    public class ButtonEscapeHandler : MonoBehaviour
    {
    }
}
