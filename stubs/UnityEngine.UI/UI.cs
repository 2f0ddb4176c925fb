// Stand-in for the Unity engine, written for this project: UnityEngine.UI. Graphics and controls
// keep the state the game sets and reads back; nothing is drawn and no input reaches them here.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		Material _material;
		public Color color { get; set; } = Color.white;
		// With no material of its own a graphic uses a blank default one.
		public Material material { get => _material ?? (_material = new Material((Shader)null)); set => _material = value; }
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
	}

	public class Button : Selectable
	{
		[System.Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		float _value;
		// Kept within the default range [0, 1].
		public float value { get => _value; set => _value = Mathf.Clamp01(value); }
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float matchWidthOrHeight { get; set; }
	}

	// Hits the active graphics under it whose rect (its size in pixels), centred where the
	// main camera sees the graphic, holds the pointer; the last drawn (latest in the hierarchy) first.
	public class GraphicRaycaster : BaseRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			for (int i = graphics.Length - 1; i >= 0; i--)
			{
				Vector2 size = graphics[i].transform is RectTransform rect ? rect.sizeDelta : Vector2.zero;
				Vector3 at = Camera.main != null ? Camera.main.WorldToScreenPoint(graphics[i].transform.position) : graphics[i].transform.position;
				if (graphics[i].isActiveAndEnabled && Mathf.Abs(eventData.position.x - at.x) <= size.x / 2 && Mathf.Abs(eventData.position.y - at.y) <= size.y / 2)
					resultAppendList.Add(new RaycastResult { gameObject = graphics[i].gameObject });
			}
		}
	}

	public class Shadow : UIBehaviour
	{
	}

	public class VerticalLayoutGroup : UIBehaviour
	{
	}
}
