/*
 * A sign that shows a translated message over itself. Init stores a title and message. Notice
 * translates the keys it is given, leaves an empty title untranslated, creates a message HUD on
 * its first call and afterwards only updates the HUD's text.
 */
using UnityEngine;

namespace Zentabex
{
    public class Sign : FieldThing
    {
        public string title;
        public string message;

        public MessageHUD messageHUD;
        public Vector3 hudOffset;

        public void Init(string _title, string _message)
        {
            this.title = _title;
            this.message = _message;
        }

        public void Notice(string title, string message)
        {
            string _title = title.Equals(string.Empty) ? string.Empty : LanguageManager.Instance.GetTranslate(title);
            string _message = LanguageManager.Instance.GetTranslate(message);

            if (messageHUD == null)
            {//최초 이벤트
                messageHUD = pm.pum.MakeMessageHUD(gameObject.transform, _title, _message, hudOffset);
            }
            else
            {//재 이벤트
                messageHUD.UpdateMessageUI(_title, _message);
            }
        }
    }
}
