/*
 * Singleton linking the active control scheme, an SOController asset, to the active Player. Init
 * fetches the controller, SetActivePlayer forwards each controller event through the same-named
 * event here, and EnableController routes InputManager touches to it. While aiming, movement
 * updates reach Player.UpdateCharacter, and releasing stores direction, strength and angle and
 * raises OnFirePressed; Fire and FirePending later use those values and report through OnFireDone.
 */
using System;
using UnityEngine;

namespace JaltaTor
{
    public class PlayerController : Singleton<PlayerController>
    {
        public Action OnFireDone;
        public Action<Vector3, float, bool> OnFirePressed;

        public bool IsFatalityShot { get; set; }
        public bool startAiming = false;

        private SOController _myController;
        private Player _activePlayer;
        public float StoredStrength;
        public float StoredAngle;
        public Vector2 StoredDirection;

        public void Init()
        {
            // Must run before SetActivePlayer, Prepare or EnableController, which all dereference
            // _myController.
            _myController = DataManager.Instance.MemoryData.GetSOController();
        }
        public void OnDestroy()
        {
            _myController =  null;
        }
        public SOController MyController => _myController;

        // Communication arrows
        public Action<float> OnMovementUpdated;

        // Communication Character
        public Action<Vector3, float, float, bool> OnAimingUpdated;
        public Action<float> OnCameraLerpChanged;
        public Action<Vector3, float, float, bool> OnMovementEnded;
        public Action OnMovementBegin;
        public Action<bool> CanAimChanged;
        public Action OnMinimumMagnetude;
        public Action OnNoMagnetude;

        public void SetActivePlayer(Player _player)
        {
            _activePlayer = _player;

            // Each call adds a new set of forwarding lambdas to the controller asset without
            // removing earlier ones, so calling it more than once makes each event fire its
            // counterpart here once per call.
            _myController.OnMovementBegin += () => { OnMovementBegin?.Invoke(); };
            _myController.OnMovementUpdated += (angle) => { OnMovementUpdated?.Invoke(angle); };

            _myController.OnAimingUpdated += (direction, strength, angle, canFire) =>
            {
                OnAimingUpdated?.Invoke(direction, strength, angle, canFire);
            };

            _myController.OnMovementEnded += (direction, strength, angle, canFire) =>
            {
                OnMovementEnded?.Invoke(direction, strength, angle, canFire);
            };

            _myController.CanAimChanged += (canAim) =>
            {
                CanAimChanged?.Invoke(canAim);
            };

            _myController.OnCameraLerpChanged += (test) =>
            {
                OnCameraLerpChanged?.Invoke(test);
            };

            _myController.OnMinimumMagnetude += () =>
            {
                OnMinimumMagnetude?.Invoke();
            };

            _myController.OnNoMagnetude += () =>
            {
                OnNoMagnetude?.Invoke();
            };
            
        }

        public void Prepare() {
            _myController.PrepareController();
        }
        
        public void EnableController()
        {
            // Assignment replaces any other subscribers on InputManager, so the controller is the
            // only receiver of touches until ShutDown clears them.
            InputManager.Instance.OnTouchBegin = _myController.Begin;
            InputManager.Instance.OnTouchUpdate = _myController.Moved;
            InputManager.Instance.OnTouchEnd = _myController.Ended;
        }

        public void ShutDown() {
            InputManager.Instance.OnTouchBegin = null;
            InputManager.Instance.OnTouchUpdate = null;
            InputManager.Instance.OnTouchEnd = null;
        }

        public void Fire() {
            var dataWeapon = _activePlayer.CharacterData.DataWeapon;
            var shotPower = dataWeapon.ShotPower;
            var shotPowerMultiplier = dataWeapon.ProjectileSpeedMultiplier;
            // Uses the values saved by FirePressed, so a release must have been handled first.
            _activePlayer.Fire( StoredStrength, StoredAngle);
        }
        public void Aim() {
            //  add callbacks when player starts to aim
            OnMovementUpdated += _activePlayer.UpdateCharacter;
            OnMovementEnded += FirePressed;
            _activePlayer.CharacterState.RequestState(ECharacterState.WeaponAiming);
            _activePlayer.StartAiming();
            // Makes Update poll the controller's OnUpdate every frame.
            startAiming = true;
        }

        public void StopAiming()
        {
            OnMovementEnded -= FirePressed;
            OnMovementUpdated -= _activePlayer.UpdateCharacter;

            _activePlayer.StopAiming();

            startAiming = false;
        }

        private void FirePressed(Vector3 direction, float strength, float angle, bool canFire)
        {
            // StopAiming runs first and unsubscribes this handler, so one release produces at most
            // one OnFirePressed per Aim.
            StopAiming();
            
            StoredDirection = direction;
            StoredStrength = strength;
            StoredAngle = angle;
            
            // The angle is stored but not passed; listeners read StoredAngle if they need it.
            OnFirePressed?.Invoke(StoredDirection, StoredStrength, canFire);
        }

        public void Update()
        {
            // Unity's bool conversion also treats a destroyed controller asset as absent.
            if (startAiming && _myController)
                _myController.OnUpdate();
        }
        
        public void FirePending()
        {
            // FireDone removes itself on the first OnWeaponUsed, so each FirePending yields one
            // OnFireDone.
            _activePlayer.OnWeaponUsed += FireDone;
            _activePlayer.CharacterState.RequestState(ECharacterState.WeaponFired);
        }

        private void FireDone()
        {
            _activePlayer.OnWeaponUsed -= FireDone;
            OnFireDone?.Invoke();
        }
    }
}
