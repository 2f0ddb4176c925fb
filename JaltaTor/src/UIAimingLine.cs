/*
 * Aiming UI panel whose cursor and two indicators are rotated about their local Z axis by angles
 * passed in; only the cursor can be shown or hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JaltaTor;

public class UIAimingLine : UIPanel
{
    public Transform Cursor;
    public Transform Indicator;
    public Transform Indicator2;

    public void OnUpdate(float angle)
    {
        Cursor.localEulerAngles = new Vector3(0, 0, angle);
    }

    public void SetIndicatorAngles(float indicatorAngle,float indicator2Angle)
    {
        Indicator.localEulerAngles = new Vector3(0, 0, indicatorAngle);
        Indicator2.localEulerAngles = new Vector3(0, 0, indicator2Angle);
    }

    public void ShowCursor()
    {
        Cursor.gameObject.SetActive(true);
    }

    public void HideCursor()
    {
        Cursor.gameObject.SetActive(false);
    }
}
