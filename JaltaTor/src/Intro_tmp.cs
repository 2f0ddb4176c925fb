/*
 * Fades the assigned Image to full opacity over half a second on Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Intro_tmp : MonoBehaviour
{
    public Image autretruc;

    public void Awake()
    {
        autretruc.DOFade(1, 0.5f);
    }
}
