/*
 * Drives the main menu UI. Awake first calls Init, which reflects stored SFX state, quality,
 * control type, best score, language logo and any saved game into labels and icons. It then hooks
 * the buttons to MainManager, GPGSManager, GameManager, SaveManager and the panel scripts, and
 * starts the intro animations. Navigation inside settings is tracked in settingMenuType: each
 * Show*Panel method sets it and swaps the active sub-panel, and ProcessSettingBackButton reads it
 * to go back one level. Other code pushes start-item, stage and coin values in through the public
 * Update* and Set* methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Zentabex {
public class MainUIManager : MonoBehaviour {
	/// <summary>
	/// Cache for the MainManager; read it through the mam property so that the tag lookup happens
	/// first.
	/// </summary>
	private MainManager _mam;

	[Header("Fader")]
	public Animator faderAnimator;

	[Header("Tap To Play")]
	public Animator tapToPlayAnimator;
	public Transform	tapToPlayPanel;
	public Button 		startButton;
	
	[Header("Continue")]
	public GameObject	continuePanel;
	public Button 		continueButton;
	public Text			saveStageNumberText;
	public Image		saveDifficultyImage;

	[Header("Upgrade")]
	public UpgradePanelScript 	upgradePanel;
	public Button 		upgradePanelButton;
	public Button 		upgradeBackButton;
	public Animator		upgradePanelAnimator;
	public Button 		coinWithAdButton;

	[Header("Enemy")]
	public Button 		enemyButton;
	public EnemyPanel	enemyPanel;

	[Header("Settings")]
	public Button 		settingButton;
	/// <summary>
	/// Current settings screen. ProcessSettingBackButton uses it to decide whether Back returns to
	/// the main settings page or closes settings altogether.
	/// </summary>
	public SettingMenuType	settingMenuType;
	public Animator 	settingPanelAnimator;
	public Button	 	settingBackButton;
	public Button 		languageButton;
	public Button 		qualityButton;
	public Button		musicButton;
	public Button 		sfxButton;
	public Button 		controlButton;
	public Button 		tutorialButton;
	public Button 		creditButton;

	public Transform	settingPanel;
	public Transform 		settingMainPanel;
		public Transform 		settingLanguagePanel;
		public Transform 		settingControlPanel;
		public Transform 		settingCreditPanel;
	public Image		musicIcon;
	public Sprite		musicOnImage;
	public Sprite		musicOffImage;
	public Image		sfxIcon;
	public Sprite		sfxOnImage;
	public Sprite		sfxOffImage;
	public Text			audioLabel;
	public Button 		telsatroTwitterButton;
	public Button 		telsatroMailButton;
	public Text			qualityLabel;
	public Image		qualityIcon;
	public Sprite 		qualityHighImage;
	public Sprite		qualityMediumImage;
	public Sprite		qualityLowImage;
	public Text			controlLabel;
	public Image		controlIcon;
	public Sprite		controlSwipeImage;
	public Sprite		controlDpadImage;
	public Button 		zentabexGameButton;

	public Text			scoreLabel;
	
	[Header("Logo")]
	public Image 			logoImage;
	public Sprite 			englishLogo;
	public Sprite 			koreanLogo;
	public Sprite 			japaneseLogo;

	[Header("StartItem")]
	public Button	 	getBetterItemButton;
	public Image 		startWeapon;
	public Image 		startTool;
	public Text			startPotionQuantity;
	public Text			startBombQuantity;
	public Color	 	zentabexGreen;
	public Image		startWeaponBg;
	public Image 		startToolBg;
	public Image  		startPotionQuantityBg;
	public Image  		startBombQuantityBg;
	public Text			startWeaponLevel;
	public Text			startToolLevel;
	public GameObject	border1;
	public GameObject	border2;
	public GameObject	border3;
	public GameObject	border4;
	public Animator		startWeaponAnimator;
	public Animator		startToolAnimator;
	public Animator		startPotionAnimator;
	public Animator		startBombAnimator;
	public Image		watchVideoIcon;
	public Image		randomizeItemIcon;
	[Header("Coin")]
	public Animator		coinAnimator;
	public Animator		coinAnimator2;
	public Text 		coinText;
	public Text 		coinText2;

	[Header("GPGS")]
	public Button	 	leaderBoardButton;
	public Button	 	achievementButton;

	[Header("StageButton")]
	public Text gameDifficultyText;
	public Image gameDifficultyImage;
	public Sprite normalSprite;
	public Sprite nightmareSprite;
	public Sprite hellSprite;
	public StagePanel 	stagePanel;
	public Button 		StageButton;
	public Text 		stageNumberText;
	public Image 		crownImage;

	[Header("Setting - Language")]
	public LanguageButton[] langButtons;

	[Header("Setting - Control")]
	public ControlButton[] controlButtons;

	[Header("Test")]
	public Button 		test0;
	public Button 		testA;
	public Button 		testB;
	public Button 		testC;
	public Button 		testD;

	/// <summary>
	/// Finds the object tagged "MainManager" on first use and caches its component, so later clicks
	/// skip the scene search.
	/// </summary>
	MainManager mam {
		get {
			if(_mam == null) {
				_mam = GameObject.FindGameObjectWithTag ("MainManager").GetComponent<MainManager>();
			}
			return _mam;
		}
	}

	void Awake () {
		// Runs before any listener is added, so labels and the continue panel already match stored
		// state when the menu appears.
		Init ();

		// Debug buttons that call GPGSManager directly: 0 initialises it, A logs in, B shows the
		// leaderboard, C reports a fixed achievement ID at 100.0f, and D logs out.
		test0.onClick.AddListener(() => { //initongpgs
			Debug.Log("0");
			GPGSManager.Instance.Init();
		});

		testA.onClick.AddListener(() => { //login
			Debug.Log("A");
			GPGSManager.Instance.LoginGPGS();
		});

		testB.onClick.AddListener(() => { //showleaderboard

			Debug.Log("B");
			GPGSManager.Instance.ShowLeaderBoard();
		});

		testC.onClick.AddListener(() => { //achievement
			Debug.Log("C");
			GPGSManager.Instance.Achievement("YOUR_ACHIEVEMENT_ID", 100.0f);

		});

		testD.onClick.AddListener(() => { //logout
			Debug.Log("D");
			GPGSManager.Instance.LogoutGPGS();
		});

		settingButton.onClick.AddListener(() => {
			ShowSettingPanel ();
		});

		enemyButton.onClick.AddListener(() => {
			enemyPanel.OpenEnemyPanel();
		});

		upgradePanelButton.onClick.AddListener(() => {
			upgradePanel.OpenUpgradePanel();
		});

		startButton.onClick.AddListener(() => {
			// A new game clears the continue flag and asks SaveManager to remove the save before
			// starting. It passes false to StartGame, unlike the better-item button.
			GameManager.Instance.isContinueGame = false;
			SaveManager.Instance.RemoveSave();
			mam.StartGame(false);
		});

		continueButton.onClick.AddListener(() => { //Load
			// Relies on saveData having been loaded by SetContinuePanel. That method hides this
			// panel whenever saveData is null, so the button is only reachable with a save
			// present.
			GameManager.Instance.isContinueGame = true;
			GameManager.Instance.SetGameDifficulty(GameManager.Instance.saveData.gameDifficulty);
			mam.StartGame (false);
		});

		getBetterItemButton.onClick.AddListener(() => { 
			// Until mam.isAdWatched is true, a press starts the game with true. After that,
			// presses go to AfterWatchVideo instead.
			if(!mam.isAdWatched){
				mam.StartGame (true);
			} else {
				mam.AfterWatchVideo();
			}
			
		});

		settingBackButton.onClick.AddListener(() => {
			ProcessSettingBackButton ();
		});

		upgradeBackButton.onClick.AddListener(() => {
			ProcessUpgradeBackButton();
		});

		languageButton.onClick.AddListener(() => {
			ShowLanguagePanel ();
		});

		controlButton.onClick.AddListener(() => {
			ShowControlPanel ();
		});

		tutorialButton.onClick.AddListener(() => {
			mam.PlayTutorial ();
		});

		creditButton.onClick.AddListener(() => {
			ShowCreditPanel ();
		});

		musicButton.onClick.AddListener(() => {
			ToggleMusicState ();
		});

		sfxButton.onClick.AddListener(() => {
			ToggleSFXState ();
		});

		qualityButton.onClick.AddListener(() => {
			ToggleQualityState ();
		});

		telsatroTwitterButton.onClick.AddListener(() => {
			Application.OpenURL("twitter://user?user_id=examplestudio");
		});

		telsatroMailButton.onClick.AddListener(() => {
			Application.OpenURL("mailto:contact@studio.example");
		});

		zentabexGameButton.onClick.AddListener(() => {
			Application.OpenURL("http://studio.example/zentabex");
		});

		leaderBoardButton.onClick.AddListener(() => {
			GPGSManager.Instance.ShowLeaderBoard();
		});

		achievementButton.onClick.AddListener(() => {
			GPGSManager.Instance.ShowAchievement();
		});

		// Intro animations: the fader fades in and the tap-to-play panel slides in once the
		// listeners are set.
		faderAnimator.SetTrigger ("fadein");
		tapToPlayAnimator.SetTrigger ("slidein");
		
		coinWithAdButton.onClick.AddListener(() => {
			mam.GetCoinWithAd();
		});

		StageButton.onClick.AddListener(() => {
			stagePanel.OpenStagePanel();
		});
	}
	
	void Init () {
		// Only the SFX label and icon are set here; musicIcon keeps whatever sprite the scene gave
		// it.
		if(SoundManager.Instance.GetSFXState()) {
			audioLabel.GetComponent<LanguageComponent>().key = "ui_on";
			audioLabel.GetComponent<LanguageComponent>().UpdateText();
			sfxIcon.sprite = sfxOnImage;
		} else {
			audioLabel.GetComponent<LanguageComponent>().key = "ui_off";
			audioLabel.GetComponent<LanguageComponent>().UpdateText();
			sfxIcon.sprite = sfxOffImage;		
		}
		
		int quality = GameManager.Instance.GetQualityFromPref ();
		// Only quality values 1 and 5 have a label and icon. Any other stored value, e.g. 3,
		// leaves both as they are in the scene.
		if(quality == 1) {
			qualityLabel.GetComponent<LanguageComponent>().key = "ui_quality_status_low";
			qualityLabel.GetComponent<LanguageComponent>().UpdateText();
			qualityIcon.sprite = qualityLowImage;
		} else if(quality == 5) {
			qualityLabel.GetComponent<LanguageComponent>().key = "ui_quality_status_high";
			qualityLabel.GetComponent<LanguageComponent>().UpdateText();
			qualityIcon.sprite = qualityHighImage;
		}

		UpdateControlBackButton ();

		scoreLabel.text = ScoreManager.Instance.GetBestScore().ToString();

		SetLogo ();
		SetContinuePanel ();
	}
	
	public void SetContinuePanel () {
		// Reloads the save on every call and overwrites GameManager.saveData. A null result hides
		// the continue panel.
		GameManager.Instance.saveData = SaveManager.Instance.Load ();

		if(GameManager.Instance.saveData != null) {
			continuePanel.SetActive (true);
			
			string stageNumberString = string.Empty;
				
			// -100 shows the tutorial text and any other negative, e.g. -1, shows the town text. 0
			// and above shows the number itself, e.g. 7 becomes "7".
			if (GameManager.Instance.saveData.stageNumber == -100) {
				stageNumberString = LanguageManager.Instance.GetTranslate("ui_tutorial");
			} else if(GameManager.Instance.saveData.stageNumber < 0 ) {
				stageNumberString = LanguageManager.Instance.GetTranslate("ui_town");
			} else {
				stageNumberString = GameManager.Instance.saveData.stageNumber.ToString();
			}

			saveStageNumberText.text =  stageNumberString;

			GameDifficulty gameDifficulty = GameManager.Instance.saveData.gameDifficulty;
			// A difficulty outside these three leaves the previous sprite in place.
			if(gameDifficulty == GameDifficulty.normal) saveDifficultyImage.sprite = normalSprite;
			else if(gameDifficulty == GameDifficulty.nightmare) saveDifficultyImage.sprite = nightmareSprite;
			else if(gameDifficulty == GameDifficulty.hell) saveDifficultyImage.sprite = hellSprite;
		} else {
			continuePanel.SetActive (false);
		}
	}
	
	public void SetLogo () {
		// Any language other than Korean or Japanese, including unrecognised values, falls back to
		// the English logo.
		LanguageType languageType = LanguageManager.Instance.GetLanguageTypeFromPref ();
		if(languageType == LanguageType.english) {
			logoImage.sprite = englishLogo;
		} else if(languageType == LanguageType.korean) {
			logoImage.sprite = koreanLogo;
		} else if(languageType == LanguageType.japanese) {
			logoImage.sprite = japaneseLogo;
		} else {
			logoImage.sprite = englishLogo;
		}
	}

	/// <summary>
	/// Same difficulty-to-sprite mapping as the continue panel, applied to the stage button.
	/// </summary>
	public void UpdateStageButton(GameDifficulty gameDifficulty) {
		if(gameDifficulty == GameDifficulty.normal) gameDifficultyImage.sprite = normalSprite;
		else if(gameDifficulty == GameDifficulty.nightmare) gameDifficultyImage.sprite = nightmareSprite;
		else if(gameDifficulty == GameDifficulty.hell) gameDifficultyImage.sprite = hellSprite;
	}
	
	public void StartGame () {
		// Only triggers the fade-out animation; nothing else is started from here.
		faderAnimator.SetTrigger ("fadeout");
	}
	
	public void ShowSettingPanel () {
		tapToPlayAnimator.SetTrigger ("slideout");
		settingPanelAnimator.SetTrigger("fadein");
		// Always re-enters at Main, so the next Back press closes settings through
		// ProcessSettingBackButton.
		settingMenuType = SettingMenuType.Main;
	}
		
	public void HideSettingPanel () {
		tapToPlayAnimator.SetTrigger ("slidein");
		settingPanelAnimator.SetTrigger("fadeout");	
	}
	
	/// <summary>
	/// One level back per press. From Language, Control or Credit it hides that sub-panel, shows
	/// the main panel and sets Main. From Main it sets None and hides settings, so Language, Back,
	/// Back closes the menu. In None it does nothing.
	/// </summary>
	public void ProcessSettingBackButton() {
		if(settingMenuType == SettingMenuType.Main) {
			settingMenuType = SettingMenuType.None;
			HideSettingPanel ();
		} else if(settingMenuType == SettingMenuType.Language) {
			settingMenuType = SettingMenuType.Main;
			settingLanguagePanel.gameObject.SetActive(false);
			settingMainPanel.gameObject.SetActive(true);
		} else if(settingMenuType == SettingMenuType.Control) {
			settingMenuType = SettingMenuType.Main;
			settingControlPanel.gameObject.SetActive(false);
			settingMainPanel.gameObject.SetActive(true);
		} else if(settingMenuType == SettingMenuType.Credit) {
			settingMenuType = SettingMenuType.Main;
			settingCreditPanel.gameObject.SetActive(false);
			settingMainPanel.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The control label and icon follow the stored control type. swipe and swipe2 share the swipe
	/// icon and differ only in the label key.
	/// </summary>
	public void UpdateControlBackButton() {
		ControlType controlType = GameManager.Instance.GetControlTypeFromPref();
		if(controlType == ControlType.swipe) {
			controlLabel.GetComponent<LanguageComponent>().key = ("ui_control_swipe1");
			controlLabel.GetComponent<LanguageComponent>().UpdateText();
			controlIcon.sprite = controlSwipeImage;
		} else if(controlType == ControlType.swipe2) {
			controlLabel.GetComponent<LanguageComponent>().key = ("ui_control_swipe2");
			controlLabel.GetComponent<LanguageComponent>().UpdateText();
			controlIcon.sprite = controlSwipeImage;
		}  else if(controlType == ControlType.dpad) {
			controlLabel.GetComponent<LanguageComponent>().key = ("ui_control_dpad");
			controlLabel.GetComponent<LanguageComponent>().UpdateText();
			controlIcon.sprite = controlDpadImage;
		}
	}
	
	public void ProcessUpgradeBackButton() {
		// Closing is delegated entirely to the upgrade panel.
		upgradePanel.CloseUpgradePanel();
	}
	
	// ====================== Language ========================
	void ShowLanguagePanel () {
		// Sets the state first, so the back button returns from this panel to the main settings
		// page.
		settingMenuType = SettingMenuType.Language;
		settingMainPanel.gameObject.SetActive(false);
		settingLanguagePanel.gameObject.SetActive(true);
		
		LanguageType currentLanguageType = LanguageManager.Instance.GetLanguageTypeFromPref ();
		// Shows the border only on the button whose languageType equals the stored preference;
		// every other button is passed false.
		for(int i = 0; i < langButtons.Length; i++) {
			langButtons[i].SetLanguageButtonBorder(langButtons[i].languageType == currentLanguageType);
		}
	}
	
	// ====================== Control ========================
	void ShowControlPanel () {
		settingMenuType = SettingMenuType.Control;
		settingMainPanel.gameObject.SetActive(false);
		settingControlPanel.gameObject.SetActive(true);
	
		// Same highlighting as the language panel, comparing each button's controlType with the
		// stored control type.
		ControlType currentControlType = GameManager.Instance.GetControlTypeFromPref ();
		for(int i = 0; i < controlButtons.Length; i++) {
			controlButtons[i].SetControlButtonBorderImage(controlButtons[i].controlType == currentControlType);
		}
	}

	// ====================== Credit ========================
	void ShowCreditPanel () {
		settingMenuType = SettingMenuType.Credit;
		settingMainPanel.gameObject.SetActive(false);
		settingCreditPanel.gameObject.SetActive(true);
	}

	// ====================== Audio ========================
	void ToggleMusicState () {
		// Flips the music state and its icon only; the shared audioLabel reflects SFX state and is
		// left alone.
		if(MusicManager.Instance.GetMusicState()) {
			MusicManager.Instance.SetMusicState(false);
			musicIcon.sprite = musicOffImage;
		} else {
			MusicManager.Instance.SetMusicState(true);
			musicIcon.sprite = musicOnImage;
		}
	}

	void ToggleSFXState () {
		// Turning SFX off also turns music off, and turning it on turns music back on, so both
		// follow this one switch. musicIcon is not updated here.
		if(SoundManager.Instance.GetSFXState()) {
			SoundManager.Instance.SetSFXState(false);
			MusicManager.Instance.SetMusicState(false);
			audioLabel.GetComponent<LanguageComponent>().key = "ui_off";
			audioLabel.GetComponent<LanguageComponent>().UpdateText();
			sfxIcon.sprite = sfxOffImage;
		} else {
			SoundManager.Instance.SetSFXState(true);
			MusicManager.Instance.SetMusicState(true);
			sfxIcon.sprite = sfxOnImage;
			audioLabel.GetComponent<LanguageComponent>().key = "ui_on";
			audioLabel.GetComponent<LanguageComponent>().UpdateText();
			// Played after SFX is switched back on, so the feedback sound runs with the new state
			// already set.
			SoundManager.Instance.Play("pop");
		}
	}

	void ToggleQualityState() {
		// Toggles between 1 and 5 only: 1 becomes 5 with the high label, and 5 becomes 1 with the
		// low label. Any other value makes the button do nothing.
		int quality = GameManager.Instance.GetQualityFromPref();
		if(quality == 1) {
			GameManager.Instance.SetQuality(5);
			qualityLabel.GetComponent<LanguageComponent>().key = "ui_quality_status_high";
			qualityLabel.GetComponent<LanguageComponent>().UpdateText();
			qualityIcon.sprite = qualityHighImage;
			
		} else if(quality == 5) {
			GameManager.Instance.SetQuality(1);
			qualityLabel.GetComponent<LanguageComponent>().key = "ui_quality_status_low";
			qualityLabel.GetComponent<LanguageComponent>().UpdateText();
			qualityIcon.sprite = qualityLowImage;
		}
	}
	
	/// <summary>
	/// Both IDs are looked up in RepositoryManager.itemDictionary. The sprite comes from the item's
	/// itemImage, and the level shown is the player's current level for that itemId. Potion and
	/// bomb counts are shown as given.
	/// </summary>
	public void UpdateStartItem(string weaponId, string toolId, int potionQuantity, int bombQuantity ) {
		ItemModel weaponItemModel = RepositoryManager.Instance.itemDictionary[weaponId];
		ItemModel toolItemModel =  RepositoryManager.Instance.itemDictionary[toolId];
		//startweaponsprite
		startWeapon.sprite = SpriteManager.Instance.GetSprite(weaponItemModel.itemImage);
		startWeaponLevel.text = RepositoryManager.Instance.GetPlayerItemLevel(weaponItemModel.itemId).ToString();
		//starttoolsprite
		startTool.sprite = SpriteManager.Instance.GetSprite(toolItemModel.itemImage);
		startToolLevel.text = RepositoryManager.Instance.GetPlayerItemLevel(toolItemModel.itemId).ToString();
		//startitemquantity
		startPotionQuantity.text = potionQuantity.ToString();
		startBombQuantity.text = bombQuantity.ToString();
	}

	/// <summary>
	/// Fires "upgrade" on the four start-item animators, swaps the watch-video icon for the
	/// randomize icon and shows the four borders. Nothing in this class reverses these changes.
	/// </summary>
	public void SetStartItemBright() {
		startWeaponAnimator.SetTrigger("upgrade");
		startToolAnimator.SetTrigger("upgrade");
		startPotionAnimator.SetTrigger("upgrade");
		startBombAnimator.SetTrigger("upgrade");

		watchVideoIcon.gameObject.SetActive(false);
		randomizeItemIcon.gameObject.SetActive(true);
		border1.SetActive(true);
		border2.SetActive(true);
		border3.SetActive(true);
		border4.SetActive(true);
	}
	
	/// <summary>
	/// Updates only coinAnimator and coinText; coinAnimator2 and coinText2 are not touched here.
	/// </summary>
	public void UpdateCoinUI(int coinCount) {
		coinAnimator.SetTrigger("update");
	 	coinText.text = coinCount.ToString();
	}
}
}
