/*
 * Animator state behaviour that raises layer 3 on entering its state and, when the state ends,
 * fires for either an enemy or the player.
 */
using System;
using DG.Tweening;
using UnityEngine;
using JaltaTor;
using Object = UnityEngine.Object;

public class ChangeFireState : StateMachineBehaviour
{
    private PlayableInstance _playableInstance;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Cached on first entry and reused here and in OnStateExit.
        if (_playableInstance == null)
        {
            _playableInstance = animator.GetComponentInParent<PlayableInstance>();
        }
        
        // Launchers switch layer 3 on at once, while other weapons ease it in over one and a half times
        // the state length.
        if (_playableInstance.weaponTypeUsed == EWeaponTypeUsed.launcher)
        {
            animator.SetLayerWeight(3, 1);

            return;
        }
            
        // Example: a 0.8 second state gives a 1.2 second InExpo tween from the current weight up
        // to 1.
        DOTween.To(() => animator.GetLayerWeight(3), x => animator.SetLayerWeight(3, x), 1,
            stateInfo.length * 1.5f).SetEase(Ease.InExpo).SetAutoKill(true).Play();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The origin is set before either Fire call so the shot uses it.
        _playableInstance.SetProjectileOrigin();
        
        if (_playableInstance is Enemy)
        {
            ((Enemy) _playableInstance).Fire();

            return;
        }

        PlayerController.Instance.Fire();
    }
}
