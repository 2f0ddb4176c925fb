/*
 * Draws a UI aiming arrow on the swing aiming panel that follows the owner's controller origin in
 * screen space, points at the aim angle and stretches its mask with strength. After a shot, it
 * lays out a dotted ghost line along the arrow's last rotation, with dots spaced by strength and
 * fading in from low alpha. Init must run first, because it finds the panel children by index and
 * caches the owner player and the mask's reference size.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{
[CreateAssetMenu(menuName = "Settings/SwingAimingParameters", fileName = "Swing Aiming Parameters")]
public class SwingAimingParameters : AimingParameters
{
    UIPanel arrowpanel;
    GameObject arrowroot;
    GameObject arrow;
    Image arrowImage;
    GameObject arrowmask;
    GameObject ghostline;
    /// <summary>
    /// Mask size at full strength, captured only while still zero, so later Init calls keep the
    /// first value.
    /// </summary>
    Vector2 _refSize = Vector2.zero;
    const float MINALPHA = 0.1f;
    const float MAXALPHA = 0.5f;

    const float WEAPON_LENGTH = 150;

    public int DOT_SEPARATION = 1;
    public float DOT_SHIFT = 0.5f;

    RectTransform _rt;

    /// <summary>
    /// Tint of the arrow when canFire is false.
    /// </summary>
    Color color = new Color(1f, 0f, 0f, 0.5f);

    Player _player;
    public override void Init(ProjectileParameters weaponData)
    {
        arrowpanel = UIGameManager.Instance.GetPanel(EGamePanelID.UISwingAimingLine);
        arrowroot = arrowpanel.gameObject;
        ghostline = arrowroot.transform.GetChild(0).gameObject;
        arrow = arrowroot.transform.GetChild(1).gameObject;
        arrowImage = arrow.GetComponent<Image>();
        arrowmask = arrow.transform.GetChild(0).gameObject;
        _weaponPower = weaponData.ShotPower;
        _projectileSpeedMultiplier = weaponData.ProjectileSpeedMultiplier;
        _power = _weaponPower * _projectileSpeedMultiplier;
        // Example: ShotPower 10 and multiplier 2 give _power 20 and _gravity 400 / 20 = 20.
        _gravity = Mathf.Pow(_power, 2f) / (2f * _weaponPower);
        _rt = arrowmask.GetComponent<RectTransform>();
        if (_refSize == Vector2.zero)
            _refSize = _rt.sizeDelta;
        _player = PlayerManager.Instance.GetOwner();

    }

    /// <summary>
    /// Reports the origin as the arrow position AimingManager uses as magnet start for
    /// previous-shot ghosts, and hides this shot's ghost line.
    /// </summary>
    public override void ResetAimingLine(Vector3 originPos)
    {
        AimingManager.Instance.NotifyOfAimingArrowPosition(originPos);
        ghostline.gameObject.SetActive(false);
    }

    public override void AfterShot(Vector3 direction, float strength)
    {
        // The ghost line takes the controller's screen point, the unstretched size and the arrow's
        // current rotation, so it records where the shot was aimed.
        MatchUIObjectToWorldPosition(_player.ControllerOrigin, ghostline.transform as RectTransform);
        ghostline.GetComponent<RectTransform>().sizeDelta = _refSize;
        ghostline.transform.rotation = arrow.transform.rotation;

        for (int i = 0; i < ghostline.transform.childCount; i++)
        {
            GameObject point = ghostline.transform.GetChild(i).gameObject;
            RectTransform rdt = point.GetComponent<RectTransform>();

            // Example with 10 dots: i 0 gives 0.1 after clamping, i 3 gives 0.3, and i 5 onward
            // stays at 0.5.
            float alpha = (float)i / (float)ghostline.transform.childCount;
            alpha = Mathf.Clamp(alpha, MINALPHA, MAXALPHA);

            // Example: strength 0.5 and DOT_SEPARATION 1 put dot 3 at x = 2 * 0.5 * 153 = 153.
            Image im = point.GetComponent<Image>();
            // Each dot is spaced along the ghost line's local x axis by strength; the line itself
            // sits on the controller's screen point.
            rdt.anchoredPosition = new Vector2(2f * strength * (WEAPON_LENGTH + i * DOT_SEPARATION), 0f);
            im.color = new Color(1f, 1f, 1f, alpha);
        }


        ghostline.SetActive(true);
    }


    /// <summary>
    /// Writes the screen point straight into anchoredPosition.
    /// </summary>
    private void MatchUIObjectToWorldPosition(Transform worldObjectTransform, RectTransform UIObjectTransform)
    {
        Vector2 pos = ScreenInformation.Instance.WorldToScreenPoint(worldObjectTransform.position);
        UIObjectTransform.anchoredPosition = pos;

    }


    public override void Show()
    {
        arrowpanel.Show();
    }
    public override void Hide()
    {
        arrowpanel.Hide();
        ghostline.SetActive(false);
    }
    /// <summary>
    /// Same as Hide for this strategy.
    /// </summary>
    public override void Cancel()
    {
        arrowpanel.Hide();
        ghostline.SetActive(false);
    }

    public override void OnUpdate(Vector3 projectileOriginPos, Vector3 direction, float strength, float angle, bool canFire)
    {
        // When firing is not allowed, the arrow takes the red tint and its mask collapses to zero
        // size.
        arrowImage.color = canFire ? Color.white : color;
        // Converts the angle in degrees to a unit direction, where 0 points right and 90 points
        // up; assigning it to transform.right turns the arrow.
        Vector2 rotationValue = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        MatchUIObjectToWorldPosition(_player.ControllerOrigin, arrowroot.transform as RectTransform);
        // Example: reference size (200, 50) and strength 0.5 give (100, 50); only the width
        // scales.
        _rt.sizeDelta = canFire ? Vector2.Scale(_refSize, new Vector2(strength, 1)) : Vector2.zero;
        arrow.transform.right = rotationValue;
    }
}
}
