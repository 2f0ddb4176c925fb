/*
 * Base behaviour for physics objects that can be damaged, pushed or made to explode. Hit is the
 * entry point for damage from others. Each public action first checks registration with
 * PhysicObjectsManager, and DestroyCoroutine removes that registration, so a destroyed object
 * ignores further hits and explosions. Explosions gather colliders in a circle, order them nearest
 * first, damage each IDestructible once through _alreadyHitEntity, and push their rigidbodies.
 * Subclasses hook in through the virtual On* methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Physics
{
    /// <summary>
    /// Because of ExecuteInEditMode, Awake also runs in the editor; the isPlaying check keeps
    /// settings reads and mass changes to play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class PhysicObjectBehaviour : MonoBehaviour, IDestructible
    {
        /// <summary>
        /// use to avoid doing damage multiple time to the same entity
        /// </summary>
        protected List<IDestructible> _alreadyHitEntity = new List<IDestructible>();
        /// <summary>
        /// Filled by Explode with the colliders found in range. The base Explode adds to it without
        /// clearing it first.
        /// </summary>
        protected List<Collider2D> _touchedColliderList = new List<Collider2D>();
        protected bool _blown = false;
        /// <summary>
        /// Set by Explode, after which Hit no longer takes life and pushes the object instead.
        /// </summary>
        protected bool _exploded = false;
        public PhysicObject settings;
        protected LayerMask _layerMask;
        protected float _life;
        float _damage;
        protected ProjectileSfx _projectileSfx = null;
        protected GameObject particuleSpawned;
        protected ParticleSystem particuleSystemChild;
        protected Vector2 _blownForce;
        protected virtual void Awake()
        {
            if (Application.isPlaying)
            {


                Rigidbody2D rb = GetComponent<Rigidbody2D>();
                // The explosion mask covers the Enemy, DeadPlaybaleInstance, PhysicsBomb and
                // PhysicsObject layers.
                _layerMask = LayerMask.GetMask("Enemy")
                                                   | LayerMask.GetMask("DeadPlaybaleInstance")

                                                   | LayerMask.GetMask("PhysicsBomb")
                                                   | LayerMask.GetMask("PhysicsObject");


                // Reads the shared settings; Explode keeps its own per-instance flag.
                _life = settings.life;
                _damage = settings.damage;
                _destroyTime = settings.blownEffectTime;
                _blownForce = new Vector2(settings.shotPower, settings.shotPower);
                rb.mass = settings.mass;

            }
        }
        /// <summary>
        /// OnPhysicObjectHit runs before anything else and, in the base, clears _blown and the hit
        /// list. For an explodable object that has not exploded, each hit removes this object's own
        /// damage value from its life, not the damage passed in. For example, life 3 and damage 1
        /// explode on the third hit, centred on the touched collider. Objects set to
        /// ExplodeOnRaccoonCollisionOnly lose no life here. All other objects are pushed instead.
        /// </summary>
        public void Hit(Collider2D touchedCollider, float damage, Vector3 impactPosition, float radius)
        {
            if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
            {
                OnPhysicObjectHit();
                if (settings.canExplode && !_exploded)
                {
                    if (!settings.ExplodeOnRaccoonCollisionOnly) {
                        _life -= _damage;
                        if (_life <= 0)
                        {

                            Explode(touchedCollider.gameObject);
                        }
                    }
                }
                else
                {
                    Rigidbody2D rb = touchedCollider.attachedRigidbody;
                    if (rb != null)
                    {
                        // The base OnPhysicObjectHit has just cleared _blown, so this guard only
                        // holds when an override keeps it set.
                        if (!_blown)
                        {
                            Vector2 auxDirection = (transform.position - impactPosition);
                            // The impulse points from the impact to this object and grows with the
                            // square of the radius: radius 2 gives 10 * 4 = 40.
                            rb.AddForce(auxDirection.normalized * 10f * Mathf.Pow(radius, 2), ForceMode2D.Impulse);
                            OnPhysicObjectBlown();

                        }
                    }

                }
            }
        }
        protected virtual Collider2D[] ExplosionAOE(Vector3 origin, float vsize, LayerMask layermask)
        {

            Collider2D[] cols;
            cols = Physics2D.OverlapCircleAll(origin, vsize, layermask);
            // The debug circle uses this object's position and the settings radius, not the origin
            // and size passed in.
            DebugExt.DrawCircle2D(transform.position, settings.explosionRadius, Color.yellow, 5);
            return cols;

        }
        /// <summary>
        /// _exploded is set before any effects, so hits that arrive during the explosion go to the
        /// push branch of Hit. Trigger colliders and colliders whose direct parent is this object
        /// are skipped.
        /// </summary>
        public void Explode(GameObject explosiveObject)
        {
            if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))
            {

                _exploded = true;

                if (settings.explosionVFx)
                {
                    foreach (var vfx in settings.explosionVFx.Explosion)
                    {
                        particuleSpawned = Singleton<ObjectSpawner>.Instance.Spawn(vfx);
                        particuleSpawned.transform.position = transform.position;
                        particuleSpawned.transform.rotation = Quaternion.identity;
                        particuleSpawned.transform.localScale = vfx.transform.localScale * settings.explosionRadius * 2;
                        particuleSpawned.name = "physicvfx - " + particuleSpawned.gameObject.name;
                        particuleSystemChild = particuleSpawned.GetComponentInChildren<ParticleSystem>();
                        particuleSystemChild.Play();
                        Singleton<ObjectSpawner>.Instance.Destroy(particuleSpawned, particuleSystemChild.main.duration);
                    }
                }

                var cols = ExplosionAOE(explosiveObject.transform.position, settings.explosionRadius, _layerMask);
                for (int i = 0; i < cols.Length; ++i)
                {
                    if (!cols[i].isTrigger
                        && (cols[i].transform.parent == null || cols[i].transform.parent.gameObject != gameObject))
                        _touchedColliderList.Add(cols[i]);
                }
                _touchedColliderList.Sort((x, y) => Vector2.Distance(transform.position, x.transform.position) <
    Vector2.Distance(transform.position, y.transform.position) ? -1 : 1);
                ApplyExplosionEffect(_touchedColliderList);

                OnPhysicObjectExplosion();

            }
        }
        /// <summary>
        /// Skips entries that have become null, for example destroyed colliders. Each entity is
        /// damaged at most once through DoDamage, but every collider with a rigidbody is pushed
        /// with shotPower.
        /// </summary>
        protected void ApplyExplosionEffect(List<Collider2D> cols)
        {
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i] != null)
                {
                    DoDamage(cols[i]);
                    Rigidbody2D rb = cols[i].attachedRigidbody;
                    if (rb != null)
                    {

                        Vector2 direction = cols[i].transform.position - transform.position;
                        // Within about 0.707 units the push uses the sign of each axis rather than
                        // the normalised direction: (0.3, -0.2) becomes (1, -1). Unity's
                        // Mathf.Sign returns 1 for 0, so a collider exactly at the centre is
                        // pushed up and right.
                        Vector2 normalizedDirection = direction.sqrMagnitude > 0.5f ? direction.normalized : new Vector2(Mathf.Sign(direction.x), Mathf.Sign(direction.y));
                        rb.AddForce(normalizedDirection * settings.shotPower, ForceMode2D.Impulse);
                    }
                }
            }
        }
        protected virtual void OnPhysicObjectHit()
        {

            _alreadyHitEntity.Clear();
            _blown = false;
        }
        protected virtual void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                _blown = false;
            } 
            
            if ( Singleton<EnemyManager>.Instance.isEnemy(col.gameObject))
            {
                DoDamage(col.collider);
            }

        }

        /// <summary>
        /// Finds the IDestructible on the collider or its parents and hits it once until
        /// _alreadyHitEntity is cleared. It always passes this object's own damage, position and
        /// explosion radius.
        /// </summary>
        protected void DoDamage(Collider2D col)
        {
            if (col == null) return;
            IDestructible snap = col.gameObject.GetComponentInParent<IDestructible>();
            if (snap != null && !_alreadyHitEntity.Contains(snap))
            {
                snap.Hit(col, _damage, transform.position, settings.explosionRadius);
                _alreadyHitEntity.Add(snap);
            }
        }
        protected virtual void OnPhysicObjectDestroy(Collision2D collision)
        {

            StartCoroutine(DestroyCoroutine());
        }
        protected virtual void OnPhysicObjectExplosion()
        {
        }
        protected virtual void OnPhysicObjectBlown()
        {
        }
        /// <summary>
        /// Goes through ObjectSpawner right away, with none of the hiding or delay of
        /// DestroyCoroutine.
        /// </summary>
        public void ForceDestroy()
        {
            if (Singleton<PhysicObjectsManager>.Instance.IsRegistered(this))

                Singleton<ObjectSpawner>.Instance.Destroy(gameObject);
        }
        float _destroyTime;

        /// <summary>
        /// Unregisters first, so every registration-gated method stops reacting at once. It then
        /// hides the first sprite and disables all child colliders, waits blownEffectTime, and
        /// destroys the object.
        /// </summary>
        IEnumerator DestroyCoroutine()
        {
            Singleton<PhysicObjectsManager>.Instance.Unregister(this);
            var sr = GetComponentInChildren<SpriteRenderer>();
            if (sr != null)
                sr.enabled = false;
            var colliders = GetComponentsInChildren<Collider2D>();
            foreach (var c in colliders)
            {
                c.enabled = false;
            }
            yield return new WaitForSeconds(_destroyTime);
            Destroy(gameObject);

        }
    }
}
