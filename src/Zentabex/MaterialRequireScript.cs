/*
 * Fills one material requirement row with a sprite, a translated name and a count. The count is
 * green when the owned amount covers the requirement and red otherwise; 3 owned of 5 shows a red
 * 3/5. A negative owned count shows only the required number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
	public class MaterialRequireScript : MonoBehaviour {
		public Image materialImage;
		public Text materialName;

		public Text quantity;
		
		public void Init(ItemModel itemData, int ownedQuantity, int requiredQuantity) 
		{
			materialImage.sprite = SpriteManager.Instance.GetSprite(itemData.itemImage);
			materialName.text = LanguageManager.Instance.GetTranslate(itemData.itemId);
			
			if(ownedQuantity < 0) {
				quantity.text = requiredQuantity.ToString();
			}
			else if(ownedQuantity >= requiredQuantity) {
				quantity.text = "<color=#92CE3E>" + ownedQuantity.ToString() + "</color>/" + requiredQuantity.ToString();
			}
			else {
				quantity.text = "<color=#CE3E3E>" + ownedQuantity.ToString() + "</color>/" + requiredQuantity.ToString();
			}
		}

	}
}
