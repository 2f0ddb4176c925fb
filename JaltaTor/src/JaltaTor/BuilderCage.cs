/*
 * Exposes an inspector-assigned cage animator, cage skinned mesh, menu animal animation controller
 * and lock anchor transform through read-only properties, so other code can read them but never
 * reassign them.
 */
using UnityEngine;

namespace JaltaTor
{
    public class BuilderCage : MonoBehaviour
    {
		[SerializeField] private Animator _cageAnimator;
		[SerializeField] private SkinnedMeshRenderer _cageMesh;
		[SerializeField] private AnimalMenuAnimationControlleur _animalAnimator;
		[SerializeField] private Transform  _lockLocator;

		public Animator						CageAnimator		{ get { return (_cageAnimator); } }
		public SkinnedMeshRenderer			CageMesh			{ get { return (_cageMesh); } }
		public AnimalMenuAnimationControlleur	AnimalAnimator		{ get { return (_animalAnimator); } }
		public Transform					LockLocator			{ get { return (_lockLocator); } }
    }
}
