/*
 * Aiming display that ignores strength while aiming: an instantiated prefab holds an arrow that
 * only rotates with the angle, plus a ghost line whose previous-shot dots are laid out along the
 * shot direction after firing. Show and Cancel scale the arrow in and out through one shared
 * tween, and each kills the running tween before starting its own. Init must run before the other
 * methods, which use the children it finds by index.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
[CreateAssetMenuAttribute(menuName = "Settings/SwingNoStrengthAimingParameters", fileName = "SwingNoStrength Aiming Parameters")]
public class SwingNoStrengthAimingParameters : AimingParameters
{
    Tween tween;
    public float DOT_SEPERATION = 1;
    public float DOT_SHIFT = 1;
    /// <summary>
    /// Z offsets along forward applied in ResetAimingLine to layer the arrow and ghost line.
    /// </summary>
    public int sortingAimingLine = -3;
    public int sortingGhostLine = 4;

    public GameObject aimingLinePrefab;

    GameObject arrow;
    GameObject ghostline;
    GameObject ghoshLinePreviousShot;

    public override void Init(ProjectileParameters weaponData)
    {
        GameObject m_AimingLine = GameObject.Instantiate(aimingLinePrefab, AimingManager.Instance.gameObject.transform);
        // Child 0 is the arrow and child 1 the ghost line, whose own child 0 holds the
        // previous-shot dots.
        arrow = m_AimingLine.transform.GetChild(0).gameObject;
        ghostline = m_AimingLine.transform.GetChild(1).gameObject;
        ghoshLinePreviousShot = ghostline.transform.GetChild(0).gameObject;
        _weaponPower = weaponData.ShotPower;
        _projectileSpeedMultiplier = weaponData.ProjectileSpeedMultiplier;
        _power = _weaponPower * _projectileSpeedMultiplier;
        _gravity = Mathf.Pow(_power, 2f) / (2f * _weaponPower);
    }

    public override void ResetAimingLine(Vector3 originPos)
    {
        // Example: origin z 0 puts the arrow at z -3 and the ghost line at z 4 with the default
        // offsets.
        arrow.transform.position = originPos + Vector3.forward * sortingAimingLine;
        ghostline.transform.position = originPos + Vector3.forward * sortingGhostLine;
        ghostline.gameObject.SetActive(true);
    }

    public override void Cancel()
    {
        tween.Kill();
        // Shrinks the arrow to 0.3 over 0.4 seconds and deactivates it once the tween completes.
        tween = DOTween.To(() => (Vector2)arrow.transform.localScale, x => arrow.transform.localScale = x * (Vector2)Vector3.one, (Vector2)(0.3f * Vector3.one), 0.4f).OnComplete(() => arrow.SetActive(false));
    }
    public override void Hide()
    {
        arrow.SetActive(false);
        ghostline.SetActive(false);
    }
    public override void Show()
    {
        arrow.SetActive(true);
        tween.Kill();
        // Grows the arrow back to scale 1 over 0.4 seconds; the Kill above keeps a pending Cancel
        // from deactivating it afterward.
        tween = DOTween.To(() => (Vector2)arrow.transform.localScale, x => arrow.transform.localScale = x * (Vector2)Vector3.one, (Vector2)Vector3.one, 0.4f).Play();
    }

    public override void AfterShot(Vector3 direction, float strength)
    {
        for (int i = 0; i < ghoshLinePreviousShot.transform.childCount; i++)
        {
            // Example: direction (1, 0), strength 2 and both constants 1 put dot 0 at x 2 and dot
            // 2 at x 6.
            ghoshLinePreviousShot.transform.GetChild(i).localPosition =Vector3.zero + direction  * (strength*DOT_SHIFT) * (i+DOT_SEPERATION);
        }
        ghoshLinePreviousShot.SetActive(true);
    }

    /// <summary>
    /// Only angle is used; the arrow's length never changes.
    /// </summary>
    public override void OnUpdate(Vector3 projectileOriginPos, Vector3 direction, float strength, float angle, bool canFire)
    {
        arrow.transform.right = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
    }

    /// <summary>
    /// Kills any scale tween still running when the asset is disabled.
    /// </summary>
    void OnDisable()
    {
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
    }
}
}
