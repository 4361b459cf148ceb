/*
 * Turns pointer, keyboard and on-screen button input into player actions, using a control mode
 * read from the "control" PlayerPrefs key in Awake. In dpad mode the arrow buttons send swipe
 * actions, and the public isTouching flag drives a single hold-attack per press. In swipe modes,
 * Update follows mouse button 0 through a press. It tells a tap, a swipe and a hold apart, and
 * while holding it rotates the body toward the drag and keeps the camera zoomed. The isTouching,
 * isHolding and direction fields carry that state across frames, and every action goes through the
 * PlayManager on the same GameObject.
 */
namespace Zentabex
{
	public class InputManager : UnityEngine.MonoBehaviour
	{
		private PlayManager pm;

		public ControlType controlType;

		private UnityEngine.Vector3 touchStartPosition;

		public float touchStartTime;

		public bool isTouching;

		public bool isHolding;

		[UnityEngine.Header("UI")]
		public UnityEngine.GameObject arrowButtonWrapper;

		public UnityEngine.GameObject attackButtonWrappe;

		public UnityEngine.UI.Button arrowUpButton;

		public UnityEngine.UI.Button arrowRightButton;

		public UnityEngine.UI.Button arrowDownButton;

		public UnityEngine.UI.Button arrowLeftButton;

		public UnityEngine.UI.Button attackButton;

		private bool isZoom;

		private float holdingTime = 0.25f;

		private float minSwipeDistance = 20f;

		public Direction direction = Direction.None;

		private void Awake()
		{
			pm = GetComponent<PlayManager>();
			// Enum.Parse throws when the stored string is not a ControlType name. A missing key
			// falls back to "swipe".
			controlType = (ControlType)System.Enum.Parse(typeof(ControlType), UnityEngine.PlayerPrefs.GetString("control", "swipe"));
			// Init must run after controlType is set, because it picks the listeners or hides the
			// buttons based on the mode.
			Init();
		}

		private void Init()
		{
			// Each arrow listener does nothing while isHolding is true, so pressing an arrow
			// during a hold-attack does not also move or act.
			if (controlType == ControlType.dpad)
			{
				arrowUpButton.onClick.AddListener(() =>
				{
					if (!isHolding)
					{
						pm.prm.player.Action(TouchInput.SwipeUp);
					}
				});
				arrowRightButton.onClick.AddListener(() =>
				{
					if (!isHolding)
					{
						pm.prm.player.Action(TouchInput.SwipeRight);
					}
				});
				arrowDownButton.onClick.AddListener(() =>
				{
					if (!isHolding)
					{
						pm.prm.player.Action(TouchInput.SwipeDown);
					}
				});
				arrowLeftButton.onClick.AddListener(() =>
				{
					if (!isHolding)
					{
						pm.prm.player.Action(TouchInput.SwipeLeft);
					}
				});
			}
			else
			{
				// Outside dpad mode both button groups are hidden, so only swipes, taps and keys
				// remain.
				arrowButtonWrapper.SetActive(false);
				attackButtonWrappe.SetActive(false);
			}
		}

		private void Update()
		{
			if (controlType == ControlType.dpad)
			{
				if (isTouching)
				{
					// isHolding stays true until isTouching clears, so equipping and choosing the
					// attack trigger happen once per press, not every frame.
					if (!isHolding)
					{
						pm.prm.SetWeaponOrToolToPlayer(pm.prm.weaponSlot.itemData);
						isHolding = true;
						pm.prm.player.animator.SetBool("holding", true);
						WeaponType weaponType = pm.prm.player.weapon.weaponType;
						if (weaponType == WeaponType.fist || weaponType == WeaponType.dagger || weaponType == WeaponType.longsword || weaponType == WeaponType.warhammer)
						{
							pm.prm.player.isPlayerAttacking = true;
							pm.prm.player.animator.SetTrigger("attack_sword");
						}
						else if (weaponType == WeaponType.broadsword || weaponType == WeaponType.waraxe)
						{
							pm.prm.player.isPlayerAttacking = true;
							pm.prm.player.animator.SetTrigger("attack_mittelhau");
						}
						else if (weaponType == WeaponType.bow || weaponType == WeaponType.crossbow || weaponType == WeaponType.shotgun)
						{
							// A ranged attack fires only with ammo left, no reload running and no
							// attack already in progress. Otherwise the hold still starts, but no
							// trigger is set.
							if (pm.prm.player.remainProjectile > 0 && !pm.prm.player.isProjectileReloading && !pm.prm.player.isPlayerAttacking)
							{
								pm.prm.player.isPlayerAttacking = true;
								pm.prm.player.animator.SetTrigger("attack_bow");
							}
						}
						else if (weaponType == WeaponType.spear)
						{
							pm.prm.player.isPlayerAttacking = true;
							pm.prm.player.animator.SetTrigger("attack_spear");
						}
					}
				}
				else if (isHolding)
				{
					// Clearing isTouching ends the hold and lowers the holding animation.
					pm.prm.player.animator.SetBool("holding", false);
					isHolding = false;
				}
			}
			else if (controlType == ControlType.swipe || controlType == ControlType.swipe2)
			{
				// Reset every frame, so direction only reflects the current drag and stays None
				// when nothing is pressed.
				direction = Direction.None;
				// isZoom detects changes in isHolding, so HoldZoomIn and ReleaseZoomOut are each
				// called once per change. This runs before the early return, so the zoom can still
				// release over UI or after death.
				if (!isZoom && isHolding)
				{
					isZoom = true;
					pm.cc.HoldZoomIn();
				}
				else if (isZoom && !isHolding)
				{
					isZoom = false;
					pm.cc.ReleaseZoomOut();
				}
				// Touch and keyboard handling are skipped while the pointer is over a Button, the
				// player is dead or the craft panel is open.
				if (IsUITouched() || pm.prm.isPlayerDead || pm.pum.isCraftPanelOpend)
				{
					return;
				}
				if (UnityEngine.Input.GetMouseButtonDown(0))
				{
					touchStartPosition = UnityEngine.Input.mousePosition;
					isTouching = true;
					touchStartTime = UnityEngine.Time.realtimeSinceStartup;
				}
				if (isTouching)
				{
					// A press becomes a hold once it lasts longer than holdingTime (0.25 s)
					// without first being used up as a swipe. Unlike dpad mode, isPlayerAttacking
					// is not set here.
					if (!isHolding && UnityEngine.Time.realtimeSinceStartup - touchStartTime > holdingTime)
					{
						isHolding = true;
						pm.prm.player.animator.SetBool("holding", true);
						WeaponType weaponType = pm.prm.player.weapon.weaponType;
						if (weaponType == WeaponType.fist || weaponType == WeaponType.dagger || weaponType == WeaponType.longsword || weaponType == WeaponType.warhammer)
						{
							pm.prm.player.animator.SetTrigger("attack_sword");
						}
						else if (weaponType == WeaponType.broadsword || weaponType == WeaponType.waraxe)
						{
							pm.prm.player.animator.SetTrigger("attack_mittelhau");
						}
						else if (weaponType == WeaponType.bow || weaponType == WeaponType.crossbow || weaponType == WeaponType.shotgun)
						{
							if (pm.prm.player.remainProjectile > 0 && !pm.prm.player.isProjectileReloading && !pm.prm.player.isPlayerAttacking)
							{
								pm.prm.player.animator.SetTrigger("attack_bow");
							}
						}
						else if (weaponType == WeaponType.spear)
						{
							pm.prm.player.animator.SetTrigger("attack_spear");
						}
					}
					UnityEngine.Vector3 currentPosition = UnityEngine.Input.mousePosition;
					float distance = UnityEngine.Vector3.Distance(touchStartPosition, currentPosition);
					// delta is start minus current, so a rightward drag has negative x. For
					// example, start (100,100) and now (140,110) give delta (-40,-10), and |x| >
					// |y| picks Right. A zero delta leaves direction as None.
					UnityEngine.Vector3 delta = touchStartPosition - currentPosition;
					if (delta.x < 0f)
					{
						if (UnityEngine.Mathf.Abs(delta.x) > UnityEngine.Mathf.Abs(delta.y))
						{
							direction = Direction.Right;
						}
						else if (delta.y > 0f)
						{
							direction = Direction.Down;
						}
						else if (delta.y < 0f)
						{
							direction = Direction.Up;
						}
					}
					else if (UnityEngine.Mathf.Abs(delta.x) > UnityEngine.Mathf.Abs(delta.y))
					{
						direction = Direction.Left;
					}
					else if (delta.y > 0f)
					{
						direction = Direction.Down;
					}
					else if (delta.y < 0f)
					{
						direction = Direction.Up;
					}
					if (isHolding)
					{
						pm.prm.SetWeaponOrToolToPlayer(pm.prm.weaponSlot.itemData);
						// While holding, turning needs only half the swipe distance (10 px) and
						// runs at half the rotation duration. The weapon slot item is re-equipped
						// every frame.
						if (distance > minSwipeDistance * 0.5f)
						{
							pm.prm.player.RotateBody(direction, pm.prm.player.rotationDuration * 0.5f, true, true);
						}
						if (UnityEngine.Input.GetMouseButtonUp(0))
						{
							pm.prm.player.animator.SetBool("holding", false);
							isHolding = false;
							isTouching = false;
						}
					}
					else if (distance > minSwipeDistance)
					{
						TouchInput touchInput = TouchInput.SwipeDown;
						if (direction == Direction.Up)
						{
							touchInput = TouchInput.SwipeUp;
						}
						else if (direction == Direction.Right)
						{
							touchInput = TouchInput.SwipeRight;
						}
						else if (direction == Direction.Down)
						{
							touchInput = TouchInput.SwipeDown;
						}
						else if (direction == Direction.Left)
						{
							touchInput = TouchInput.SwipeLeft;
						}
						pm.prm.player.Action(touchInput);
						pm.prm.player.animator.SetBool("holding", false);
						isHolding = false;
						isTouching = false;
					}
					else if (UnityEngine.Input.GetMouseButtonUp(0))
					{
						pm.prm.player.animator.SetBool("holding", false);
						isHolding = false;
						isTouching = false;
						pm.prm.player.Action(TouchInput.Tap);
					}
				}
				// The arrow keys and Space work alongside touch in the swipe modes, but only when
				// the early return above did not fire.
				if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.UpArrow))
				{
					pm.prm.player.Action(TouchInput.SwipeUp);
				}
				if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.RightArrow))
				{
					pm.prm.player.Action(TouchInput.SwipeRight);
				}
				if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.DownArrow))
				{
					pm.prm.player.Action(TouchInput.SwipeDown);
				}
				if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.LeftArrow))
				{
					pm.prm.player.Action(TouchInput.SwipeLeft);
				}
				if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Space))
				{
					pm.prm.player.Action(TouchInput.Tap);
				}
			}
		}

		/// <summary>
		/// IsUITouched raycasts all UI at the pointer and returns true only when some hit carries a
		/// Button. Other UI under the pointer does not block input.
		/// </summary>
		private bool IsUITouched()
		{
			UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
			pointerData.position = UnityEngine.Input.mousePosition;
			System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> results = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);
			for (int i = 0; i < results.Count; i++)
			{
				if (results[i].gameObject.GetComponent<UnityEngine.UI.Button>() != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
