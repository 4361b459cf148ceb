/*
 * A language choice button: clicking it saves its languageType as the preference, applies it
 * through LanguageManager, refreshes the logo and then runs the settings back action, while
 * SetLanguageButtonBorder shows or hides the border that marks the current choice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class LanguageButton : MonoBehaviour
    {
        private MainManager mam;
        public Button button;
        public LanguageType languageType;
        public Image borderImage;

        private void Awake()
        {
            mam = GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>();
            button.onClick.AddListener(() =>
            {
                LanguageManager.Instance.SetLanguageTypeToPref(languageType);
                LanguageManager.Instance.AdjustLanguageType();
                mam.mum.SetLogo();
                mam.mum.ProcessSettingBackButton();
            });
        }

        public void SetLanguageButtonBorder(bool value)
        {
            borderImage.enabled = value;
        }
    }

}
