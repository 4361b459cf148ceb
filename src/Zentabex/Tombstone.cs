/*
 * Plays the configured tombstone sound through the shared SoundManager when called.
 */
using UnityEngine;

namespace Zentabex
{
    public class Tombstone : MonoBehaviour
    {
        public string tombstoneSound;

        public void PlayTobmstoneSound()
        {
            SoundManager.Instance.Play(tombstoneSound);
        }
    }
}
