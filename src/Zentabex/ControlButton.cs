/*
 * Settings button for one control type. A click saves that type to prefs and reads it back into
 * GameManager, then refreshes the control and back buttons through the main UI manager.
 */
using Zentabex;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class ControlButton : MonoBehaviour
    {
        MainManager mam;

        public Button button;

        public ControlType controlType;
        public Image borderImage;

        private void Awake()
        {
            mam = GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>();
            button.onClick.AddListener(delegate { GameManager.Instance.SetControlTypeToPref(controlType); GameManager.Instance.GetControlTypeFromPref(); mam.mum.UpdateControlBackButton(); mam.mum.ProcessSettingBackButton(); });
        }

        public void SetControlButtonBorderImage(bool value)
        {
            borderImage.enabled = value;
        }
    }
}
