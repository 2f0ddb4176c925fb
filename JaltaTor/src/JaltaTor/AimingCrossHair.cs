/*
 * Keeps the aiming display and the ghosts of earlier shots for the owner player. AimingManager
 * forwards aim updates, show, hide, cancel and after-shot calls to an AimingParameters asset
 * fetched from DataManager, so the drawing itself lives in the subclasses. As a projectile ghost
 * listener, it keeps a copy of each finished projectile's path and impacts in a
 * ProjectileGhostDisplay. It then draws or hides all of them on request, bending primary paths
 * toward the last reported aiming arrow position. Init must run before the forwarding methods,
 * which use the asset and player it sets, and a coroutine drives the tutorial hand-gesture prompt.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace JaltaTor
{
    public  class AimingManager : Singleton<AimingManager>, Projectile.ProjectileGhostListenner
    {
        /// <summary>
        /// One earlier shot drawn as a line plus an explosion marker at its first impact; the
        /// fireLine prefab is spawned lazily on the first Show and destroyed by Clear.
        /// </summary>
        public class ProjectileGhostDisplay
        {
            GameObject _previousline;
            LineRenderer _previouslineLineRnd;

            GameObject _previousexplo;
            GameObject _prefab;
            public Projectile.ProjectileGhostData _data;


            /// <summary>
            /// Draws _data's path and first impact under t; magnetStartPosition is the arrow
            /// position reported through NotifyOfAimingArrowPosition.
            /// </summary>
            public void Show(AimingParameters aimParams, Transform t, Vector3 magnetStartPosition)
            {
                // Spawn once and reuse; the line starts disabled and the explosion inactive until
                // the data below turns them on.
                if (_previousline == null)
                {
                    _prefab = ObjectSpawner.Instance.Spawn(aimParams.fireLine, t);
                    _prefab.transform.SetLocalPositionZ(-3.5f);
                    _previousline = _prefab.transform.Find("PreviousLine").gameObject;
                    _previouslineLineRnd = _previousline.GetComponent<LineRenderer>();
                    _previouslineLineRnd.enabled = false;
                    _previousexplo = _prefab.transform.Find("PreviousExplosion").gameObject;
                    _previousexplo.SetActive(false);
                }
                _previouslineLineRnd.enabled = true;
                // The count is set even for a single point, but positions are only written when
                // there are at least two.
                _previouslineLineRnd.positionCount = _data.Positions.Count;

                if (_data.Positions.Count > 1)
                {
                    Vector3[] pos = _data.Positions.ToArray();
                    // Only primary shots are bent; other ghosts draw their recorded path
                    // unchanged.
                    if (_data.Primary)
                    {
                        // Calculating some coefficient for magnetism
                        float xDist = Mathf.Abs(pos[pos.Length - 1].x - pos[0].x);
                        float yDist = magnetStartPosition.y - pos[0].y;
                        float xOri = magnetStartPosition.x;
                        // Example: first point x 0, last x 10, arrow at (2, 3) with first y 0
                        // gives xDist 10 and yDist 3; a point at x 2 rises by 3, at x 7 by 1.5, at
                        // x 12 or beyond not at all, so the path start is pulled toward the arrow.
                        for (int i = 0; i < pos.Length; ++i)
                        {
                            // From 0 -> no magnet, to 1 magnet available
                            float magnetValue = 1 - Mathf.Clamp01(Mathf.Abs(pos[i].x - xOri) / xDist);
                            pos[i].y += yDist * magnetValue;
                        }
                    }
                    // ToArray made a copy, so the bending only reaches the renderer and
                    // _data.Positions keeps the recorded values.
                    _previouslineLineRnd.SetPositions(pos);
                }
                // Only the first impact gets the marker; with no impacts the marker is hidden.
                if (_data.Impacts.Count > 0)
                {
                    _previousexplo.SetActive(true);
                    _previousexplo.transform.localPosition = _data.Impacts[0];
                }
                else
                    _previousexplo.SetActive(false);
            }

            /// <summary>
            /// Does nothing before the first Show, when the renderer hasn't been fetched yet.
            /// </summary>
            public void Hide()
            {
                if (_previouslineLineRnd != null)
                {
                    _previouslineLineRnd.enabled = false;
                    _previousexplo.SetActive(false);
                }
            }
            /// <summary>
            /// Returns the prefab to ObjectSpawner and drops the data, leaving the ghost empty;
            /// ClearPreviousShotData also removes it from the list.
            /// </summary>
            public void Clear()
            {
                if (_prefab != null)
                {
                    ObjectSpawner.Instance.Destroy(_prefab);
                    _previousline = null;
                    _previouslineLineRnd = null;
                    _previousexplo = null;
                    _prefab = null;
                }
                _data = null;
            }
        }

        /// <summary>
        /// One ghost per finished projectile since the last ClearPreviousShotData.
        /// </summary>
        System.Collections.Generic.List<ProjectileGhostDisplay> _previousShots = new System.Collections.Generic.List<ProjectileGhostDisplay>();

        Player player;
        AimingParameters _aimingParameters;
        public AimingParameters AimingParameters { get { return _aimingParameters; } }

        /// <summary>
        /// Last position passed to NotifyOfAimingArrowPosition; used as the magnet start whenever
        /// ghosts are shown.
        /// </summary>
        Vector3 _aimingArrowPosition;

        /// <summary>
        /// The owner player is fetched and activated before the asset's Init; the swing subclass
        /// reads the owner itself during its Init.
        /// </summary>
        public void Init()
        {
            _aimingParameters = DataManager.Instance.MemoryData.GetAimingParameters();
            player = PlayerManager.Instance.GetOwner();
            PlayerController.Instance.SetActivePlayer(player);
            _aimingParameters.Init(player.CharacterData.DataWeapon);
        }

        public void NotifyOfAimingArrowPosition(Vector3 pos)
        {
            _aimingArrowPosition = pos;
        }

        /// <summary>
        /// The ghost gets its own ProjectileGhostData filled by CopyFrom instead of keeping the
        /// caller's instance, and it is drawn only on the next DisplayPreviousShot(true).
        /// </summary>
        public void OnProjectileFinished(Projectile.ProjectileGhostData data)
        {
            ProjectileGhostDisplay ghost = new ProjectileGhostDisplay() { _data = new Projectile.ProjectileGhostData() };
            ghost._data.CopyFrom(data);
            _previousShots.Add(ghost);
        }

        /// <summary>
        /// Destroys every ghost's spawned prefab before emptying the list, so no drawn line is left
        /// behind without an owner.
        /// </summary>
        public void ClearPreviousShotData()
        {
            foreach (ProjectileGhostDisplay g in _previousShots)
            {
                g.Clear();
            }
            _previousShots.Clear();
        }

        /// <summary>
        /// true draws every stored ghost with the current arrow position as magnet start; false
        /// only hides them and keeps their data.
        /// </summary>
        public void DisplayPreviousShot(bool display)
        {
            if (display)
                foreach (ProjectileGhostDisplay g in _previousShots)
                {
                    g.Show(_aimingParameters, transform, _aimingArrowPosition);
                }
            else
                foreach (ProjectileGhostDisplay g in _previousShots)
                {
                    g.Hide();
                }
        }

        public void OnDestroy()
        {
            _aimingParameters = null;
        }

        public void ResetAimingLine()
        {
            _aimingParameters.ResetAimingLine(player.ControllerOrigin.position);
        }
        public void UpdateAimingLinePos(Vector3 _direction, float _strength, float _angle, bool canFire)
        {
            _aimingParameters.OnUpdate(player.ControllerOrigin.position, _direction, _strength, _angle, canFire);
        }
        /// <summary>
        /// Turn reset: clears the fatality flag, hides and destroys all ghosts, then hides the
        /// aiming display.
        /// </summary>
        public void ResetAimingManager()
        {
            PlayerController.Instance.IsFatalityShot = false;
            DisplayPreviousShot(false);
            ClearPreviousShotData();
            _aimingParameters.Hide();
        }

        public void Cancel()
        {
            _aimingParameters.Cancel();
        }

        public void Show()
        {
            _aimingParameters.Show();
        }

        public void Hide()
        {
            _aimingParameters.Hide();
        }

        public void AfterShot(Vector3 direction, float strength)
        {
            _aimingParameters.AfterShot(direction, strength);
        }

        /// <summary>
        /// Holds a coroutine handle set from outside; nothing in this class starts or stops it.
        /// </summary>
        Coroutine _helpGestureCoroutine;
        public Coroutine HelpGestureCoroutine
        {
            get { return _helpGestureCoroutine; }
            set { _helpGestureCoroutine = value; }
        }

        bool _helpGesture;
        public bool HelpGesture
        {
            get { return _helpGesture; }
            set { _helpGesture = value; }
        }
        /// <summary>
        /// After a first delay chosen by whether the first shot succeeded, this repeatedly pops the
        /// hand-gesture panel, plays its LearnToShoot animation for one clip length, hides it and
        /// waits durationLearnToShoot. HelpGesture must already be true when the first delay ends,
        /// or the loop never runs.
        /// </summary>
        public IEnumerator HelpGestureFct( bool haveSucccedFirstShoot)
        {
            TutoGameplayRule bts = TutoManager.Instance.CurrentBattleStep();
            UIHelpGesture uiHelp = UIGameManager.Instance.GetPanel(EGamePanelID.UIHandGesture) as UIHelpGesture;
            // The hand is placed once, at the owner's controller origin in screen space, and is
            // not moved while the loop runs.
            uiHelp.help.anchoredPosition = ScreenInformation.Instance.WorldToScreenPoint(PlayerManager.Instance.GetOwner().ControllerOrigin.position);
            if (!haveSucccedFirstShoot)
                yield return new WaitForSeconds(bts.timeLearnToShoot);
            else
                yield return new WaitForSeconds(bts.secondLearnToShoot);
            // Clearing HelpGesture ends the loop only at this check, so a stop during the
            // animation wait still finishes that pass.
            while (HelpGesture)
            {
                UIGameManager.Instance.ShowAsPopup(EGamePanelID.UIHandGesture);
                uiHelp.anim.SetBool(EHelp.LearnToShoot.ToString(), true);
                yield return new WaitForSeconds(uiHelp.animationClipForDuration.length);
                uiHelp.anim.SetBool(EHelp.LearnToShoot.ToString(), false);
                UIGameManager.Instance.HidePanel(EGamePanelID.UIHandGesture);
                yield return new WaitForSeconds(bts.durationLearnToShoot);
            }
        }

        /// <summary>
        /// Hides the panel at once and clears HelpGesture so HelpGestureFct leaves its loop at the
        /// next check.
        /// </summary>
        public void StopHelpGesture()
        {
            UIHelpGesture uiHelp = UIGameManager.Instance.GetPanel(EGamePanelID.UIHandGesture) as UIHelpGesture;
            uiHelp.anim.SetBool(EHelp.LearnToShoot.ToString(), false);
            UIGameManager.Instance.HidePanel(EGamePanelID.UIHandGesture);
            HelpGesture = false;
        }
    }

    /// <summary>
    /// Aiming display strategy stored as an asset; AimingManager forwards each of its aiming calls
    /// to these members.
    /// </summary>
    public abstract class AimingParameters : ScriptableObject
    {
        public float lowAngleTolerance = 11f;
        public float highAngleTolerance = 6f;

        /// <summary>
        /// Both subclasses set these from the weapon data in Init.
        /// </summary>
        protected float _weaponPower;
        protected float _projectileSpeedMultiplier;
        protected float _power;
        protected float _gravity;
        public bool defaultOrthoSizeIsMax;

        public GameObject fireLine;

        public abstract void Init(ProjectileParameters weaponData);
        public abstract void ResetAimingLine(Vector3 originPos);
        public abstract void Hide();
        public abstract void Show();
        public abstract void OnUpdate(Vector3 projectileOriginPos, Vector3 direction, float strength, float angle, bool canFire);
        public abstract void AfterShot(Vector3 direction, float strength);
        public abstract void Cancel();
    }
}
