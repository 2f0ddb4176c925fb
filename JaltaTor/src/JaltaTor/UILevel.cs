/*
 * Level panel that, on each Show, refreshes its text with TerrainGround's last parameters string
 * or hides the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor
{
    public class UILevel : UIPanel
    {
        public TextMeshProUGUI text;

        public override void Show()
        {
            base.Show();

            // The terrain parameter readout is visible only while JALNERIA.IsDebug is set.
            if(JALNERIA.IsDebug)
            {
                text.gameObject.SetActive(true);
                text.text = Singleton<Terrain.Ground.TerrainGround>.Instance.GetLastParametersString();
            }
            else
                text.gameObject.SetActive(false);
        }
    }
}
