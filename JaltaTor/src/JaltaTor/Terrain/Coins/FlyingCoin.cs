/*
 * A collectible coin that reacts to its first trigger contact or weapon hit by playing a gold
 * particle effect, hiding its mesh, crediting one coin to the battle and leaving
 * FlyingCoinsGenerator's list. It then destroys itself once the effect's duration has passed.
 * Until it is touched, the generator spins it each frame through RotateCoin.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Coins
{
    [ExecuteInEditMode]
    public class FlyingCoin : MonoBehaviour, IDestructible
    {
        public GameObject goldEffect;
        protected bool touched = false;
        protected Transform model;

        private void Awake()
        {
            Check.IsTrue(goldEffect != null && goldEffect.GetComponent<ParticleSystem>() != null, "Coin Vfx not defined with a valid vfx component");
            // The first child is taken as the visible model that RotateCoin spins, so the prefab
            // needs at least one child.
            model = transform.GetChild(0);
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            TouchedCoin();
        }
        public void Hit(Collider2D touchedCollider, float damage, Vector3 impactPosition, float radius)
        {
            TouchedCoin();
        }
        protected virtual void TouchedCoin()
        {
            // A trigger contact and a Hit can both arrive for the same coin; the touched flag
            // makes sure the coin is only credited once.
            if (touched)
            {
                return;
            }
            ParticleSystem particleSystem = Singleton<ObjectSpawner>.Instance.Spawn(goldEffect, transform).GetComponent<ParticleSystem>();
            particleSystem.Play();
            GetComponentInChildren<MeshRenderer>().enabled = false;
            // Destruction waits for the effect's main duration, and meanwhile the hidden mesh
            // makes the coin look already gone.
            Destroy(gameObject, particleSystem.main.duration);
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsPickup());
            Singleton<GameManager>.Instance.IncreaseCoinsGainInBattle(1);
            touched = true;
            Singleton<FlyingCoinsGenerator>.Instance.RemoveCoin(this);
        }

        public void RotateCoin()
        {
            if (touched)
            {
                return;
            }
            // Turns at 45 degrees per second around the vertical axis, scaled by frame time so
            // speed is frame-rate independent.
            model.Rotate(Vector3.up * (Time.deltaTime * 45f));
        }

        public void ForceDestroy()
        {
            Destroy(gameObject);
        }
    }
}
