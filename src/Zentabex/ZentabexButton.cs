/*
 * Hooks the Button on the same GameObject to play clickSound through SoundManager, reading the
 * name at each click so later changes apply.
 */
using UnityEngine;
using UnityEngine.UI;
using Zentabex;

namespace Zentabex
{
	public class ZentabexButton : MonoBehaviour
	{
		private Button _button;
		
		public string clickSound = "pop";
		
		private void Awake()
		{
			_button = GetComponent<Button>();
			
			_button.onClick.AddListener(() => 
			SoundManager.Instance.Play(clickSound));
		}
	}
}
