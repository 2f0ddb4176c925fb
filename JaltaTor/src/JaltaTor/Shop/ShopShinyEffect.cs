using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor.Shop
{
    //Class managing shiny effect on the shop item button
    public class ShopShinyEffect : MonoBehaviour
    {


        /// <summary>
        /// Update interval of the coroutine, in seconds.
        /// </summary>
        private const float SHINEFREQ = .1f;                  //shine frequency in seconds

        public Image rays;                                    //surface where ray sprite is shown
        public Image fixedraybackground;                      //surface where ray background sprite is shown

        public Color rayColor;                                //overall color of ray

        IEnumerator Start()
        {

            rays.color = rayColor;
            fixedraybackground.color = rayColor;

            while (true)
            {
                // Each step moves the alpha 5% toward a random target, so the flicker is gradual
                // rather than jumping.
                rays.color = Color.Lerp(rays.color, new Color(rays.color.r, rays.color.g, rays.color.b, Random.Range(0.0f, 1.0f)), 0.05f);

                yield return new WaitForSeconds(SHINEFREQ);
            }
        }

    }
}
