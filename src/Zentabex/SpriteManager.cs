/*
 * Looks up sprites by name under the sprite folder in Resources for UI code such as
 * UpgradeSlotScript. It uses the same keep-first, destroy-duplicates singleton as the other
 * managers, and Init only logs.
 */
using UnityEngine;

namespace Zentabex
{
    public class SpriteManager : MonoBehaviour
    {
        private static SpriteManager _instance;

        public static SpriteManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SpriteManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        void Awake()
        {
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

        public void Init()
        {
            Debug.Log("Sprite Manager Init");
        }

        public Sprite GetSprite(string spriteName)
        {
            // Resources.Load returns null when no sprite has that name, so callers get null rather
            // than an error.
            return Resources.Load<Sprite>("sprite/" + spriteName);
        }
    }
}
