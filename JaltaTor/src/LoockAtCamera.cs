/*
 * Animator state behaviour that turns the object about Y to face the main camera's plane on entry
 * and eases it back to zero local rotation on exit.
 */
using UnityEngine;
using DG.Tweening;

public class LoockAtCamera : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        // Rebuilt on each entry, so it uses the camera's position at that moment.
        Plane cameraPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
        animator.gameObject.transform.DOLookAt(cameraPlane.ClosestPointOnPlane(animator.gameObject.transform.position), 0.44f, AxisConstraint.Y).SetAutoKill();
    }
        
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        animator.gameObject.transform.DOLocalRotate(Vector3.zero, 0.44f).SetAutoKill();
    }
}
