/*
 * While enabled, writes the frame rate to a Text every half second. OnDisable stops the coroutine,
 * so re-enabling never runs two loops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    /// <summary>
    /// FPS displayer.
    /// </summary>
    public class UIFPSDisplay : UIPanel
    {
        private const string _MESSAGE = "< {0} FPS >";

        public Text display_Text = null;

        private void OnEnable()
        {
            StartCoroutine(ShowFPS());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator ShowFPS()
        {
            var wfs = new WaitForSeconds(0.5f);
            while (true)
            {
                // Shows the last frame's rate only, truncated, so a 0.016 s frame shows 62. The
                // unscaled delta ignores time scale, but the half-second wait follows scaled time.
                int lastFramerate = (int)(1f / Time.unscaledDeltaTime);
                display_Text.text = string.Format(_MESSAGE, lastFramerate);
                yield return wfs;
            }
        }
    }
}
