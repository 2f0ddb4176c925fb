/*
 * Declares a component with no members, so attaching it adds no behaviour.
 */
using DG.Tweening;
using JaltaTor.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JaltaTor
{
    public class O7Debug : MonoBehaviour
    {
    }
}
