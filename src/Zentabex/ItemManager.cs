/*
 * A component with an empty Start, so attaching it has no runtime effect.
 */
using UnityEngine;

namespace Zentabex
{
    public class ItemManager : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
