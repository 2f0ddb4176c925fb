/*
 * Scales a Canvas for the current screen, fits its first child panel to the device's safe area,
 * and converts world positions and sizes into canvas units. On singleton awake it sets the
 * CanvasScaler to match height fully, using a reference height chosen from the aspect ratio. It
 * mirrors these settings onto the optional popup canvas, then lays out the safe area. Update
 * redoes that layout only when the orientation changes. WorldToScreenPoint subtracts the shift
 * stored by the safe-area pass, so it relies on that pass having run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
    /// <summary>
    /// Resize UI according to screen ratio.
    /// </summary>
    [RequireComponent(typeof(CanvasScaler))]
    public class ScreenInformation : Singleton<ScreenInformation>
    {
        #region Fields

        private const float Match = 1f;
        private const float _RATIO_MIN = 4f / 3f;
        private const float _RATIO_MAX = 16f / 9f;
        private readonly Vector2 _referenceResolution = new Vector2(2688f, 1512f);
        private Vector2 _baseReferenceResolution;
        private CanvasScaler _cs;

        /// <summary>
        /// Optional second scaler that receives the same match, reference resolution and safe-area
        /// anchors as the main one.
        /// </summary>
        public CanvasScaler _popuCanvas = null;

        #region Safe Area

        private Vector2 _canvasShiftValue;
        private ScreenOrientation _screenOrientation;

        #endregion

        #endregion

        #region Properties

        public static float Ratio => (float)Screen.width / Screen.height;

        /// <summary>
        /// Width of real Canvas.
        /// </summary>
        public float CanvasRealWidth
        {
            // With match 1, as set in SingletonAwake, the first term is 0 and the width is the
            // aspect ratio times the reference height. For example, a 2:1 screen with no borders
            // gives 2 × 1512 = 3024.
            get
            {
                var a = _cs.referenceResolution.x * (1f - _cs.matchWidthOrHeight);
                var b = (float)Screen.width / Screen.height * _cs.referenceResolution.y * _cs.matchWidthOrHeight;
                return a + b;
            }
        }

        /// <summary>
        /// Height of real Canvas.
        /// </summary>
        public float CanvasRealHeight
        {
            get
            {
                var a = _cs.referenceResolution.y * _cs.matchWidthOrHeight;
                var b = (float)Screen.height / Screen.width * _cs.referenceResolution.x * (1f - _cs.matchWidthOrHeight);
                return a + b;
            }
        }

        #endregion

        /// <summary>
        /// Singleton awake method.
        /// </summary>
        protected override void SingletonAwake()
        {
            _cs = GetComponent<CanvasScaler>();
            Check.IsTrue(_cs != null);
            // InverseLerp clamps the ratio to 0..1 between 4:3 and 16:9, so the height factor runs
            // from 1.25 down to 1. A 4:3 screen gets 1890, a 14:9 screen gets 1701, and a 16:9 or
            // wider screen gets 1512.
            _baseReferenceResolution = new Vector2(_referenceResolution.x, _referenceResolution.y * Mathf.Lerp(1.25f, 1f, Mathf.InverseLerp(_RATIO_MIN, _RATIO_MAX, Ratio)));
            _cs.matchWidthOrHeight = Match;
            _cs.referenceResolution = _baseReferenceResolution;

            if (_popuCanvas != null)
            {
                _popuCanvas.matchWidthOrHeight = Match;
                _popuCanvas.referenceResolution = _baseReferenceResolution;
            }
            // The orientation must be stored before UpdateSafeArea, because ComputeSafeArea
            // compares it with the notch info.
            _screenOrientation = GetScreenOrientation();
            UpdateSafeArea();
        }

        /// <summary>
        /// Convert world position to UI position.
        /// </summary>
        /// <param name="worldPosition">Target world position.</param>
        /// <returns>Result UI position.</returns>
        public Vector2 WorldToScreenPoint(Vector3 worldPosition)
        {
            // Scales screen pixels to canvas units, then removes the safe-area offset so the point
            // is relative to the safe panel's corner. For example, with shift 0.05 and canvas
            // width 3024, x drops by 151.2.
            var result = (Vector2)Camera.main.WorldToScreenPoint(worldPosition);
            result.x *= CanvasRealWidth / Screen.width;
            result.y *= CanvasRealHeight / Screen.height;
            result.x -= CanvasRealWidth * _canvasShiftValue.x;
            result.y -= CanvasRealHeight * _canvasShiftValue.y;
            return result;
        }

        public float WorldToUIUnit(float worldUnit, bool useReferenceResolution = false)
        {
            // Divides by the canvas scale and multiplies by the main camera's orthographic size.
            // With the flag set, it also multiplies by 1512 over the current reference height,
            // which UpdateSafeArea may have enlarged.
            return worldUnit / _cs.transform.localScale.x * Camera.main.orthographicSize * (useReferenceResolution ? _referenceResolution.y / _cs.referenceResolution.y : 1);
        }

        #region Safe Area

        private void Update()
        {
            var so = GetScreenOrientation();
            if (_screenOrientation != so)
            {
                _screenOrientation = so;
                UpdateSafeArea();
            }
        }

        private void UpdateSafeArea()
        {
            var screen = new RectInt(0, 0, Screen.width, Screen.height);
            var safe = ComputeSafeArea();
            JALNERIA.Log($"Update Safe Area | Orientation: {_screenOrientation} | Safe Area: {safe} | Screen Rect: {screen}");
            // These are fractions of the screen. For example, a 2400 px screen with safe x 100 and
            // width 2200 gives shift 0.0417 and expand 0.9583; these become the panel's anchors,
            // so it covers exactly the safe rect.
            var shiftX = (float)safe.x / screen.width;
            var expandX = (float)(safe.x + safe.width) / screen.width;
            var shiftY = (float)safe.y / screen.height;
            var expandY = (float)(safe.y + safe.height) / screen.height;
            _canvasShiftValue = new Vector2(shiftX, shiftY);
            var expand = new Vector2(expandX, expandY);
            var panel = _cs.transform.GetChild(0);
            if (panel != null)
            {
                panel.GetComponent<RectTransform>().anchorMin = _canvasShiftValue;
                panel.GetComponent<RectTransform>().anchorMax = expand;
            }

            if(_popuCanvas)
            {
                var popuPanel = _popuCanvas.transform.GetChild(0);
                if (popuPanel != null)
                {
                    popuPanel.GetComponent<RectTransform>().anchorMin = _canvasShiftValue;
                    popuPanel.GetComponent<RectTransform>().anchorMax = expand;
                }
            }

            //NOTE: we set solid borders here
            var screenRatioW = (float)screen.width / safe.width;
            var screenRatioH = (float)screen.height / safe.height;
            // Scaling the reference by screen over safe size keeps the safe panel's height at the
            // base reference height in canvas units. In the example above, the width factor is
            // 2400 / 2200 ≈ 1.09.
            var finalReferenceResolution = new Vector2(_baseReferenceResolution.x * screenRatioW, _baseReferenceResolution.y * screenRatioH);
            _cs.referenceResolution = finalReferenceResolution;

            if(_popuCanvas)
            {
                _popuCanvas.referenceResolution = finalReferenceResolution;
            }
        }

        private RectInt ComputeSafeArea()
        {
            // Each obstruction is classed by the screen edge it touches, tested in the order left,
            // right, bottom, top, so it counts only once. Each side keeps the largest width or
            // height, and an obstruction touching no edge is ignored.
            var info = Singleton<JALNERIA>.Instance.GetNotchInfo();
            var infoOrientation = info.Orientation.ToLower();
            var screenOrientation = _screenOrientation.ToString().ToLower();
            // The orientations are compared as lower-case strings. When they differ, the origin
            // comes from the right and top borders, while the size still subtracts all four.
            var orientationSwapped   = !infoOrientation.Equals(screenOrientation);

            //NOTE: 
            //x - left border
            //y - top border
            //z - right border
            //w - bottom border
            var borders = new Vector4();
            var screen = new Vector2(Screen.width, Screen.height);
            if (info.Obstructions != null)
            {
                foreach(var obstruction in info.Obstructions)
                {
                    if (obstruction.X == 0)
                    {
                        //NOTE: left obstruction - so we may have left border
                        borders.x = Mathf.Max(borders.x, obstruction.Width);
                    }
                    else if (obstruction.X == (int)screen.x - obstruction.Width)
                    {
                        //NOTE: right obstruction - so we may have right border
                        borders.z = Mathf.Max(borders.z, obstruction.Width);
                    }
                    else if (obstruction.Y == 0)
                    {
                        //NOTE: bottom obstruction - so we may have bottom border
                        borders.w = Mathf.Max(borders.w, obstruction.Height);
                    }
                    else if (obstruction.Y == (int)screen.y - obstruction.Height)
                    {
                        //NOTE: top obstruction - so we may have top border
                        borders.y = Mathf.Max(borders.y, obstruction.Height);
                    }
                }
            }

            // For example, 2400 × 1080 with an 80 px left obstruction gives (80, 0, 2320, 1080),
            // or (0, 0, 2320, 1080) when the orientations differ.
            return new RectInt((int)(orientationSwapped ? borders.z : borders.x), (int)(orientationSwapped ? borders.y : borders.w), (int)(screen.x - borders.x - borders.z), (int)(screen.y - borders.y - borders.w));
        }

        private ScreenOrientation GetScreenOrientation()
        {
            // Returns LandscapeLeft on every call, so the stored orientation and the string
            // compared with the notch info are always LandscapeLeft.
            return ScreenOrientation.LandscapeLeft;
        }

        #endregion
    }
}
