/*
 * Heart display for a unit's health at two health points per heart. Init rounds the starting
 * health up to an even number, spawns one heart per two points under the container, and shows a
 * crown for bosses. UpdateHealthUI then sets each heart to state 2, 1 or 0 from the current
 * health.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Zentabex
{
    public class HealthHUD : MonoBehaviour
    {
        public Transform target;
        public Vector3 worldOffset;
        public Vector3 screenOffset; // UI must have the anchor lower left as 0,0.
        public Text testText;
        public Transform crown;
        public RectTransform heartContainer;
        public HeartImageScript heartPrefab;

        public List<HeartImageScript> hearts = new List<HeartImageScript>();

        public void Init(Transform _target, int startingHealth, bool isBoss)
        {
            if(startingHealth % 2 == 1)
            {
                Debug.Log("starting health shoud be even number");
                // An odd value is raised by one, so 5 becomes 6 and yields three hearts.
                startingHealth++;
            }
            target = _target;

            AddHeartToContainer(startingHealth/2); // half by each container

            if (isBoss)
            {
                crown.gameObject.SetActive(true);
            }
        }

        void FixedUpdate()
        {
        }

        public void AddHeartToContainer(int count)
        {
            // Numbering continues from the existing count, so added hearts keep unique names.
            int prevCount = hearts.Count;


            for (int i = 0; i < count; i++)
            {
                HeartImageScript newHeartImage = Instantiate(heartPrefab, Vector3.zero, Quaternion.identity);
                newHeartImage.transform.SetParent(heartContainer);
                // Position and scale are reset after parenting so each heart sits at the
                // container's layout position and size.
                newHeartImage.transform.localPosition = Vector2.zero;
                newHeartImage.transform.localScale = Vector2.one;
                newHeartImage.gameObject.name = "Slot_heart_" + (prevCount + i).ToString();

                hearts.Add(newHeartImage);
            }
        }

        public void UpdateHealthUI(int health, int startingHealth)
        {
            // With health 5, the first two hearts get state 2, the third gets state 1, and every
            // later heart gets state 0.
            int fullHeartCount = health / 2; // round down 
            int halfHeartCount = health % 2 == 1 ? 1 : 0; 

            bool hasRemainingHalfHeart = false;

            for (int i = 0; i < hearts.Count; i++)
            {
                if (i < fullHeartCount)
                {
                    hearts[i].SetImageActive(2);
                }
                else
                {
                    // The flag gives the half state only to the first heart after the full ones.
                    if (!hasRemainingHalfHeart && halfHeartCount == 1)
                    {
                        hearts[i].SetImageActive(1);
                        hasRemainingHalfHeart = true;
                    }
                    else
                    {
                        hearts[i].SetImageActive(0);
                    }
                }
            }
        }

        public void DestroyHealthHUD()
        {
            Destroy(gameObject);
        }
    }
}
