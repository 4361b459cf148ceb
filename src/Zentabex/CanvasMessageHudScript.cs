/*
 * Floating message on a canvas. It keeps its target's position plus an offset and rises at
 * riseSpeed units per second from the moment Init is called. Unity destroys it lifeTime seconds
 * after Init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class CanvasMessageHudScript : MonoBehaviour
    {
        public Transform target;
        public Vector3 worldOffset;
        public Text messageText;
        public float lifeTime = 1f;
        public float riseSpeed = 1f;
        private float startTime;

        // floats up from the target, then removes itself
        public void Init(Transform _target, string message, Color color, Vector3 offset)
        {
            target = _target;
            worldOffset = offset;
            messageText.text = message;
            messageText.color = color;
            startTime = Time.time;
            // Placed at once, so the message does not appear at its old position for one frame.
            UpdatePosition();
            Destroy(gameObject, lifeTime);
        }

        void LateUpdate()
        {
            // Runs in LateUpdate, so the target has finished moving for the frame before the
            // message follows.
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (target != null)
            {
                // For example, with riseSpeed 1, half a second after Init the text sits 0.5 units
                // above target plus offset. Once the target is destroyed, the text stays where it
                // was.
                transform.position = target.position + worldOffset + Vector3.up * riseSpeed * (Time.time - startTime);
            }
        }
    }
}
