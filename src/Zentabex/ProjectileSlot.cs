/*
 * UI slot that tints its projectile image with the active color when passed true and the disabled
 * color when passed false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class ProjectileSlot : MonoBehaviour
    {
        public Color activeColor;
        public Color disableColor;
        public Image projectileImage;

        public void SetProjectileActive(bool value)
        {
            if(value)
            {
                projectileImage.color = activeColor;
            }
            else
            {
                projectileImage.color = disableColor;
            }
        }
    }
}
