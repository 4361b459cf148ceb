/*
 * Floating message box with a title and text that hides itself lifeTime seconds after it was last
 * shown, unless it is set to always-on. Every show or text update restarts the timer, which runs
 * on real time and so ignores Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class MessageHUD : MonoBehaviour
    {
        public Transform target; // 누구를 따라갈것이냐
        public Vector3 worldOffset;
        public Vector3 screenOffset; // UI must have the anchor lower left as 0,0.
        public Transform messageContainer;
        public Text titleText;
        public Text messageText;

        public bool isActive;
        private float deactiveTime;
        public float lifeTime;
        private bool isAlwaysOn;


        public void Init(Transform _target, string _titleText, string _messageText, bool _isAlwaysOn)
        {
            target = _target;
            isAlwaysOn = _isAlwaysOn;

            UpdateMessageUI(_titleText, _messageText);
            SetMessageHudActive(true);
        }

        void LateUpdate()
        {
            // if item is not always one, set invisible after lifeTime
            if(!isAlwaysOn && isActive && deactiveTime < Time.realtimeSinceStartup)
            {
                SetMessageHudActive(false);
            }
        }

        private void SetMessageHudActive(bool value)
        {
            isActive = value;
            // Only the container is toggled, so this component's LateUpdate keeps running while
            // the box is hidden.
            messageContainer.gameObject.SetActive(value);

            if (value)
            {
                deactiveTime = Time.realtimeSinceStartup + lifeTime;
            }
        }

        public void UpdateMessageUI(string _titleText, string _messageText)
        {
            SetMessageHudActive(true);
            // An empty title hides the title object, but the text is still assigned.
            if(_titleText.Equals(string.Empty))
            {
                titleText.gameObject.SetActive(false);
            }
            else
            {
                titleText.gameObject.SetActive(true);
            }
            titleText.text = _titleText;
            messageText.text = _messageText;
        }
        
        public void SetAlwaysOn(bool value)
        {
            isAlwaysOn = value;

            // Turning always-on off does not hide the box at once. LateUpdate hides it once the
            // current deadline has passed.
            if(isAlwaysOn)
            {
                SetMessageHudActive(true);
            }
        }

        public void DestroyMessageHUD()
        {
            Debug.Log("DestroyMessageHUD()");
            Destroy(gameObject);
        }
    }
}
