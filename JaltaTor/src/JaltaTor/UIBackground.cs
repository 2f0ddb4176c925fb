/*
 * Fades a background panel's canvas group and a mesh material's _Alpha together. Each fade lasts
 * for the share of FadeTime still left to cover.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
	public class UIBackground : UIPanel
	{
		#region Protected Methods

		protected override void Awake()
		{
			base.Awake();
			// Renderer.material gives this renderer its own material instance, so changing _Alpha
			// doesn't affect other objects using it.
			_meshMaterial = _mesh.GetComponent<Renderer>().material;
			_meshMaterial.SetFloat("_Alpha", 0);
			_mesh.transform.localScale = Vector3.one * Singleton<ScreenInformation>.Instance.WorldToUIUnit(1.15f);
		}

		protected override Tween ShowTween
		{
			get
			{
				// Scales the duration by the alpha still to gain. For example, alpha 0.4 with
				// FadeTime 0.5 gives 0.3 seconds. Both tweens are inserted at time 0 and run in
				// parallel.
				float duration = (1 - _canvasGroup.alpha)*FadeTime;
				Sequence sequence = DOTween.Sequence();
				sequence.Insert(0,
					_canvasGroup.DOFade(1, duration).SetEase(Ease.Linear)
				);
				sequence.Insert(0f,
					_meshMaterial.DOFloat(1, "_Alpha", duration).SetEase(Ease.Linear)
				);
				return sequence;
			}
		}

		protected override Tween HideTween
		{
			get
			{
				// Uses the current alpha, so hiding a half-visible panel takes half of FadeTime.
				float duration = _canvasGroup.alpha * FadeTime;
				Sequence sequence = DOTween.Sequence();
				sequence.Insert(0, 
					_canvasGroup.DOFade(0, duration).SetEase(Ease.Linear)
				);
				sequence.Insert(0f,
					_meshMaterial.DOFloat(0, "_Alpha", duration).SetEase(Ease.Linear)
				);
				return sequence;
			}
		}
		#endregion

		#region Private Methods

		[SerializeField]
		private GameObject _mesh;

		private Material _meshMaterial;
		#endregion
	}
}
