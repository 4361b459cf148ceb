/*
 * Puts the translation of key into a Text using the current language's font, and picks a font size
 * per language. Awake records the inspector size as defaultSize; Start and any later UpdateText
 * call then apply the text and size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class LanguageComponent : MonoBehaviour
    {
        public Text target;
        public string key;
        public int defaultSize;
        /// <summary>
        /// -1 means no override, so the default size is used; this way, switching from Korean back
        /// to another language restores the original size.
        /// </summary>
        public int preferredKoreanSize = -1;
        public int preferredJapaneseSize = -1;

        void Awake()
        {
            defaultSize = target.fontSize;
        }

        void Start()
        {
            UpdateText();
        }

        public void UpdateText()
        {
            target.font = LanguageManager.Instance.GetFont();
            target.text = LanguageManager.Instance.GetTranslate(key);

            if (LanguageManager.Instance.GetLanguageTypeFromPref() == LanguageType.korean && preferredKoreanSize != -1)
            {
                target.fontSize = preferredKoreanSize;
            }
            else if (LanguageManager.Instance.GetLanguageTypeFromPref() == LanguageType.japanese && preferredJapaneseSize != -1)
            {
                target.fontSize = preferredJapaneseSize;
            }
            else
            {
                target.fontSize = defaultSize;
            }
        }
    }

}
