/*
 * Singleton that holds translations and the chosen language. Init reads every row of the translate
 * table from doonadb.db in the persistent data folder into translateDictionary. GetTranslate then
 * picks the text for the language stored in PlayerPrefs, and AdjustLanguageType tells each
 * LanguageComponent to refresh after that choice changes. The first instance survives scene loads,
 * and later copies destroy themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
    public class LanguageManager : MonoBehaviour
    {
        private static LanguageManager _instance;

        public static LanguageManager Instance
        {
            get
            {
                // Covers access before Awake has run by searching the scene. If no LanguageManager
                // exists, the next line fails.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<LanguageManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        void Awake()
        {
            // The first instance is kept across loads. A copy brought in by a reloaded scene
            // destroys its own object.
            if (_instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }

        public Dictionary<string, Translate> translateDictionary = new Dictionary<string, Translate>();

        public void Init()
        {
            Debug.Log("Language Manager Init");
            SQLiteDB db = new SQLiteDB();
            db.Open(Application.persistentDataPath + "/doonadb.db");
            SQLiteQuery query = new SQLiteQuery(db, "select * from translate");
            while (query.Step())
            {
                Dictionary<string, string> translation = new Dictionary<string, string>();
                // Each row holds one column per language, read under the same names the
                // LanguageType values print as.
                foreach (string language in new string[] { "english", "korean", "japanese" })
                {
                    translation[language] = query.GetString(language);
                }
                string key = query.GetString("key");
                // Rows that repeat a key overwrite the earlier entry, so the last row read wins.
                translateDictionary[key] = new Translate(key, translation);
            }
            query.Release();
            db.Close();
        }

        public string GetTranslate(string key)
        {
            Translate translate;
            if (key == null || !translateDictionary.TryGetValue(key, out translate))
            {
                // A null key or an unknown key comes back unchanged, so untranslated text shows as
                // its key.
                return key;
            }
            string text;
            // If the chosen language has no text or an empty one, the English text is used. The
            // English column must exist in every entry, or the indexer throws.
            return translate.translation.TryGetValue(GetLanguageTypeFromPref().ToString(), out text) && !string.IsNullOrEmpty(text) ? text : translate.translation["english"];
        }

        public LanguageType GetLanguageTypeFromPref()
        {
            // The default is English. A stored string that is not a LanguageType name makes
            // Enum.Parse throw.
            return (LanguageType)Enum.Parse(typeof(LanguageType), PlayerPrefs.GetString("language", "english"));
        }

        public void SetLanguageTypeToPref(LanguageType languageType)
        {
            PlayerPrefs.SetString("language", languageType.ToString());
            PlayerPrefs.Save();
        }

        public void AdjustLanguageType()
        {
            // FindObjectsOfType returns only active components, so inactive labels are not
            // refreshed here.
            foreach (LanguageComponent languageComponent in FindObjectsOfType<LanguageComponent>())
            {
                languageComponent.UpdateText();
            }
        }

        public Font GetFont()
        {
            // For example, with English chosen this loads "font/english" from Resources.
            return Resources.Load<Font>("font/" + GetLanguageTypeFromPref());
        }
    }
}
