/*
 * Drives the in-run interface of a stage: inventory slot views, hearts and experience, coin and
 * score labels, floating HUDs, the item info panel, the big counter panel, the death and revive
 * panel, the result panel, the craft button blink, unlock popups and the quest panel. Awake wires
 * each button to a lambda that forwards either to methods here or to the PlayManager, which is
 * found lazily by tag. Start fades the scene in and runs an opening counter that ends by showing
 * the stage title. Game state lives in PlayManager, its prm member and singletons such as
 * ScoreManager; this class mostly reads that state and redraws from it when other code calls its
 * Update methods. On death, DeadPanelFall starts a counter that ends in GameOver unless a continue
 * button first stops it; lastCounterCoroutine is the shared handle that makes that stop possible.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Zentabex
{
    public class PlayUIManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for the pm property; it stays null until first use and then caches the
        /// PlayManager found by tag.
        /// </summary>
        private PlayManager _pm;

        /// <summary>
        /// View i in each of these lists is drawn from slot i of the matching list on pm.prm, so
        /// each view list must be no longer than its data list, because UpdateSlotUI indexes the
        /// data by the view count.
        /// </summary>
        public List<SlotScript> equipSlots;
        public List<SlotScript> materialSlots;
        public List<SlotScript> instantSlots;

        public Button junkItemButton;
        public Button slotLockButton;
        public Image slotLockButtonImage;
        public Sprite lockedSprite;
        public Sprite unlockedSprite;

        public Slider expSlider;
        public Text levelText;
        public Text expText;
        public Text stageNameText;

        [Header("Heart")]
        public RectTransform heartContainer;

        public HeartImageScript heartPrefab;
        public GridLayoutGroup heartGrid;
        /// <summary>
        /// Heart views currently in heartContainer, in display order; each heart stands for two
        /// health points, and UpdateHealthUI grows or shrinks this list at its end.
        /// </summary>
        public List<HeartImageScript> hearts = new List<HeartImageScript>();

        [Header("Quest")]
        public Animator questAnimator;

        public Text questDesc;
        public Text questValue;
        public Slider questSlider;

        [Header("Coin")]
        public Animator coinAnimator;

        public Text coinText;
        public Animator coinAnimatorInDeadPanel;
        public Text coinTextInDeadPanel;

        [Header("Score")]
        public Text scoreText;

        [Header("HUD")]
        public Transform hudContainer;

        public HealthHUD healthHUD;
        public MessageHUD messageHUD;
        public CanvasMessageHudScript canvasMessageHUD;

        [Header("InfoPanel")]
        public GameObject infoPanel;

        public Image infoImage;
        public Text infoTitle;
        public Text infoType;
        public Text infoDesc;
        public Text infoQuantity;
        public Transform infoLevelPanel;
        public Text infoLevelText;

        /// <summary>
        /// Mirrors whether infoPanel is shown and is changed only through SetInfoPanelActive;
        /// UpdateSlotDurability reads it to decide whether to rebuild the open panel.
        /// </summary>
        public bool isInfoPanelActive = false;
        public float infoPanelLifeTime = 4.0f;
        /// <summary>
        /// Set by ExpandPanelDeactiveTime from realtimeSinceStartup, so it is measured in real
        /// time, independent of Time.timeScale.
        /// </summary>
        private float infoPanelDeactiveTime;

        /// <summary>
        /// Slot last chosen for the info panel; the junk and lock buttons and the parameterless
        /// UpdateInfoPanel act on this pair, and -1 is the starting index before any slot is
        /// chosen.
        /// </summary>
        public SlotType lastSelectSlotType;
        public int lastSelectSlotIndex = -1;

        public Button infoPanelCloseButton;

        //FADER
        [Header("Fader")]
        public Animator faderAnimator;

        public Image faderImage;
        public Animator overlayFaderAnimator;
        public Image overlayFaderImage;

        [Header("Wrapper")]
        public Animator topPanelAnimator;

        public Animator bottomPanelAnimator;

        //DEAD
        [Header("Dead")]
        public Animator deadPanelAnimator;

        public Button continueWithAdButton;
        public Button continueWithCoinButton;

        public Button gameOverButton;
        public Button mainButton;

        public Slider timerSlide;
        public Text reviveCostText;

        public Transform reviveHeartContainer;
        public Transform reviveHeartPrefab;

        //RESULT
        [Header("Result")]
        public Text resultLabel;

        public Text killScore;
        public Text comboScore;
        public Text coinScore;
        public Text craftingScore;

        public Text shrineScore;

        public Text questScore;

        public Text totalScore;

        public Button doubleCoinButton;

        //COUNTER
        [Header("Counter")]
        public Image counterGradation;

        public GameObject counterPanel;
        public Animator counterPanelAnimator;
        public Text counterText;
        public Text subCounterText;

        /// <summary>
        /// Handle of the most recent StartCounterCo; every ActivateCounterPanel call overwrites it,
        /// so StopCoroutine on it stops only the latest counter, which during death is the revive
        /// countdown.
        /// </summary>
        private Coroutine lastCounterCoroutine;
        /// <summary>
        /// Seconds left on the revive slider, counted down in Update while isRemainCount is true;
        /// this timer only drives the slider, and the actual game-over call comes from the counter
        /// coroutine.
        /// </summary>
        private float remainReviveTime;
        private bool isRemainCount = false;

        //KILL
        [Header("Kill")]
        public Animator killComboAnimator;

        public Text killComboText;

        //PAUSE
        [Header("Pause")]
        public Animator pauseAnimator;

        public Transform pausePanel;
        public Button pauseButton;
        public Button resumeButton;
        public Button giveUpOnPauseButton;

        public Transform skipTutorialPanel;
        public Button skipTutorialButton;

        //CRAFT
        [Header("Craft")]
        public CraftPanelScript craftPanel;

        public Button craftPanelOpenButton;
        /// <summary>
        /// Guards SetCraftButtonBlink so the blink coroutine starts at most once for this
        /// component.
        /// </summary>
        public bool isCraftEventOccur;
        public Image craftPanelOpenButtonImage;
        public Color colorA;
        public Color colorB;
        /// <summary>
        /// Once true, the blink loop exits at its next step; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool craftPanelButtonClicked;
        /// <summary>
        /// Picks open or close in the craft button handler and is read by SetInfoPanelActive; this
        /// class never writes it.
        /// </summary>
        public bool isCraftPanelOpend = false;

        //UNLOCK
        [Header("ItemUnlock")]
        public Animator unlockUnimator;

        public Image unlockItemImage;
        public Text unlockMessage;

        /// <summary>
        /// Difficulty stars of the enemy unlock popup; UnlockEnemy fills the first gameDifficulty
        /// of them.
        /// </summary>
        public Image[] stars;
        public Sprite filledStar;
        public Sprite emptyStar;

        //ENEMY UNLOCK
        [Header("EnemyUnlock")]
        public Animator enemyUnlockUnimator;

        public Image enemyImage;
        public Text enemyName;

        //AD
        [Header("Unlock")]
        public Button adAndCoinButton;

        public GameObject adAndCoinWrapper;

        //HELP
        [Header("Help")]
        public Animator helpAnimator;

        // Methods
        private PlayManager pm
        {
            // On first access, finds the object tagged PlayManager and caches its component; if no
            // object carries the tag, FindGameObjectWithTag returns null and the chained
            // GetComponent call throws.
            get
            {
                if (_pm == null)
                {
                    _pm = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
                }
                return _pm;
            }
        }

        /// <summary>
        /// Registers each button listener once; the lambdas read fields such as lastSelectSlotType
        /// and lastSelectSlotIndex when clicked, not when registered, so they always act on the
        /// latest selection.
        /// </summary>
        private void Awake()
        {
            skipTutorialButton.onClick.AddListener(() =>
            {
                // Marks the tutorial as done through GameManager, then has PlayManager process a
                // "clear" stage event.
                GameManager.Instance.SetTutorialStatus(1);
                pm.ProcessStageEvent("clear");
            });

            // junkItemButton
            junkItemButton.onClick.AddListener(() =>
            {
                // Drops the item in the selected slot; the false flag goes to PutDownItemFromSlot
                // unchanged.
                pm.prm.PutDownItemFromSlot(lastSelectSlotType, lastSelectSlotIndex, false);
            });

            // slotLockButton
            slotLockButton.onClick.AddListener(() =>
            {
                pm.prm.ToggleSlotLock(lastSelectSlotType, lastSelectSlotIndex);
            });

            // infoPanelCloseButton
            infoPanelCloseButton.onClick.AddListener(() =>
            {
                SetInfoPanelActive(false);
            });

            // continueWithAdButton
            continueWithAdButton.onClick.AddListener(() =>
            {
                // Clearing isRemainCount freezes the revive slider before the continue path runs.
                isRemainCount = false;
                ContinueGame();
            });

            // continueWithCoinButton
            continueWithCoinButton.onClick.AddListener(() =>
            {
                isRemainCount = false;
                ContinueGameWithCoin();
            });

            // gameOverButton
            gameOverButton.onClick.AddListener(() =>
            {
                // The revive counter started in DeadPanelFall calls GameOver when it runs out;
                // stopping that coroutine before calling GameOver here keeps GameOver from running
                // a second time later.
                isRemainCount = false;

                // 리바이브 쿠틴 중단
                StopCoroutine(lastCounterCoroutine);
                GameOver();
            });

            // mainButton
            mainButton.onClick.AddListener(() =>
            {
                pm.EndRun();
            });

            // pauseButton
            pauseButton.onClick.AddListener(() =>
            {
                pm.PauseGame();
            });

            // resumeButton
            resumeButton.onClick.AddListener(() =>
            {
                pm.ResumeGame();
            });

            // Tutorial stages relabel the pause give-up button with the "ui_endrun" key, and
            // UpdateText is called so the new label shows at once.
            StageModel stageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];
            if (stageData.stageType == StageType.tutorial)
            {
                giveUpOnPauseButton.GetComponent<LanguageComponent>().key = "ui_endrun";
                giveUpOnPauseButton.GetComponent<LanguageComponent>().UpdateText();
            }

            // giveUpOnPauseButton
            giveUpOnPauseButton.onClick.AddListener(() =>
            {
                // Saving is done before GiveUpGame, in that order.
                pm.SaveGame();
                pm.GiveUpGame();
            });

            // craftPanelButton
            craftPanelOpenButton.onClick.AddListener(() =>
            {
                // A click ends the blink loop for good and pins the button on colorA.
                craftPanelButtonClicked = true;
                craftPanelOpenButtonImage.color = colorA;

                // The same button both opens and closes the craft panel, chosen by
                // isCraftPanelOpend.
                if (isCraftPanelOpend == false)
                {
                    craftPanel.OpenCraftPanel();
                }
                else
                {
                    craftPanel.CloseCraftPanel();
                }
            });

            // doubleCoinButton
            doubleCoinButton.onClick.AddListener(() =>
            {
                DoubleCoin();
            });

            // adAndCoinButton
            adAndCoinButton.onClick.AddListener(() =>
            {
                ShowAdAndGiveCoin();
            });
        }

        private void Start()
        {
            // Start runs after every Awake; it fades in and hides the overlay fader, both tinted
            // with the current stage's theme colour.
            StageModel stageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];
            ThemeInfo themeInfo = RepositoryManager.Instance.themeDictionary[stageData.theme];
            SetTriggerFader("fadein", themeInfo.themeColor);
            SetTriggerOverlayFader("hide", themeInfo.themeColor);

            // Attack Grid
            pm.prm.SetAttackGridActive(true);
            // Turns on the attack grid and refreshes it before the opening counter starts.
            pm.prm.UpdateAttackGrid();

            // Opening counter: the panel animates "on" because isOverlap is false, duration 0
            // skips the count loop so StageName runs at once, and the panel gets its "off" trigger
            // three seconds later.
            ActivateCounterPanel(false, false, true, Color.white, 0, 3, StageName);

            if (stageData.stageType == StageType.tutorial)
            {
                skipTutorialPanel.gameObject.SetActive(true);
            }
        }

        public void StageName()
        {
            // Writes the stage title into the counter panel: normal and boss stages show the
            // translated "ui_stage" word plus the stage number, and town and tutorial stages show
            // their translated name. Any other type leaves the counter text as StartCounterCo
            // cleared it.
            StageModel stageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];

            if (stageData.stageType == StageType.normal || stageData.stageType == StageType.boss)
            {
                SetCounterPanelTextAs(LanguageManager.Instance.GetTranslate("ui_stage") + " " + stageData.stageNumber.ToString(), string.Empty);
            }
            else if (stageData.stageType == StageType.town)
            {
                SetCounterPanelTextAs(LanguageManager.Instance.GetTranslate(stageData.name), string.Empty);
            }
            else if (stageData.stageType == StageType.tutorial)
            {
                SetCounterPanelTextAs(LanguageManager.Instance.GetTranslate(stageData.name), string.Empty);
            }
        }

        private void Update()
        {
            // The countdown uses scaled Time.deltaTime, so it holds while timeScale is zero; it
            // starts at 10 from DeadPanelFall and stops once the value goes below zero.
            if (isRemainCount)
            {
                remainReviveTime -= Time.deltaTime;
                timerSlide.value = remainReviveTime;
                if (remainReviveTime < 0)
                {
                    isRemainCount = false;
                }
            }
        }

        public void SetTriggerFader(string name, Color color)
        {
            // The colour is set before the trigger so the fade animation plays in that colour.
            faderImage.color = color;
            faderAnimator.SetTrigger(name);
        }

        public void SetTriggerOverlayFader(string name, Color color)
        {
            // Same pattern as SetTriggerFader, applied to the overlay fader.
            overlayFaderImage.color = color;
            overlayFaderAnimator.SetTrigger(name);
        }

        public void SetSlotEnable(List<SlotScript> slots, int index, bool value)
        {
            slots[index].SetButtonEnable(value);
        }

        public void UpdateSlotDurability(int slotIndex)
        {
            // Refreshes the durability bar of one equipment view; if the info panel is open on the
            // same index, the panel is rebuilt from the equipment data. Only the index is
            // compared, not the slot type.
            equipSlots[slotIndex].UpdateDurabilitySlider();
            //만약 현재 보고 있는 인포라면 수리 해서 성급이 떨어져도 인포를 갱신
            if (isInfoPanelActive && slotIndex == this.lastSelectSlotIndex)
            {
                UpdateInfoPanel(pm.prm.equipmentSlots[slotIndex].itemData, slotIndex);
            }
        }

        public void UpdateMaterialSlotQuantity(Slot slot)
        {
            // The view is picked by slot.slotIndex, so the data slot has to carry its own
            // position.
            materialSlots[slot.slotIndex].UpdateQuantityText(slot);
        }

        public void UpdateInstantSlotQuantity(Slot slot)
        {
            instantSlots[slot.slotIndex].UpdateQuantityText(slot);
        }

        public void UpdateHealthUI()
        {
            int heartCount = hearts.Count;
            // Keeps one heart for each two points of buffed max HP, then paints the hearts from
            // current health. Example: buffedHp 7 and health 5 give 3 hearts (7/2 rounds down),
            // fullHeartCount 2 and halfHeartCount 1, so the hearts show full, full, half.
            int targetHeartCount = pm.prm.player.buffedHp / 2;

            //하트 추가
            if (heartCount < targetHeartCount)
            {
                AddHeartToContainer(targetHeartCount - heartCount);
            }
            //하트 삭제
            else if (heartCount > targetHeartCount)
            {
                RemoveHeartFromContainer(heartCount - targetHeartCount);
            }

            // Grid Layout 조절
            if (hearts.Count <= 5)
            {
                // Up to five hearts, the grid has one column per heart but never fewer than two;
                // above five it wraps at five columns. So 1 heart gives 2 columns, 4 hearts give
                // 4, and 8 hearts give 5.
                int constraintCount = Mathf.Clamp(hearts.Count, 2, 5);
                heartGrid.constraintCount = constraintCount;
            }
            else
            {
                heartGrid.constraintCount = 5;
            }

            int fullHeartCount = pm.prm.player.health / 2;
            int halfHeartCount = (pm.prm.player.health % 2 == 1) ? 1 : 0;
            // isHalfHeartEntered lets only the first heart after the full ones become half.
            // SetImageActive receives 2 for full, 1 for half and 0 for empty, and health beyond
            // the number of hearts is not drawn.
            bool isHalfHeartEntered = false;
            for (int i = 0; i < hearts.Count; i++)
            {
                if (i < fullHeartCount)
                {
                    hearts[i].SetImageActive(2);
                }
                else if (!isHalfHeartEntered && halfHeartCount == 1)
                {
                    hearts[i].SetImageActive(1);
                    isHalfHeartEntered = true;
                }
                else
                {
                    hearts[i].SetImageActive(0);
                }
            }
        }

        public void AddHeartToContainer(int count)
        {
            // Each heart is parented and then has its local position and scale reset, because
            // SetParent keeps world values by default. Names continue from the current count: with
            // 3 hearts and count 2, the new ones are Slot_heart_3 and Slot_heart_4.
            int currentCount = hearts.Count;
            for (int i = 0; i < count; i++)
            {
                HeartImageScript heart = Instantiate(heartPrefab, Vector3.zero, Quaternion.identity);
                heart.transform.SetParent(heartContainer);
                heart.transform.localPosition = Vector2.zero;
                heart.transform.localScale = Vector2.one;

                heart.gameObject.name = "Slot_heart_" + (currentCount + i);

                heart.animator.SetTrigger("update");

                hearts.Add(heart);
            }
        }

        public void RemoveHeartFromContainer(int count)
        {
            // Removes hearts from the end of the list; count must not exceed hearts.Count. Destroy
            // only takes effect at the end of the frame, but RemoveAt drops the entry at once, so
            // the next pass indexes the new last heart.
            for (int i = 0; i < count; i++)
            {
                Destroy(hearts[hearts.Count - 1].gameObject);
                hearts.RemoveAt(hearts.Count - 1);
            }
        }

        public void UpdateExpUI(int playerExp, int playerLevel)
        {
            // Each level is drawn as ten experience points: only playerExp modulo 10 is shown, so
            // 23 exp reads 3/10 with the bar at 3 of 10. The level number is passed in, not
            // derived here.
            levelText.text = "LV" + playerLevel.ToString();
            expText.text = ((playerExp % 10) + "/10");
            expSlider.maxValue = 10;
            expSlider.value = playerExp % 10;
        }

        public void UpdateCoinUI(int coinCount)
        {
            // Updates both the in-run coin label and its copy on the dead panel, so the balance
            // matches whichever panel is visible.
            coinAnimator.SetTrigger("update");
            coinText.text = coinCount.ToString();
            coinAnimatorInDeadPanel.SetTrigger("update");
            coinTextInDeadPanel.text = coinCount.ToString();
        }

        public void UpdateScoreUI(int score)
        {
            scoreText.text = score.ToString();
        }

        public HealthHUD MakeHealthHUD(Transform target, int startingHealth, Vector3 offset, bool isBoss = false)
        {
            // The HUD becomes a child of the target so it moves with it; scale and offset are set
            // after parenting, then Init gets the target, the starting health and the boss flag.
            // The HUD is returned to the caller.
            HealthHUD hud = Instantiate(healthHUD);
            hud.transform.SetParent(target.transform);
            hud.transform.localScale = Vector3.one;
            hud.transform.localPosition = offset;
            hud.Init(target, startingHealth, isBoss);
            return hud;
        }

        public MessageHUD MakeMessageHUD(Transform target, string title, string message, Vector3 offset, bool isAlwaysOn = false)
        {
            // Same build order as MakeHealthHUD; isAlwaysOn is passed through to Init.
            MessageHUD hud = Instantiate(messageHUD);
            hud.transform.SetParent(target.transform);
            hud.transform.localScale = Vector3.one;
            hud.transform.localPosition = offset;
            hud.Init(target, title, message, isAlwaysOn);
            return hud;
        }

        public void MakeCanvasMessageHud(Transform target, string message, Color color, Vector3 localOffset)
        {
            // Floating canvas text is skipped entirely once the player is dead. Unlike the other
            // HUDs it is parented to hudContainer rather than the target, Init gets the target and
            // localOffset, and nothing is returned.
            if (pm.prm.isPlayerDead == false)
            {
                CanvasMessageHudScript hud = Instantiate(canvasMessageHUD);
                hud.transform.SetParent(hudContainer);
                hud.transform.localScale = Vector3.one;

                hud.Init(target, message, color, localOffset);
            }
        }

        public void SetInfoPanelActive(bool value)
        {
            // Opening the info panel closes an open craft panel first so the two never show
            // together; closing the info panel leaves the craft panel as it is.
            if (value && isCraftPanelOpend)
            {
                craftPanel.CloseCraftPanel();
            }
            isInfoPanelActive = value;
            infoPanel.SetActive(value);
        }

        //from unity editor
        public void UpdateInfoPanel()
        {
            // Reads the item of the last selected slot; only equipment and material slots are
            // looked up here.
            ItemModel itemData = null;
            if (lastSelectSlotType == SlotType.EquipmentSlot)
            {
                itemData = pm.prm.equipmentSlots[lastSelectSlotIndex].itemData;
            }
            else if (lastSelectSlotType == SlotType.MaterialSlot)
            {
                itemData = pm.prm.materialSlots[lastSelectSlotIndex].itemData;
            }

            UpdateInfoPanel(itemData, lastSelectSlotIndex);
        }

        public void UpdateInfoPanel(ItemModel itemData, int slotIndex)
        {
            // The level panel is hidden first and shown again only for equipment types. An item of
            // type none changes nothing else, and the panel stays as it was.
            infoLevelPanel.gameObject.SetActive(false);

            if (itemData.itemType != ItemType.none)
            {
                infoTitle.text = LanguageManager.Instance.GetTranslate(itemData.itemId);

                // The title colour follows quality; any other quality keeps the previous colour.
                if (itemData.itemQuality == ItemQuality.normal)
                {
                    infoTitle.color = Color.white;
                }
                else if (itemData.itemQuality == ItemQuality.rare)
                {
                    infoTitle.color = Color.yellow;
                }
                else if (itemData.itemQuality == ItemQuality.unique)
                {
                    infoTitle.color = RepositoryManager.Instance.GetColor("unique");
                }

                // The type label key is "ui_" plus the lower-case enum name, so ItemType.weapon
                // gives "ui_weapon".
                infoType.text = LanguageManager.Instance.GetTranslate("ui_" + itemData.itemType.ToString().ToLower());
                infoImage.sprite = SpriteManager.Instance.GetSprite(itemData.itemImage);

                string slotDesc = string.Empty;
                // A non-empty general description goes first, on its own line.
                if (itemData.itemDesc != null && itemData.itemDesc.Equals(string.Empty) == false)
                {
                    slotDesc = slotDesc + itemData.itemDesc + "\n";
                }

                if (itemData.itemType == ItemType.weapon)
                {
                    // Each equipment branch casts to its model class, which relies on itemType
                    // matching the runtime type; a mismatch throws InvalidCastException.
                    WeaponModel weapon = (WeaponModel)itemData;

                    slotDesc += LanguageManager.Instance.GetTranslate("ui_attack") + " <color=#CE3E3E>" + weapon.stats.attack.ToString() + "</color>";
                    // Attack speed is shown through a key built the same way, "ui_" plus its
                    // lower-case enum name.
                    slotDesc += ", " + LanguageManager.Instance.GetTranslate("ui_" + weapon.stats.attackSpeed.ToString().ToLower()) + "\n";
                    if (weapon.isKnockBack)
                    {
                        slotDesc += LanguageManager.Instance.GetTranslate("ui_knockback") + "\n";
                    }
                }
                else if (itemData.itemType == ItemType.tool)
                {
                    ToolModel tool = (ToolModel)itemData;

                    slotDesc += LanguageManager.Instance.GetTranslate("ui_efficiency") + " <color=#CE3E3E>" + tool.stats.efficiency + "</color>\n";
                }
                else if (itemData.itemType == ItemType.armor)
                {
                    ArmorModel armor = (ArmorModel)itemData;

                    slotDesc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + armor.stats.defense.ToString() + "</color>\n";
                    if (armor.stats.hp > 0)
                    {
                        slotDesc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + armor.stats.hp + "</color>\n";
                    }
                }
                else if (itemData.itemType == ItemType.shield)
                {
                    ShieldModel shield = (ShieldModel)itemData;

                    slotDesc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + shield.stats.defense.ToString() + "</color>\n";
                    if (shield.stats.hp > 0)
                    {
                        slotDesc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + shield.stats.hp + "</color>\n";
                    }
                    if (shield.stats.attack > 0)
                    {
                        slotDesc += LanguageManager.Instance.GetTranslate("ui_attack") + " <color=#fff>" + shield.stats.attack + "</color>\n";
                    }
                }
                else if (itemData.itemType == ItemType.helmet)
                {
                    HelmetModel helmet = (HelmetModel)itemData;

                    slotDesc += LanguageManager.Instance.GetTranslate("ui_defense") + " <color=#CE3E3E>" + helmet.stats.defense.ToString() + "</color>\n";
                    if (helmet.stats.hp > 0)
                    {
                        slotDesc += LanguageManager.Instance.GetTranslate("ui_hp") + " <color=#CE3E3E>" + helmet.stats.hp + "</color>\n";
                    }
                }

                // Equipment types get the level panel, a durability line and the lock button, all
                // read from the equipment slot at slotIndex, so slotIndex must be an equipment
                // index for these types. The level text uses a literal prefix, not a translation
                // key. Durability 12 of 40 reads "12/40".
                if (itemData.itemType == ItemType.weapon || itemData.itemType == ItemType.tool || itemData.itemType == ItemType.armor
                    || itemData.itemType == ItemType.shield || itemData.itemType == ItemType.helmet)
                {
                    infoLevelText.text = string.Format("等级 {0}/{1}", RepositoryManager.Instance.GetPlayerItemLevel(itemData.itemId), itemData.maxLevel);
                    infoLevelPanel.gameObject.SetActive(true);
                    slotDesc += LanguageManager.Instance.GetTranslate("ui_durability") + " " + pm.prm.equipmentSlots[slotIndex].durability.ToString() + "/" + itemData.stats.durability.ToString() + "\n";
                    slotLockButton.gameObject.SetActive(true);
                    SetSlotLockState(pm.prm.equipmentSlots[slotIndex].isLocked);
                }
                else
                {
                    slotLockButton.gameObject.SetActive(false);
                }

                // Materials add their itemDesc after the general lines.
                if (itemData.itemType == ItemType.material)
                {
                    MaterialModel material = (MaterialModel)itemData;

                    slotDesc += material.itemDesc;
                }

                // The text is filled before SetInfoPanelActive(true), so the panel opens already
                // complete and any open craft panel is closed.
                infoDesc.text = slotDesc;
                SetInfoPanelActive(true);
            }
        }

        public void UpdateSlotUI()
        {
            // equip slot
            for (int i = 0; i < equipSlots.Count; i++)
            {
                // Repaints each view from PlayManager's slot data. Data slots of type none are
                // skipped, and their views are not touched. Equipment views also refresh
                // durability; material and instant views refresh quantity.
                Slot slot = pm.prm.equipmentSlots[i];
                if (slot.itemType != ItemType.none)
                {
                    equipSlots[i].SetItemImage(slot.itemId);
                    equipSlots[i].SetSlotComponent(slot.itemType, slot.durability, slot.quantity);
                    equipSlots[i].UpdateDurabilitySlider();
                }
            }

            // material slot
            for (int i = 0; i < materialSlots.Count; i++)
            {
                Slot slot = pm.prm.materialSlots[i];
                if (slot.itemType != ItemType.none)
                {
                    materialSlots[i].SetItemImage(slot.itemId);
                    materialSlots[i].SetSlotComponent(slot.itemType, slot.durability, slot.quantity);
                    materialSlots[i].UpdateQuantityText(slot);
                }
            }

            // instant slot
            for (int i = 0; i < instantSlots.Count; i++)
            {
                Slot slot = pm.prm.instantSlots[i];
                if (slot.itemType != ItemType.none)
                {
                    instantSlots[i].SetItemImage(slot.itemId);
                    instantSlots[i].SetSlotComponent(slot.itemType, slot.durability, slot.quantity);
                    instantSlots[i].UpdateQuantityText(slot);
                }
            }
        }

        public void DeadPanelFall()
        {
            // Starts the death sequence: drops the dead panel, starts a red counter that calls
            // GameOver unless something stops it, and starts the ten-second slider timer.
            deadPanelAnimator.SetTrigger("fall");
            // Duration 10 shows 10 down to 0 with a one-second wait each, eleven seconds before
            // GameOver runs. lastMessageDuration -1 ends the coroutine right after the callback,
            // without a panel "off" trigger.
            ActivateCounterPanel(false, false, false, Color.red, 10, -1, GameOver);

            remainReviveTime = 10f;
            isRemainCount = true;

            SetReviveHeartContainer();

            // The coin button is usable only when the balance covers the revive cost; a cost of 50
            // with 49 coins leaves it disabled.
            if (ScoreManager.Instance.GetCoinBalance() >= pm.GetReviveCost())
            {
                continueWithCoinButton.interactable = true;
            }
            else
            {
                continueWithCoinButton.interactable = false;
            }

            int reviveCost = pm.GetReviveCost();
            reviveCostText.text = reviveCost.ToString();
        }

        public void SetReviveHeartContainer()
        {
            // Clears the previous revive hearts, then spawns three and passes 0, 0.1 and 0.2 to
            // their Init in order. Old children are destroyed only at the end of the frame.
            DestroyChildGameObject(reviveHeartContainer);

            int heartCount = 3;
            for (int i = 0; i < heartCount; i++)
            {
                Transform heartObject = Instantiate(reviveHeartPrefab, Vector3.zero, Quaternion.identity);
                heartObject.SetParent(reviveHeartContainer);
                heartObject.localPosition = Vector2.zero;
                heartObject.localScale = Vector2.one;

                ReviveHeart heart = heartObject.gameObject.GetComponent<ReviveHeart>();
                heart.Init(0.1f * i);
            }
        }

        public void GameOverWithoutRevive()
        {
            // Builds the same result screen as GameOver but does not call pm.GameOver.
            Debug.Log("DirectDeadPanelFall()");

            deadPanelAnimator.SetTrigger("gameover");
            DeactivateCounterPanel();

            // The best-score check is taken before SetScorePanel, which is where a new best is
            // stored.
            bool isBestScore = ScoreManager.Instance.GetScore() > ScoreManager.Instance.GetBestScore();
            Debug.Log(ScoreManager.Instance.GetScore());
            Debug.Log(ScoreManager.Instance.GetBestScore());

            //result text
            string result = LanguageManager.Instance.GetTranslate("ui_zentabex") + "\n" + LanguageManager.Instance.GetTranslate("ui_act") + " " + pm.currentStageData.actNumber.ToString() + ", ";
            if (pm.currentStageData.stageType == StageType.town)
            {
                result += LanguageManager.Instance.GetTranslate("sc_stage_town") + "\n";
            }
            else
            {
                result += LanguageManager.Instance.GetTranslate("ui_stage") + " " + pm.currentStageData.stageNumber.ToString() + "\n";
            }
            // The cause of death, pm.lastHitFrom, is appended in red after a literal prefix, not a
            // translation key.
            result += "<color=red>死于 : " + pm.lastHitFrom + "</color>";
            resultLabel.text = result;

            SetScorePanel(isBestScore);
        }

        public void SetScorePanel(bool isBestScore)
        {
            // Copies each score category into the result panel. When isBestScore is true, the
            // total gets a translated best marker and ScoreManager stores the score as the new
            // best. The double-coin button is enabled only if coins were earned in the run.
            Debug.Log("PUM.SetScorePanel(" + isBestScore + ")");

            killScore.text = ScoreManager.Instance.scoreData.killScore.ToString();
            comboScore.text = ScoreManager.Instance.scoreData.comboScore.ToString();
            coinScore.text = ScoreManager.Instance.scoreData.coinScore.ToString();
            craftingScore.text = ScoreManager.Instance.scoreData.craftScore.ToString();
            shrineScore.text = ScoreManager.Instance.scoreData.shrineScore.ToString();
            questScore.text = ScoreManager.Instance.scoreData.questScore.ToString();
            totalScore.text = ScoreManager.Instance.scoreData.score.ToString();

            if (isBestScore)
            {
                totalScore.text = ScoreManager.Instance.scoreData.score.ToString() + " <color=red>(" + LanguageManager.Instance.GetTranslate("ui_best") + ")</color>";

                //set best score
                ScoreManager.Instance.SetBestScore(ScoreManager.Instance.GetScore());
            }
            else
            {
                totalScore.text = ScoreManager.Instance.scoreData.score.ToString();
            }

            if (ScoreManager.Instance.scoreData.coinScore > 0)
            {
                doubleCoinButton.interactable = true;
            }
            else
            {
                doubleCoinButton.interactable = false;
            }
        }

        public void DoubleCoin()
        {
            // Calls xiangjiaoad.showvideo and then the callback with Finished straight away, so
            // the reward does not wait on any result from that call; isAdRunning is left true
            // afterwards.
            xiangjiaoad.showvideo();
            DoubleCoinCallBack(ShowResult.Finished);
            pm.isAdRunning = true;
        }

        public void DoubleCoinCallBack(ShowResult result)
        {
            // Finished and Failed both pay out, and Skipped pays nothing.
            switch (result)
            {
                case ShowResult.Finished:
                    {
                        Debug.Log("ad finished");
                        //play any ad 함수라 인게임중에 광고보고 더블 할수있는 버그 수정
                        pm.isAdRunning = true;
                        // Finished sets isAdRunning before granting the coins.
                        GivePlayerDoubleCoin();
                        break;
                    }
                case ShowResult.Skipped:
                    Debug.Log("skipped");
                    break;
                case ShowResult.Failed:
                    Debug.Log("failed");
                    GivePlayerDoubleCoin();
                    break;
            }
        }

        public void GivePlayerDoubleCoin()
        {
            // Adds the run's coin score to the balance a second time, shows it as "n+n" and
            // disables the button so it pays only once. Example: coinScore 30 shows "30+30", adds
            // 30 coins and shows score plus 30 as the total, which becomes the best score if it
            // beats the stored best.
            coinScore.text = "<color=red>" + ScoreManager.Instance.scoreData.coinScore.ToString() + "+" + ScoreManager.Instance.scoreData.coinScore.ToString() + "</color>";
            doubleCoinButton.interactable = false;
            ScoreManager.Instance.AddCoinToBalance(ScoreManager.Instance.scoreData.coinScore);
            UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());
            SoundManager.Instance.Play("coin_use");

            if (ScoreManager.Instance.GetScore() + ScoreManager.Instance.scoreData.coinScore > ScoreManager.Instance.GetBestScore())
            {
                totalScore.text = (ScoreManager.Instance.GetScore() + ScoreManager.Instance.scoreData.coinScore).ToString() + " <color=red>(" + LanguageManager.Instance.GetTranslate("ui_best") + ")</color>";
                ScoreManager.Instance.SetBestScore(ScoreManager.Instance.GetScore() + ScoreManager.Instance.scoreData.coinScore);
            }
            else
            {
                totalScore.text = (ScoreManager.Instance.GetScore() + ScoreManager.Instance.scoreData.coinScore).ToString();
            }
        }

        public void ShowAdAndGiveCoin()
        {
            // Sets isAdRunning, calls xiangjiaoad.showvideo, then treats the result as Finished at
            // once.
            pm.isAdRunning = true;
            xiangjiaoad.showvideo();
            ShowAdAndGiveCoinCallBack(ShowResult.Finished);
        }

        public void ShowAdAndGiveCoinCallBack(ShowResult result)
        {
            // Finished clears isAdRunning and then pays; Failed pays without clearing it; Skipped
            // does nothing.
            switch (result)
            {
                case ShowResult.Finished:
                    {
                        Debug.Log("ad finished");
                        //광고보상시 과도하게 바카스 포인트가 올라가므로 광고딸때에는 플레이중 아님을 알려서 보상안오르게 수정
                        pm.isAdRunning = false;
                        // Pays the flat reward through GivePlayer100Coin.
                        GivePlayer100Coin();
                        break;
                    }
                case ShowResult.Skipped:
                    Debug.Log("skipped");
                    break;
                case ShowResult.Failed:
                    Debug.Log("failed");
                    GivePlayer100Coin();
                    break;
            }
        }

        public void GivePlayer100Coin()
        {
            // Grants a flat 100 coins, refreshes both coin labels and hides the button, so one
            // showing of the button pays once.
            ScoreManager.Instance.AddCoinToBalance(100);
            UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());
            SoundManager.Instance.Play("coin_use");

            adAndCoinButton.gameObject.SetActive(false);
        }

        public void DisableAdAndCoinButton(int value)
        {
            // Hides the whole ad-and-coin wrapper after value seconds. Invoke finds the helper by
            // its name as a string, so renaming DisableAdAndCoinButtonHelper stops this without a
            // compile error.
            Invoke("DisableAdAndCoinButtonHelper", value);
        }

        public void DisableAdAndCoinButtonHelper()
        {
            adAndCoinWrapper.SetActive(false);
        }

        public void ContinueGame()
        {
            // Ad continue: sets isAdRunning, calls showvideo, then runs the callback with Finished
            // at once.
            pm.isAdRunning = true;
            xiangjiaoad.showvideo();
            ContinueGameCallBack(ShowResult.Finished);
        }

        public void ContinueGameWithCoin()
        {
            // Coin continue: reports the achievement, deducts the revive cost and refreshes both
            // coin labels, then shares PrepareContinueGame with the ad path. The only balance
            // check is the button's interactable state set in DeadPanelFall.
            Debug.Log("PUM.ContinueGameWithCoin()");

            GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_PLACEHOLDER", 100);

            ScoreManager.Instance.RemoveCoinFromBalance(pm.GetReviveCost());

            UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());

            PrepareContinueGame();
        }

        private void ContinueGameCallBack(ShowResult result)
        {
            // Finished clears isAdRunning, reports the achievement and continues. Failed continues
            // without the achievement. Skipped leaves the dead panel and its counter running.
            switch (result)
            {
                case ShowResult.Finished:
                    {
                        Debug.Log("ad finished");
                        pm.isAdRunning = false;
                        
                        GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_PLACEHOLDER", 100);

                        PrepareContinueGame();
                        break;
                    }
                case ShowResult.Skipped:
                    Debug.Log("skipped");
                    break;
                case ShowResult.Failed:
                    Debug.Log("failed");
                    PrepareContinueGame();
                    break;
            }
        }

        private void PrepareContinueGame()
        {
            //리바이브 쿠틴 중단
            StopCoroutine(lastCounterCoroutine);

            // Starts a white counter that shows 3 down to 0 over four seconds, calls
            // ContinueGameGo and fades the panel one second later. isOverlap true skips the "on"
            // trigger because the panel is still up from the revive counter.
            ActivateCounterPanel(true, true, true, Color.white, 3, 1, ContinueGameGo);

            // The dead panel animates away, PlayManager continues, and the camera zooms back to
            // its basic size while the counter is still running.
            deadPanelAnimator.SetTrigger("continue");
            pm.ContinueGame();
            pm.cc.Zoom(pm.cc.basicCameraSize, 1f);
        }

        public void ContinueGameGo()
        {
            // Runs when the continue counter ends: calls pm.em.ContinueGame, shows the translated
            // start word, and only then sets isGamePlaying, so play resumes after the countdown.
            Debug.Log("ContinueGameGo");
            pm.em.ContinueGame();
            SetCounterPanelTextAs(LanguageManager.Instance.GetTranslate("ui_start"), string.Empty);

            pm.isGamePlaying = true;
        }

        public void GameOver()
        {
            // Callback of the revive counter and target of the game-over button: ends the run in
            // PlayManager, then builds the same result screen as GameOverWithoutRevive.
            Debug.Log("PUM.GameOver()");

            pm.GameOver();

            deadPanelAnimator.SetTrigger("gameover");
            DeactivateCounterPanel();

            bool isBestScore = ScoreManager.Instance.GetScore() > ScoreManager.Instance.GetBestScore();

            //result text
            string result = LanguageManager.Instance.GetTranslate("ui_zentabex") + "\n" + LanguageManager.Instance.GetTranslate("ui_act") + " " + pm.currentStageData.actNumber.ToString() + ", ";
            if (pm.currentStageData.stageType == StageType.town)
            {
                result += LanguageManager.Instance.GetTranslate("sc_stage_town") + "\n";
            }
            else
            {
                result += LanguageManager.Instance.GetTranslate("ui_stage") + " " + pm.currentStageData.stageNumber.ToString() + "\n";
            }
            result += "<color=red>死于 : " + pm.lastHitFrom + "</color>";
            resultLabel.text = result;

            SetScorePanel(isBestScore);
        }

        public void ClearGame()
        {
            // Shows the clear result panel. The result text always names act and stage, with no
            // town case, and the label is assigned after SetScorePanel has run.
            Debug.Log("PUM.ClearGame()");

            deadPanelAnimator.SetTrigger("cleargame");
            DeactivateCounterPanel();

            bool isBestScore = ScoreManager.Instance.GetScore() > ScoreManager.Instance.GetBestScore();

            //result text
            string result = LanguageManager.Instance.GetTranslate("ui_zentabex") + "\n" + LanguageManager.Instance.GetTranslate("ui_act") + " " + pm.currentStageData.actNumber.ToString() + ", " + LanguageManager.Instance.GetTranslate("ui_stage") + " " + pm.currentStageData.stageNumber.ToString() + "\n<color=red>" + LanguageManager.Instance.GetTranslate("ui_cleargame") + "</color>";

            SetScorePanel(isBestScore);

            if (ScoreManager.Instance.GetScore() > ScoreManager.Instance.GetBestScore())
            {
                ScoreManager.Instance.SetBestScore(ScoreManager.Instance.GetScore());
            }

            resultLabel.text = result;
        }

        //카운터 패널 띄우기
        public void ActivateCounterPanel(bool isOverlap, bool isFadeout, bool withGradation, Color color, int duration, int lastMessageDuration, System.Action callback) // "3, 2, 1, FIGHT!"
        {
            // Shows the counter and starts StartCounterCo, keeping its handle in
            // lastCounterCoroutine. isOverlap true reuses a visible panel without the "on"
            // trigger, a duration of 0 or less runs the callback at once, and lastMessageDuration
            // -1 leaves the panel up after the callback.
            if (withGradation)
            {
                counterGradation.enabled = true;
            }
            else
            {
                counterGradation.enabled = false;
            }

            // The starting number and colour are written here; the coroutine clears the text and
            // writes the number again before its first wait.
            counterText.text = duration.ToString();
            counterText.color = color;

            if (isOverlap == false)
            {
                counterPanelAnimator.SetTrigger("on");
            }
            lastCounterCoroutine = StartCoroutine(StartCounterCo(duration, lastMessageDuration, callback, true));
        }

        public void DeactivateCounterPanel()
        {
            counterPanelAnimator.SetTrigger("off");
        }

        //카운터
        private IEnumerator StartCounterCo(int duration, int lastMessageDuration, System.Action callback, bool isFadeout)
        {
            // Counts from duration down to 0 with a "pop" sound and a one-second WaitForSeconds
            // per number, invokes callback, then waits lastMessageDuration seconds and triggers
            // "off" if isFadeout. Duration 3 shows 3, 2, 1, 0 over four seconds, and the waits use
            // scaled time, so a zero timeScale holds the count.
            SetCounterPanelTextAs(string.Empty, string.Empty);
            int currentDuration = duration;

            while (currentDuration > -1)
            {
                // A duration of zero or less breaks out before any number or sound, so whatever
                // text the callback sets is the only text shown.
                if (duration <= 0)
                {
                    break;
                }

                counterText.text = currentDuration.ToString();
                SoundManager.Instance.Play("pop");
                yield return new WaitForSeconds(1f);
                currentDuration--;
            }

            // A null callback is skipped; the panel still gets its fade handling afterwards.
            if (callback != null)
            {
                callback(); // Invoke Method
            }

            if (lastMessageDuration != -1)
            {
                yield return new WaitForSeconds(lastMessageDuration);

                if (isFadeout)
                {
                    counterPanelAnimator.SetTrigger("off");
                }
            }
        }

        private void SetCounterPanelTextAs(string counterMessage, string subCounterMessage)
        {
            counterText.text = counterMessage;
            subCounterText.text = subCounterMessage;
        }

        public void UpdateKillComboUI(string message)
        {
            // Sets the combo message before the trigger so the animation shows the new text.
            killComboText.text = message;
            killComboAnimator.SetTrigger("update");
        }

        public void ExpandPanelDeactiveTime()
        {
            // Pushes the info panel's deactivation time to infoPanelLifeTime seconds from now, in
            // real time.
            infoPanelDeactiveTime = Time.realtimeSinceStartup + infoPanelLifeTime;
        }

        public void SetCraftButtonBlink()
        {
            // Starts the craft button blink only on the first call; later calls do nothing.
            if (isCraftEventOccur == false)
            {
                StartCoroutine(CraftButtonBlinkCo());
                isCraftEventOccur = true;
            }
        }

        //crafting menu blink
        private IEnumerator CraftButtonBlinkCo()
        {
            // Alternates colorA and colorB every half second until the craft button is clicked;
            // the click handler then leaves the image on colorA. The wait uses scaled time.
            bool isA = true;
            while (true)
            {
                if (craftPanelButtonClicked)
                {
                    break;
                }

                if (isA)
                {
                    craftPanelOpenButtonImage.color = colorA;
                }
                else
                {
                    craftPanelOpenButtonImage.color = colorB;
                }
                isA = !isA;

                yield return new WaitForSeconds(0.5f);
            }
        }

        public void UnlockItem(string itemId)
        {
            SoundManager.Instance.Play("success");

            // Looks up the item by id, so an unknown id throws KeyNotFoundException. Its
            // translated name is formatted into the translated unlock message before the popup
            // plays.
            ItemModel itemModel = RepositoryManager.Instance.itemDictionary[itemId];
            unlockItemImage.sprite = SpriteManager.Instance.GetSprite(itemModel.itemImage);
            unlockMessage.text = string.Format(LanguageManager.Instance.GetTranslate("ui_unlockmessage"), LanguageManager.Instance.GetTranslate(itemId));
            unlockUnimator.SetTrigger("update");
        }

        public void UnlockEnemy(string enemyId, int gameDifficulty)
        {
            SoundManager.Instance.Play("success");

            EnemyModel enemyModel = RepositoryManager.Instance.enemyDictionary[enemyId];
            // The sprite key is "enemy_" plus enemyId, and enemyName is shown as stored, without
            // translation.
            enemyImage.sprite = SpriteManager.Instance.GetSprite("enemy_" + enemyModel.enemyId);
            enemyName.text = enemyModel.enemyName;
            enemyUnlockUnimator.SetTrigger("update");

            // Fills the first gameDifficulty stars: with three stars and gameDifficulty 2, they
            // show filled yellow, filled yellow, empty white.
            for (int i = 0; i < stars.Length; i++)
            {
                if (i < gameDifficulty)
                {
                    stars[i].sprite = filledStar;
                    stars[i].color = Color.yellow;
                }
                else
                {
                    stars[i].sprite = emptyStar;
                    stars[i].color = Color.white;
                }
            }
        }

        public void SetSlotLockState(bool value)
        {
            // true shows the locked sprite, false the unlocked one.
            if (value)
            {
                slotLockButtonImage.sprite = lockedSprite;
            }
            else
            {
                slotLockButtonImage.sprite = unlockedSprite;
            }
        }

        // init quest panel
        public void InitQuestPanel(string questDesc, int questValue, int questGoal)
        {
            // Description and progress are set before the "show" trigger, so the panel appears
            // already filled.
            UpdateQuestDesc(questDesc);
            UpdateQuestPanel(questValue, questGoal);
            questAnimator.SetTrigger("show");
        }

        public void UpdateQuestDesc(string questDesc)
        {
            this.questDesc.text = questDesc;
        }

        public void UpdateQuestPanel(int questValue, int questGoal)
        {
            // The maximum is set before the value so the slider does not clamp the value to an
            // older, smaller maximum. 4 of 10 reads "4/10".
            questSlider.maxValue = questGoal;
            questSlider.value = questValue;
            this.questValue.text = (questValue) + "/" + questGoal.ToString();
        }

        public void QuestComplete()
        {
            // Assigns the next quest at once but shows it only after three seconds, through Invoke
            // by method name.
            QuestManager.Instance.AssignNewQuest();
            Invoke("QuestCompleteHelper", 3.0f);
        }

        private void QuestCompleteHelper()
        {
            // Reads the new quest from QuestManager; the description key is "quest_" plus the id,
            // formatted with the goal, and the goal is looked up by the same id.
            string questId = QuestManager.Instance.questId;
            int questValue = QuestManager.Instance.questValue;
            int questGoal = QuestManager.Instance.questGoal[QuestManager.Instance.questId];
            string questDesc = string.Format(LanguageManager.Instance.GetTranslate("quest_" + questId), questGoal);
            InitQuestPanel(questDesc, questValue, questGoal);
        }

        // method
        public void DestroyChildGameObject(Transform parent)
        {
            // Collects every child first and only then requests destruction, so the Transform
            // enumeration finishes before any Destroy call. The children still exist until the end
            // of the frame.
            List<GameObject> childs = new List<GameObject>();

            foreach (Transform child in parent)
            {
                childs.Add(child.gameObject);
            }

            childs.ForEach(child =>
            {
                Destroy(child);
            });
        }
    }
}
