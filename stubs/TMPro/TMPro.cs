// Stand-in for TextMesh Pro, written for this project: texts keep their string and colour;
// the preferred width is worked out from the text's length at half an em per character.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}

	public class TMP_Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public float fontSize { get; set; } = 36f;
		public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
