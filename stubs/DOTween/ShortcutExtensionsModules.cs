// Stand-in for DOTween, written for this project: the shortcut tweens the game starts on materials, UI
// parts, 2D bodies and texts, made as the transform shortcuts are (ShortcutExtensions.cs).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensionsMaterial
	{
		public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
			=> ShortcutExtensions.Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
			=> DOTween.Add(new TweenerCore<Color, Color, ColorOptions>(() => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped), target);
	}

	public static class DOTweenModuleUI
	{
		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOFade(this Image target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

		/// <summary>
		/// Here the snapping argument is ignored, as it is in DOAnchorPosY, DOValue and DOJump
		/// below; DOTween rounds the tweened values to whole numbers when it is true.
		/// </summary>
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
			=> DOTween.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, p => target.anchoredPosition = p,
				endValue, duration, Vector2.LerpUnclamped), target);

		public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
			=> ShortcutExtensions.Float(target, () => target.value, v => target.value = v, endValue, duration);
	}

	public static class DOTweenModulePhysics2D
	{
		/// <summary>
		/// This stub returns one tweener that adds the jump arc to a straight move, while DOTween
		/// builds a Sequence for this call.
		/// </summary>
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOJump(this Rigidbody2D target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
			=> DOTween.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.position, p => target.position = p, endValue, duration,
				(a, b, t) => Vector2.LerpUnclamped(a, b, t) + Vector2.up * ShortcutExtensions.JumpArc(t, jumpPower, numJumps)), target);
	}


	public static class ShortcutExtensionsTMPText
	{
		public static TweenerCore<float, float, FloatOptions> DOFade(this TMP_Text target, float endValue, float duration)
			=> ShortcutExtensions.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
	}
}
