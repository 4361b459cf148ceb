/*
 * An item lying on a map node, carrying its item data. Setting dead makes the next Update remove
 * the object's entry, keyed by instance ID, from the object dictionary and destroy the object.
 * Speak builds a message HUD on its first call and afterwards only updates that HUD's title and
 * message.
 */
using UnityEngine;
using Zentabex;

public class FieldItem : Entity
{
    public ItemType itemType;
    public string itemId;
    public string itemName;
    public string itemDesc;
    public int durability;
    public int quantity;
    public int value;
    public bool dead;
    public bool isCraftItem;

    public MessageHUD messageHUD;
    public Vector3 hudOffset;
     
    private void Update()
    {
        if (dead)
        {
            DestroyFieldItem();
        }
    }

    public void DestroyFieldItem()
    {
        pm.om.RemoveObjectInDic(mapNode, gameObject.GetInstanceID());
        Destroy(gameObject);
    }

    public void Speak(string title, string message, bool isAlwaysOn)
    {
        if (messageHUD == null)
        {//최초 이벤트
            messageHUD = pm.pum.MakeMessageHUD(gameObject.transform, title, message, hudOffset, isAlwaysOn);
        }
        else
        {//재 이벤트
            messageHUD.UpdateMessageUI(title, message);
        }
    }
}
