/*
 * Keeps an animator's object at its rest rotation around one state: it snaps to identity local
 * rotation on entering and eases back to it over 0.44 seconds on exit.
 */
using UnityEngine;
using DG.Tweening;

public class AnimalResetRotation : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        animator.gameObject.transform.localRotation = Quaternion.identity;
    }
        
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        animator.gameObject.transform.DOLocalRotate(Vector3.zero, 0.44f).SetAutoKill();
    }
}
