/*
 * Turns a physics object into a projectile once it is knocked away: the first time it is blown it
 * takes an impulse and replaces its sprite with a spawned sub-projectile child. After a short
 * delay that child becomes solid and the object is moved to the projectile layer. From then on it
 * faces its direction of travel each LateUpdate and explodes on its next collision with anything
 * but Water. The explosion damages nearby IDestructible entities nearest first, plays ground or
 * air effects, and destroys the object. _blown, _isSwitched and _subProjectile hold this sequence
 * together, and each one is set or cleared along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Physics
{
    public class FlyingObject : PhysicObjectBehaviour
    {
        /// <summary>
        /// Delay in seconds between spawning the sub-projectile and making its collider solid in
        /// StartCollide.
        /// </summary>
        private float _timeAfterShotToCheckCollision = 0.2f;

        private const string PROJECTILE = "Player Projectile";
        LayerMask _layerMaskProjectile;
        private Collider2D _col;
        private GameObject _subProjectile;
        /// <summary>
        /// Compared against the squared speed, so the sub-projectile is spawned once speed exceeds
        /// about 0.894 units per second.
        /// </summary>
        private const float _vThreshold = 0.8f;

        private Rigidbody2D _rb;
        /// <summary>
        /// Set only at the end of StartCollide, so it stays false during the 0.2 s delay after the
        /// sub-projectile is spawned.
        /// </summary>
        private bool _isSwitched = false;
        private const float FLYINGOBJECTMASS = 0.5f;
        protected override void Awake()
        {
            base.Awake();
            if (Application.isPlaying)
            {
                // The three layer masks are OR-ed into one bit mask.
                _layerMaskProjectile = LayerMask.GetMask("DeadPlaybaleInstance")
                                                    | LayerMask.GetMask("Enemy")
                                                    | LayerMask.GetMask("PhysicsObject");

                // The rigidbody is found through the first child collider, so the object needs a
                // Collider2D below it with an attached body.
                _rb = GetComponentInChildren<Collider2D>().attachedRigidbody;

                // Rotate composes every heading with this starting rotation, so the sprite's
                // authored orientation is kept.
                originalrotation = transform.rotation;


            }
        }
        
        /// <summary>
        /// Runs only on the first blow until _blown is cleared by a ground hit, a collision or
        /// OnPhysicObjectHit. _blownForce has equal x and y parts, so the push is always diagonal
        /// up and to the right.
        /// </summary>
        protected override void OnPhysicObjectBlown()
        {
            if (!_blown)
            {

                base.OnPhysicObjectBlown();


                GetComponent<Rigidbody2D>().AddForce(_blownForce, ForceMode2D.Impulse);

                _blown = true;

                SwitchSubProjectile();



            }


        }
        /// <summary>
        /// Guarded twice. _isSwitched covers the time after the delay, and the _subProjectile null
        /// check stops a second spawn while StartCollide is still waiting. With no subProjectile
        /// prefab set nothing happens, so the object never becomes a projectile.
        /// </summary>
        void SwitchSubProjectile()
        {
            //spwan le prefab du sous projectile
            if (_isSwitched) return;
            if (settings.subProjectile != null && _subProjectile == null)
            {
                // Removes the object's own sprite so only the sub-projectile is visible.
                Destroy(GetComponentInChildren<SpriteRenderer>().gameObject);
                // The object is spawned under the current parent and then reparented to this
                // object, so its local position and rotation can be reset to coincide with this
                // object.
                _subProjectile = Singleton<ObjectSpawner>.Instance.Spawn(settings.subProjectile, transform.parent);
                _subProjectile.transform.parent = transform;
                var scale = (Vector2)_subProjectile.transform.localScale;
                // A prefab with positive x scale and negative y scale is made upright, e.g. (1,
                // -1) becomes (1, 1); a negative x scale is left as it is.
                if (scale.x > 0 && scale.y < 0)
                    scale.y = -scale.y;
                _subProjectile.transform.localScale = scale;
                _subProjectile.transform.localPosition = Vector2.zero;
                _subProjectile.transform.localRotation = Quaternion.identity;
                _col = _subProjectile.GetComponent<Collider2D>();
                
                
                StartCoroutine(StartCollide());
            }

        }
        /// <summary>
        /// Checked every frame while blown. A blow too weak to exceed the speed threshold at first
        /// can still trigger the switch later if the body speeds up.
        /// </summary>
        private void LateUpdate()
        {
        
            if (_blown)
            {
                
                if (_rb.velocity.sqrMagnitude > _vThreshold)
                    SwitchSubProjectile();
                if (_isSwitched && _blown)
                {
                    
                    //rotation of the subprojectile
                    if (_rb.velocity.sqrMagnitude > 0.01f)
                        Rotate(_rb.velocity);
                }
            }
        }
        Quaternion originalrotation;

        /// <summary>
        /// The heading comes from Atan2 in degrees: velocity (0, 1) gives 90, and (-1, 0) gives
        /// 180.
        /// </summary>
        void Rotate(Vector2 direction)
        {
            _subProjectile.transform.rotation = originalrotation * Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }
        /// <summary>
        /// Clears the hit list at once, then after the delay makes the collider solid and sets the
        /// layer and mass. _isSwitched is flipped last, so collisions during the wait still take
        /// the base path.
        /// </summary>
        IEnumerator StartCollide()
        {
            PrepareFire();
            yield return new WaitForSeconds(_timeAfterShotToCheckCollision);
            _col.isTrigger = false;
            gameObject.layer = LayerMask.NameToLayer(PROJECTILE);
            _rb.mass = FLYINGOBJECTMASS;
            _isSwitched = true;
           
        }


        /// <summary>
        /// Every collision clears _blown. Once switched, the condition below is true for every
        /// layer except Water. A Water hit therefore does nothing further and falls through without
        /// calling the base handler.
        /// </summary>
        protected override void OnCollisionEnter2D(Collision2D collision)
        {
            //reset de _blow
            _blown = false;
            if (settings.subProjectile != null && _subProjectile != null && _isSwitched)
            {


                // Contacts from a disabled collision or a body that is not simulated are ignored.
                if (!_rb.simulated || !collision.enabled) return;
                DebugExt.DrawMarker(collision.GetContact(0).point, 3f, Color.green, 5f);
                var hitPlayerOrEnemy = collision.gameObject.layer == LayerMask.NameToLayer("Player")
                                       || collision.gameObject.layer == LayerMask.NameToLayer("Enemy");
                var hitPhysicsObject = collision.gameObject.layer == LayerMask.NameToLayer("PhysicsObject");


                var hitGround = collision.gameObject.layer == LayerMask.NameToLayer("Ground")
                                || collision.gameObject.layer == LayerMask.NameToLayer("Platform");



                var hitWater = collision.gameObject.layer == LayerMask.NameToLayer("Water");
                if (hitPhysicsObject || hitPlayerOrEnemy || hitGround || (!hitGround && !hitWater))
                {


                    // A radius of 1 always takes the area-damage branch of Explode.
                    Explode(1f, collision);
                    return;
                }
            }
            else
            {
                base.OnCollisionEnter2D(collision);
            }
        }



        /// <summary>
        /// Below radius 0.5 only the collided collider is damaged, so that branch needs a
        /// collision. Otherwise every collider within radius on the base _layerMask is gathered,
        /// centred on the contact point or on the object. Both branches end by destroying this
        /// object.
        /// </summary>
        protected void Explode(float radius, Collision2D collision = null)
        {
            //If we weren't provided with the collision data, the explosion has to be centered on the projectile
            if (radius < 0.5f)
            {
                DoDamage(collision.collider);
                VisualImpact(0, collision);
            }
            else
            {
                _touchedColliderList.Clear();
                Collider2D[] cols;
                if (collision != null)
                    cols = Physics2D.OverlapCircleAll(collision.GetContact(0).point, radius, _layerMask);
                else
                    cols = Physics2D.OverlapCircleAll(transform.position, radius, _layerMask);
                DebugExt.DrawCircle2D(transform.position, radius, Color.green, 5);
                for (int i = 0; i < cols.Length; ++i)
                {
                    _touchedColliderList.Add(cols[i]);
                }
                // Sorted nearest first, so DoDamage reaches the closest collider of each entity
                // before _alreadyHitEntity blocks its other colliders.
                _touchedColliderList.Sort((x, y) => Vector2.Distance(transform.position, x.transform.position) <
    Vector2.Distance(transform.position, y.transform.position) ? -1 : 1);
                foreach (var col in _touchedColliderList)
                {
                    DoDamage(col);
                }

                VisualImpact(radius, collision);
            }
           
            Destroy(gameObject) ;
        }

        /// <summary>
        /// Picks the ground effects only for Ground or Platform collisions and the air effects
        /// otherwise. Only one of them runs, so the return value is that method's result.
        /// </summary>
        protected float VisualImpact(float radius, Collision2D collision = null)
        {
            float fastestVFxDuration = 0f;
            if (_projectileSfx)
                Singleton<SoundManager>.Instance.PlaySfxLimited(_projectileSfx.getRandomSplashSfx());
            if (collision != null && (collision.gameObject.layer == LayerMask.NameToLayer("Ground") ||
                collision.gameObject.layer == LayerMask.NameToLayer("Platform")))
            {
                if (settings.projectileVfx)
                    fastestVFxDuration += PlayExplosionGroundVfx(settings.projectileVfx, radius, collision);
            }
            else
            {
                if (settings.projectileVfx)
                    fastestVFxDuration += PlayExplosionInAirVfx(settings.projectileVfx, radius, collision);
            }
            return fastestVFxDuration;
        }


        /// <summary>
        /// Needs a non-null collision because it reads the contact normal; VisualImpact only calls
        /// it after a Ground or Platform collision. Returns the longest half-duration among the
        /// spawned effects.
        /// </summary>
        private float PlayExplosionGroundVfx(ProjectileVfx vfxExplosion, float radius, Collision2D collision = null)
        {
            float fastestVFxDuration = 0f;
            if (vfxExplosion != null)
                foreach (var particule in vfxExplosion.Ground)
                {
                    if (particule == null) continue;
                    particuleSpawned = Singleton<ObjectSpawner>.Instance.Spawn(particule);
                    particuleSpawned.name = gameObject.name + "_GROUND_" + particuleSpawned.name;
                    var normal = collision.GetContact(0).normal;
                    // Turns the effect so its up axis follows the contact normal: normal (0, 1)
                    // gives 90 - 90 = 0 degrees.
                    particuleSpawned.transform.Rotate(Vector3.forward, Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg - 90);
                    // The prefab scale is multiplied by the diameter, so radius 1 doubles it.
                    particuleSpawned.transform.localScale = particule.transform.localScale * radius * 2;

                    // Mirrors the effect on x by the sign of the dot product between this object's
                    // right axis and the normal with its components swapped. With normal (0, 1)
                    // the swapped vector is (1, 0), so facing right keeps the scale and facing
                    // left flips it.
                    particuleSpawned.transform.SetLocalScaleX(particuleSpawned.transform.localScale.x * (Vector3.Dot(transform.right, new Vector2(collision.GetContact(0).normal.y, collision.GetContact(0).normal.x)) >= 0 ? 1 : -1));
                    particuleSpawned.transform.position = collision.GetContact(0).point;
                    particuleSystemChild = particuleSpawned.GetComponentInChildren<ParticleSystem>();
                    particuleSystemChild.Play();

                    // Each spawned effect removes itself after its particle system's main
                    // duration.
                    Destroy(particuleSpawned, particuleSystemChild.main.duration);
                    fastestVFxDuration = Mathf.Max(fastestVFxDuration, particuleSystemChild.main.duration / 2);
                }
            return fastestVFxDuration;
        }

        /// <summary>
        /// Stops the SoundManager's queued audio source once per valid prefab. Without a collision
        /// the effect sits at this object's position with z set to 0.
        /// </summary>
        private float PlayExplosionInAirVfx(ProjectileVfx vfxExplosion, float radius, Collision2D collision = null)
        {
            float fastestVFxDuration = 0f; ;
            if (vfxExplosion != null)
                foreach (var particule in vfxExplosion.Air)
                {
                    if (particule == null) continue;
                    Singleton<SoundManager>.Instance.sfxQueuedAudioSource.Stop();
                    particuleSpawned = Singleton<ObjectSpawner>.Instance.Spawn(particule);
                    particuleSpawned.name = gameObject.name + "_INTHEAIR_" + particuleSpawned.name;
                    particuleSpawned.transform.localScale = particule.transform.localScale * radius * 2;

                    if (collision != null)
                        particuleSpawned.transform.position = collision.GetContact(0).point;
                    else particuleSpawned.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
                    particuleSystemChild = particuleSpawned.GetComponentInChildren<ParticleSystem>();
                    particuleSystemChild.Play();

                    Destroy(particuleSpawned, particuleSystemChild.main.duration);
                    fastestVFxDuration = Mathf.Max(fastestVFxDuration, particuleSystemChild.main.duration / 2);
                }
            return fastestVFxDuration;
        }

        protected void PrepareFire()
        {
            _alreadyHitEntity.Clear();
        }
        /// <summary>
        /// Before the switch, a hit resets the hit list and _blown like the base method does. After
        /// it, both are left as they are, so an in-flight projectile is not pushed or blown again
        /// by a hit.
        /// </summary>
        protected override void OnPhysicObjectHit()
        {
            if (!_isSwitched)
            {

                _alreadyHitEntity.Clear();
                _blown = false;
            }
        }


    }
}
