/*
 * Map tile whose top switches between a bright color and a dark color.
 */
using UnityEngine;

namespace Zentabex
{
    public class Block : MonoBehaviour
    {
        public MapNode mapNode;

        public Color brightColor;
        public Color darkColor;

        public Renderer blockTopRenderer;

        private Material blockTopMaterial;

        private void Awake()
        {
            // Renderer.material gives this renderer its own material instance, so color changes
            // affect only this block.
            blockTopMaterial = blockTopRenderer.material;
        }


        public void SetBlockTopBrightColor()
        {
            blockTopMaterial.color = brightColor;
        }

        public void SetBlockTopDarkColor()
        {
            blockTopMaterial.color = darkColor;
        }
    }
}
