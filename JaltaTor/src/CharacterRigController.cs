// Manage specific animation for the characters.
//
// This class is used to customize the animation of the characters. The eyes uses a texture on a quad and the ears will not be shown if they are hidden.
using UnityEngine;

public sealed class CharacterRigController : MonoBehaviour
{
	public Transform leftCustomDataJoint;
	public Transform rightCustomDataJoint;

	public Renderer LeftEyeRenderer;
	public Renderer RightEyeRenderer;

	public bool sholdHideLeftEars;
	public Transform leftEarDataJoint;
	public bool sholdHideRightEars;
	public Transform rightEarDataJoint;
	
	private void Update()
	{
		// The custom data joint position is multiplied by 100 to convert the value to a texture offset value. If the eyes are not moving check the left or right custom data joint references.
		if (LeftEyeRenderer != null)
		{
			// The X offset is negated, so moving the joint right moves the texture left. 0.01
			// units of movement gives an offset of 1.
			Vector3 pos = leftCustomDataJoint.localPosition;
			LeftEyeRenderer.material.mainTextureOffset = new Vector2(pos.x * -100, pos.y * 100);
			// Both eyes take their texture scale from the right joint.
			LeftEyeRenderer.material.mainTextureScale = rightCustomDataJoint.localScale;
		}
		if (RightEyeRenderer != null)
		{
			Vector3 pos = rightCustomDataJoint.localPosition;
			RightEyeRenderer.material.mainTextureOffset = new Vector2((pos * -100).x, (pos * 100).y);
			RightEyeRenderer.material.mainTextureScale = rightCustomDataJoint.localScale;
		}
	}

	/// <summary>
	/// Runs in LateUpdate so the zero scale wins over any scale the animation set this frame.
	/// </summary>
	private void LateUpdate()
	{
		// Reset the ears scale in local to 0 to make them disappear.
		if (sholdHideLeftEars == true)
		{
			leftEarDataJoint.localScale = Vector3.zero;
		}
		if (sholdHideRightEars == true)
		{
			rightEarDataJoint.localScale = Vector3.zero;
		}
	}
}
