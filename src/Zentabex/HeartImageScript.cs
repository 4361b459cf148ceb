/*
 * Shows one heart slot on a health display by swapping between the full and half sprites or hiding
 * the image, driven by a count of half-hearts from 0 to 2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class HeartImageScript : MonoBehaviour
    {
        public Sprite fullHeart;
        public Sprite halfHeart;
        public Image heartImage;

        public Animator animator;
        
        /// <summary>
        /// Values other than 0, 1 or 2 change nothing and leave the previous sprite and visibility
        /// in place.
        /// </summary>
        public void SetImageActive(int value)
        {
            if(value == 2)
            {
                heartImage.enabled = true;
                heartImage.sprite = fullHeart;
            }
            else if(value == 1)
            {
                heartImage.enabled = true;
                heartImage.sprite = halfHeart;
            }
            else if(value == 0)
            {
                heartImage.enabled = false;
            }
        }
    }
}
