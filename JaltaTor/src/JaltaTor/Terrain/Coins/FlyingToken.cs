/*
 * A collectible token that, when touched, credits its token ID to GameManager and plays a fly-away
 * animation before destroying itself. Init must be called first with the token ID, since it spawns
 * the VFX and caches the animator that TouchedCoin turns off. The touched flag makes the pickup
 * run only once. Moving stays true while the tween plays; on completion the token spawns its
 * vanish effect, scales, destroys itself and unregisters from FlyingCoinsGenerator.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using JaltaTor;

namespace JaltaTor.Terrain.Coins
{
    public class FlyingToken : FlyingCoin, IDestructible
    {
        private string _Id = "";

        public GameObject Token_VFX; //particle VFX of the token

        private GameObject particule; //instantiated VFX
        private ParticleSystem ps;    //Particle System of the instantiated VFX
        private Animator anim;        //animator of the token model

        public bool Moving = false;

        public void Init(string id)
        {
            _Id = id;
            //Instantiate and start playing token vfx
            particule = Singleton<ObjectSpawner>.Instance.Spawn(Token_VFX, transform);
            // Places the VFX 5 units along world forward from the token while it stays parented to
            // it.
            particule.transform.position = transform.position + Vector3.forward * 5; //move forward
            ps = particule.GetComponent<ParticleSystem>();
            ps.Play();
            anim = GetComponentInChildren<Animator>();
        }

        protected override void TouchedCoin()
        {
            if (!touched)
            {
                particule.SetActive(false);     //turn off particle vfx
                anim.enabled = false;           //turn off animation

                // Cleared again when the sequence completes.
                Moving = true;                  //this coin is already considered as disabled

                //Logic to make the coin fly away and increase the token count

                if (Singleton<SoundManager>.IsInstantiated)
                {
                    Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.getRandomUICoinsPickup());
                }

                if (Singleton<GameManager>.IsInstantiated)
                {
                    Singleton<GameManager>.Instance.AddSpecialCurrency(_Id);    //increase the count of that token
                }


                //Tween scale

                touched = true;

                // Timeline: the token rises over 0 to 0.4 s, its rotation resets instantly at 0.1
                // s, it scales to 1.2 over 0.2 to 0.5 s, it makes a bouncing half turn over 0.2 to
                // 0.8 s and a second half turn over 0.8 to 1.4 s, so OnComplete fires at 1.4 s.
                Sequence seq = DOTween.Sequence();
                seq.Insert(0, transform.DOLocalMoveY(transform.position.y + 1.25f, 0.4f));
                seq.Insert(0.1f, model.transform.DORotate(new Vector3(0f, 0f, 0f), 0f, RotateMode.Fast));
                seq.Insert(0.2f, transform.DOScale(1.2f, 0.3f));
                seq.Insert(0.2f, model.transform.DORotate(new Vector3(0f, 180f, 0f), .6f, RotateMode.Fast).SetEase(Ease.InOutBounce));
                seq.Insert(0.8f, model.transform.DORotate(new Vector3(0f, 360f, 0f), .6f, RotateMode.Fast));
                seq.OnComplete(() =>
                {
                    Moving = false;

                    GameObject go = Singleton<ObjectSpawner>.Instance.Spawn(goldEffect, null);
                    go.transform.position = transform.position;
                    ParticleSystem s = go.GetComponent<ParticleSystem>();
                    s.Play();

                    if(Singleton<SoundManager>.IsInstantiated)
                    {
                        Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.GameplaySfx.TokenVanishing);
                    }


                    // The effect lives for its particle system's main duration; the token itself
                    // is destroyed after a further 0.3 s scale tween.
                    Destroy(go, s.main.duration);
                    transform.DOScale(1.2f, 0.3f).OnComplete(() =>
                    {
                        Destroy(this.gameObject);

                    });

                    if (Singleton<FlyingCoinsGenerator>.IsInstantiated)
                    {
                        Singleton<FlyingCoinsGenerator>.Instance.RemoveToken(this);
                    }
                }).SetAutoKill(true).Play();

            }
        }
    }
}
