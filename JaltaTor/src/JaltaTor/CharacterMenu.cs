/*
 * Builds a preview character for a menu. On Awake it clones a projectile prefab, stripped of
 * physics, the Projectile component and trails, and an optional weapon prefab as hidden children.
 * It then offers calls to move, scale, fade and trigger animations on the character. Move and
 * scale each keep one tween, and every call kills the running one first, so the latest call wins.
 * ShowHideWeaponProjectile pops the two props in or out with a scale tween, while endless spin and
 * bob tweens drive them through RotateUpdate and MoveUpdate. Once ScaleAndHide runs, later scale
 * calls are ignored and the object deactivates when its shrink ends.
 */
using DG.Tweening;
using UnityEngine;

namespace JaltaTor
{
    public class CharacterMenu : MonoBehaviour
    {
        /// <summary>
        /// These trigger hashes are public so callers can pass them to AnimatorSetTrigger and
        /// AnimatorResetTrigger without hashing strings on each call.
        /// </summary>
        public static readonly int TriggerPlayRandomAnim = Animator.StringToHash("PlayRandomAnim");
        public static readonly int TriggerJumpLeft = Animator.StringToHash("JumpLeft");
        public static readonly int TriggerJumpRight = Animator.StringToHash("JumpRight");
        public static readonly int TriggerReset = Animator.StringToHash("Reset");
        public static readonly int TriggerThumbUp = Animator.StringToHash("ThumbUp");

        [SerializeField]
        private Transform _redExclamationMarkLocator = null;

        [SerializeField]
        private GameObject _projectilePrefab = null;

        [SerializeField]
        private GameObject _weaponPrefab = null;

        [SerializeField]
        private float _projectileScale = 0.7f;

        [SerializeField]
        private float _weaponScale = 0.5f;

        /// <summary>
        /// These are the rest positions of the props: the projectile sits left and the weapon
        /// right, both 0.35 up and -0.35 in z. MoveUpdate adds its bob on top of them.
        /// </summary>
        private readonly Vector3 _baseProjectilePosition = new Vector3(-0.65f, 0.35f, -0.35f);
        private readonly Vector3 _baseWeaponPosition = new Vector3(0.65f, 0.35f, -0.35f);

        private GameObject _projectileInstance = null;
        private GameObject _weaponInstance = null;
        private Tween _tweenShowScale = null;
        private Tween _tweenAnimateRotate = null;
        private Tween _tweenAnimateMove = null;

        private DataPlayableCharacter _characterData = null;
        private Renderer[] _renderers = null;
        private Animator _animator = null;
        private Tween _tweenMove = null;
        private Tween _tweenScale = null;
        /// <summary>
        /// This holds the last requested prop visibility. ShowHideWeaponProjectile returns early
        /// when asked for the same value, so repeated calls do not restart the pop tween.
        /// </summary>
        private bool _projectileShowStatus = false;
        /// <summary>
        /// ScaleAndHide sets this and nothing here clears it, so from then on Scale and
        /// ScaleAnimation do nothing for the rest of this object's life.
        /// </summary>
        private bool _characterWillHide = false;

        private static readonly int Alpha = Shader.PropertyToID("_Alpha");

        public DataPlayableCharacter CharacterData => _characterData;
        
        private void Awake()
        {
            // The projectile prefab is required, but the weapon prefab is optional and every
            // weapon access below checks for null.
            Check.IsTrue(_projectilePrefab != null, "Projectile prefab cannot be null!");

            _renderers = GetComponentsInChildren<Renderer>();
            _animator = GetComponentInChildren<Animator>();

            // The clone is a child at its base local position with zero scale, kept inactive until
            // ShowHideWeaponProjectile pops it in.
            _projectileInstance = Instantiate(_projectilePrefab, transform, false);
            _projectileInstance.transform.localPosition = _baseProjectilePosition;
            _projectileInstance.transform.localScale = Vector3.zero;
            _projectileInstance.SetActive(false);

            // The first child is recentred on the clone's origin so the prop appears exactly at
            // the base position.
            var projectileView = _projectileInstance.transform.GetChild(0);

            if (projectileView != null)
            {
                projectileView.localPosition = Vector3.zero;
            }

            // Collider2D, Rigidbody2D, the Projectile component and every TrailRenderer are
            // destroyed so the copy serves only as a visual: physics cannot push it, it cannot
            // collide, and its bob leaves no trail.
            Destroy(_projectileInstance.GetComponent<Collider2D>());
            Destroy(_projectileInstance.GetComponent<Rigidbody2D>());
            Destroy(_projectileInstance.GetComponent<Projectile>());

            foreach (var trailRenderer in _projectileInstance.GetComponentsInChildren<TrailRenderer>())
            {
                Destroy(trailRenderer);
            }

            if (_weaponPrefab != null)
            {
                _weaponInstance = Instantiate(_weaponPrefab, transform, false);
                _weaponInstance.transform.localPosition = _baseWeaponPosition;
                _weaponInstance.transform.localScale = Vector3.zero;
                _weaponInstance.SetActive(false);
            }

            // The exclamation mark starts hidden, and its locator must be assigned in the
            // Inspector or this call throws.
            ShowHideRedMark(false);
        }
        
        /// <summary>
        /// This stops the prop spin, bob and pop so they do not keep driving the child transforms
        /// while the object is disabled.
        /// </summary>
        private void OnDisable()
        {
            _tweenShowScale.Kill();
            _tweenAnimateRotate.Kill();
            _tweenAnimateMove.Kill();
        }
        
        public void Init(DataPlayableCharacter characterData)
        {
            _characterData = characterData;
        }
        
        /// <summary>
        /// Move and MoveX kill any move tween first so that a running DOMove cannot overwrite the
        /// instant position on its next update.
        /// </summary>
        public void Move(Vector3 position)
        {
            _tweenMove.Kill();
            transform.position = position;
        }
        
        public void MoveAnimation(Vector3 position, float duration, Ease ease)
        {
            _tweenMove.Kill();
            _tweenMove = transform.DOMove(position, duration).SetEase(ease);
        }
        
        public void MoveX(float positionX)
        {
            _tweenMove.Kill();
            transform.SetPositionX(positionX);
        }
        
        public void MoveXAnimation(float positionX, float duration, Ease ease)
        {
            _tweenMove.Kill();
            _tweenMove = transform.DOMoveX(positionX, duration).SetEase(ease);
        }
        
        /// <summary>
        /// The instant scale is uniform on all three axes and is ignored once ScaleAndHide has
        /// started.
        /// </summary>
        public void Scale(float scale)
        {
            if (_characterWillHide)
            {
                return;
            }

            _tweenScale.Kill();
            transform.localScale = Vector3.one * scale;
        }
        
        public void ScaleAnimation(float scale, float duration, Ease ease)
        {
            if (_characterWillHide)
            {
                return;
            }

            _tweenScale.Kill();
            _tweenScale = transform.DOScale(scale, duration).SetEase(ease);
        }
        
        /// <summary>
        /// This shrinks the character to zero with OutExpo and then deactivates the GameObject.
        /// Setting the hide flag first stops Scale and ScaleAnimation from replacing this tween.
        /// </summary>
        public void ScaleAndHide(float duration)
        {
            _characterWillHide = true;
            _tweenScale.Kill();
            _tweenScale = transform.DOScale(0f, duration).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
        
        /// <summary>
        /// Renderer.material gives each renderer its own material instance, so setting _Alpha fades
        /// only this character and not others sharing the asset. The shader must expose an _Alpha
        /// float.
        /// </summary>
        public void Fade(float value)
        {
            foreach (var characterRenderer in _renderers)
            {
                characterRenderer.material.SetFloat(Alpha, value);
            }
        }
        
        /// <summary>
        /// This forwards to the first Animator found under this object in Awake; pass one of the
        /// static hashes above.
        /// </summary>
        public void AnimatorSetTrigger(int trigger)
        {
            _animator.SetTrigger(trigger);
        }
        
        public void AnimatorResetTrigger(int trigger)
        {
            _animator.ResetTrigger(trigger);
        }
        
        public void ShowHideRedMark(bool show)
        {
            _redExclamationMarkLocator.gameObject.SetActive(show);
        }
         
        public void ShowHideWeaponProjectile(bool show)
        {
            if (show == _projectileShowStatus)
            {
                return;
            }

            _projectileShowStatus = show;
            
            // The spin and bob are killed on both paths, so when hiding they stop at once and only
            // the shrink plays, and when showing they are restarted below.
            _tweenShowScale.Kill();
            _tweenAnimateRotate.Kill();
            _tweenAnimateMove.Kill();

            if (show)
            {
                _projectileInstance.SetActive(true);
                
                if (_weaponInstance != null)
                {
                    _weaponInstance.SetActive(true);
                }
                
                // The spin runs from 0 to 360 degrees every 12 s forever. The bob runs from 0 to 1
                // and back every 2 s, which MoveUpdate turns into a 0.05 unit rise and fall.
                _tweenAnimateRotate = DOTween.To(() => 0, RotateUpdate, 360f, 12f).SetLoops(-1).SetEase(Ease.Linear);
                _tweenAnimateMove = DOTween.To(() => 0, MoveUpdate, 1f, 2f).SetLoops(-1, LoopType.Yoyo)
                        .SetEase(Ease.InOutQuad);
            }
            
            // With the default scales, showing moves x from 0 to 1 over 0.5 s. When the eased x
            // reaches 0.5, the projectile is at scale 0.35 and the weapon at 0.25.
            var startProjectileScale = show ? 0f : _projectileScale;
            var targetProjectileScale = show ? _projectileScale : 0f;
            var startWeaponScale = show ? 0f : _weaponScale;
            var targetWeaponScale = show ? _weaponScale : 0f;

            _tweenShowScale = DOTween.To(() => 0, (float x) =>
            {
                _projectileInstance.transform.localScale = Vector3.one * Mathf.Lerp(startProjectileScale, targetProjectileScale, x);

                if (_weaponInstance != null)
                {
                    _weaponInstance.transform.localScale = Vector3.one * Mathf.Lerp(startWeaponScale, targetWeaponScale, x);
                }
            }, 1f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                // Deactivation and killing the loops wait until a hide finishes, so the props stay
                // visible while they shrink.
                if (!show)
                {
                    _projectileInstance.SetActive(false);
                    
                    if (_weaponInstance != null)
                    {
                        _weaponInstance.SetActive(false);
                    }
                    
                    _tweenAnimateRotate.Kill();
                    _tweenAnimateMove.Kill();
                }
            });
        }

        /// <summary>
        /// At x = 0 the projectile yaw is -40 and the weapon yaw is -170 with a -10 roll, and both
        /// then turn together by x.
        /// </summary>
        private void RotateUpdate(float x)
        {
            _projectileInstance.transform.localRotation = Quaternion.Euler(0, x - 40, 0);
            
            if (_weaponInstance != null)
            {
                _weaponInstance.transform.localRotation = Quaternion.Euler(0, x - 170, -10);
            }
        }

        private void MoveUpdate(float x)
        {
            _projectileInstance.transform.localPosition = _baseProjectilePosition + Vector3.up * x * 0.05f;
            
            if (_weaponInstance != null)
            {
                _weaponInstance.transform.localPosition = _baseWeaponPosition + Vector3.up * x * 0.05f;
            }
        }
    }
}
