/*
 * Drives a single play scene. Awake builds the stage map and spawns the player, then restores run
 * state from one of three sources: a continued save, state carried over in GameManager from the
 * previous scene, or a fresh start. It then spawns the stage's objects. The cached manager
 * properties give other components access to the sibling managers and to the tagged UI and camera
 * objects. During play it pauses on the Android back key or on focus loss, routes stage-event
 * messages, and handles game over and game clear. ClearStage picks the next stage and fades out;
 * LoadPlayScene then hands health and slots back to GameManager so the next Awake can rebuild
 * them, while SaveGame writes the same state plus every enemy and map object for a later continue.
 */
using System.Collections.Generic;
using UnityEngine;
using Zentabex;

/// <summary>
/// Expects MapManager, ObjectPool, PlayerManager, EnemyManager, ObjectManager and InputManager on
/// the same GameObject, plus scene objects tagged PlayUIManager and CameraController.
/// </summary>
public class PlayManager : MonoBehaviour
{

	#region [Variables]
	//
	// Manager Variables
	//
	MapManager _mm;
	/// <summary>
	/// Each manager property looks its component up on first access and caches it, so callers never
	/// hold a null reference unless the component is absent.
	/// </summary>
	public MapManager mm { get { if (_mm == null) _mm = this.GetComponent<MapManager>(); return _mm; } }
	ObjectPool _op;
	public ObjectPool op { get { if (_op == null) _op = this.GetComponent<ObjectPool>(); return _op; } }
	PlayerManager _prm;
	public PlayerManager prm { get { if (_prm == null) _prm = this.GetComponent<PlayerManager>(); return _prm; } }
	EnemyManager _em;
	public EnemyManager em { get { if (_em == null) _em = this.GetComponent<EnemyManager>(); return _em; } }
	ObjectManager _om;
	public ObjectManager om { get { if (_om == null) _om = this.GetComponent<ObjectManager>(); return _om; } }
	PlayUIManager _pum;
	/// <summary>
	/// Found by tag rather than on this GameObject; if no object carries the tag,
	/// FindGameObjectWithTag returns null and this access throws.
	/// </summary>
	public PlayUIManager pum { get { if (_pum == null) _pum = GameObject.FindGameObjectWithTag("PlayUIManager").GetComponent<PlayUIManager>(); return _pum; } }
	CameraController _cc;
	public CameraController cc { get { if (_cc == null) _cc = GameObject.FindGameObjectWithTag("CameraController").GetComponent<CameraController>(); return _cc; } }
	InputManager _im;
	/// <summary>
	/// Unlike the other managers, the input manager is not filled eagerly in Awake and is only
	/// resolved on first access.
	/// </summary>
	public InputManager im { get { if (_im == null) _im = this.GetComponent<InputManager>(); return _im; } }
	/// <summary>
	/// Prefabs for the marker dropped where the player dies; GameOver picks one at random, so at
	/// least one must be assigned.
	/// </summary>
	public Transform[] tombStones;
	public Transform statue;

	[System.NonSerialized]
	public StageModel currentStageData;
	[System.NonSerialized]
	public bool isGamePlaying = true;
	[System.NonSerialized]
	public bool isStageCleared = false;
	[System.NonSerialized]
	public bool isPaused = false;
	[System.NonSerialized]
	public string lastHitFrom;
	[System.NonSerialized]
	public bool clearEvent = false;
	/// <summary>
	/// Guards GameOver so the save removal, sound, animation and tombstone happen once even if it
	/// is called repeatedly.
	/// </summary>
	bool gameOverExecuted = false;
	/// <summary>
	/// When true, OnApplicationFocus returns early and focus changes do not pause the game.
	/// </summary>
	[System.NonSerialized]
	public bool isAdRunning = false;
	/// <summary>
	/// Tinted and dimmed per stage theme by SetSunLight during Awake.
	/// </summary>
	public Light sun;
	#endregion

	#region [Setup]
	void Awake()
    {
        //
        // On Object Sleep ( You can not get component before awake executed )
        //
        _mm = this.GetComponent<MapManager>();
        _op = this.GetComponent<ObjectPool>();
        _prm = this.GetComponent<PlayerManager>();
        _em = this.GetComponent<EnemyManager>();
        _om = this.GetComponent<ObjectManager>();
        _pum = GameObject.FindGameObjectWithTag("PlayUIManager").GetComponent<PlayUIManager>();
        _cc = GameObject.FindGameObjectWithTag("CameraController").GetComponent<CameraController>();

        // For a continued game, the saved seed and stage numbers are copied into GameManager
        // first, because everything below reads them from there.
        if (GameManager.Instance.isContinueGame)
        {
            GameManager.Instance.currentSeed = GameManager.Instance.saveData.seed;
            GameManager.Instance.currentStageNumber = GameManager.Instance.saveData.stageNumber;
            GameManager.Instance.nextBattleStageNumber = GameManager.Instance.saveData.nextStageNumber;
        }

        int currentStageNumber = GameManager.Instance.currentStageNumber;
        string seed = GameManager.Instance.currentSeed;
        // Stage data drives the sun light here and is kept in currentStageData for Start,
        // ClearStage and path finding.
        StageModel stageData = RepositoryManager.Instance.GetStageData(currentStageNumber);
        this.SetSunLight(stageData);
        this.currentStageData = stageData;

        // The map must exist before its objects are replaced, the camera is bounded to it and the
        // player spawns on it.
        this.mm.MakeMap(currentStageNumber, seed);

        if (GameManager.Instance.isContinueGame)
        {
            // Replaces the freshly generated object layout with the saved one so the continued map
            // matches the save.
            this.mm.map.objects = GameManager.Instance.saveData.objects;
            GameManager.Instance.isPlayerRevived = GameManager.Instance.saveData.isRevived;
        }

        // Default spawn is column 4, one row below the top sector band; for example, with a map
        // height of 60 and a sector height of 10 the player starts at y = 49. A continued game
        // uses the saved node instead.
        MapNode playerMapNode = new MapNode(4, this.mm.map.height - (Map.sectorHeight + 1));
        if (GameManager.Instance.isContinueGame)
        {
            playerMapNode = GameManager.Instance.saveData.playerMapNode;
        }

        // Bounds come from the built map, then the camera is placed on the spawn node before the
        // player appears.
        this.cc.SetCameraBounds(this.mm.map);
        this.cc.SetCameraPosition(playerMapNode);

        CharacterModel playerData = RepositoryManager.Instance.GetCharacterData(GameManager.Instance.selectedCharacterId);
        // The player is spawned before terrain rendering because RenderTerrains reads the player's
        // row.
        this.prm.SpawnPlayer(playerMapNode, playerData);
        this.mm.RenderTerrains(this.prm.player.mapNode.y, stageData);

        this.prm.player.InitRendererArray();
        this.prm.SetDefaultHelmetToPlayer();
        // The death ring is shown only when the player has already been revived in this run.
        this.prm.player.deathRing.gameObject.SetActive(GameManager.Instance.isPlayerRevived);
        // One heart per two health points, by integer division; starting health 6 gives 3 hearts
        // and 7 also gives 3.
        this.pum.AddHeartToContainer(this.prm.player.startingHealth/2);
        this.pum.UpdateHealthUI();
        
        // Continued game: restores panels, slots, quest, health, equipment and score from the save
        // data.
        if (GameManager.Instance.isContinueGame == true)
        {
            this.pum.topPanelAnimator.SetTrigger("show");
            this.pum.bottomPanelAnimator.SetTrigger("show");

            this.prm.equipmentSlots = GameManager.Instance.saveData.equipmentSlots;
            this.prm.materialSlots = GameManager.Instance.saveData.materialSlots;
            this.prm.instantSlots = GameManager.Instance.saveData.instantSlots;

            // Falls back to the first quest in the list when the save holds no quest id, so the
            // goal lookup below has a valid key.
            QuestManager.Instance.questId = (GameManager.Instance.saveData.questId != null) ? GameManager.Instance.saveData.questId : QuestManager.Instance.questList[0];
            QuestManager.Instance.questValue = GameManager.Instance.saveData.questValue;
            string questId = QuestManager.Instance.questId;
            int questValue = QuestManager.Instance.questValue;
            // The goal is looked up by quest id and inserted into the translated "quest_" text
            // through string.Format.
            int questGoal = QuestManager.Instance.questGoal[QuestManager.Instance.questId];
            string questDesc = string.Format(LanguageManager.Instance.GetTranslate("quest_" + questId), questGoal);
            this.pum.InitQuestPanel(questDesc, questValue, questGoal);
            this.pum.UpdateSlotUI();

            // Health is restored after the slots, and the health UI is refreshed again because the
            // values changed after the earlier UpdateHealthUI.
            this.prm.player.startingHealth = GameManager.Instance.saveData.startingHealth;
            this.prm.player.health = GameManager.Instance.saveData.health;
            this.pum.UpdateHealthUI();
            // The weapon slot has priority; the tool slot is equipped only when no weapon is
            // present.
            if (this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemType != ItemType.none)
            {
                this.prm.SetWeaponOrToolToPlayer(this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemData);
                // Assumes the weapon slot only ever holds WeaponModel data; any other item type
                // would make this cast throw.
                WeaponModel weapon = (WeaponModel)this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemData;
                // Bow, crossbow and shotgun start with a full magazine equal to their capacity,
                // and the capacity HUD is shown and initialised to match.
                if (weapon.weaponType == WeaponType.bow || weapon.weaponType == WeaponType.crossbow || weapon.weaponType == WeaponType.shotgun)
                {
                    this.prm.player.remainProjectile = weapon.capacity;
                    this.prm.player.capacityHUD.SetCapacityHUDActive(true);
                    this.prm.player.capacityHUD.Init(weapon.capacity);
                }
            }
            else if (this.prm.equipmentSlots[this.prm.toolSlotIndex].itemType != ItemType.none) this.prm.SetWeaponOrToolToPlayer(this.prm.equipmentSlots[this.prm.toolSlotIndex].itemData);
            // Armor, shield and helmet are each applied independently whenever their slot is not
            // empty.
            if (this.prm.equipmentSlots[this.prm.armorSlotIndex].itemType != ItemType.none) this.prm.SetArmorToPlayer(this.prm.equipmentSlots[this.prm.armorSlotIndex].itemData);
            if (this.prm.equipmentSlots[this.prm.shieldSlotIndex].itemType != ItemType.none) this.prm.SetShieldToPlayer(this.prm.equipmentSlots[this.prm.shieldSlotIndex].itemData);
            if (this.prm.equipmentSlots[this.prm.helmetSlotIndex].itemType != ItemType.none) this.prm.SetHelmetToPlayer(this.prm.equipmentSlots[this.prm.helmetSlotIndex].itemData);

            // Recomputed after all equipment is applied so the grid reflects the equipped weapon
            // or tool.
            this.prm.UpdateAttackGrid();
            // Score is restored last in this branch; the shared score and coin UI refresh after
            // the branches reads it.
            ScoreManager.Instance.scoreData = GameManager.Instance.saveData.scoreData;
        }
        else if (stageData.stageType == StageType.tutorial)
        {
            // Tutorial stage: starts with a fresh score and the attack grid enabled, with no quest
            // or starting items.
            this.pum.topPanelAnimator.SetTrigger("slidein");
            this.pum.bottomPanelAnimator.SetTrigger("slidein");
            this.prm.SetAttackGridActive(true);
            ScoreManager.Instance.ResetScore();
            this.pum.UpdateScoreUI(ScoreManager.Instance.GetScore());
        }
        else
        {
            // Town stages are skipped; on other stages the stored history for this stage is only
            // ever raised to the current difficulty, never lowered.
            if (stageData.stageType != StageType.town)
            {
                int stageDifficulty = (int)GameManager.Instance.GetGameDifficulty();
                if (stageDifficulty > RepositoryManager.Instance.GetStageHistory(stageData.stageNumber))
                {
                    RepositoryManager.Instance.SetStageHistory(stageData.stageNumber, stageDifficulty);
                }
            }

            // A fresh run gets a reset score, a new quest and the starting kit. The flag is
            // cleared at once so later stages of the same run take the carry-over branch instead.
            if (GameManager.Instance.isStartStage == true)
            {
                GameManager.Instance.isStartStage = false;
                // A new run starts unrevived, which keeps the death ring hidden until a revive
                // happens.
                GameManager.Instance.isPlayerRevived = false;

                ScoreManager.Instance.ResetScore();
                this.pum.topPanelAnimator.SetTrigger("slidein");
                this.pum.bottomPanelAnimator.SetTrigger("slidein");

                QuestManager.Instance.AssignNewQuest();
                string questId = QuestManager.Instance.questId;
                int questValue = QuestManager.Instance.questValue;
                int questGoal = QuestManager.Instance.questGoal[QuestManager.Instance.questId];
                string questDesc = string.Format(LanguageManager.Instance.GetTranslate("quest_" + questId), questGoal);
                this.pum.InitQuestPanel(questDesc, questValue, questGoal);
                
                // Weapon and tool ids come from GameManager, while the potion and bomb ids are
                // fixed keys; a missing key makes the dictionary lookup throw.
                ItemModel startWeaponItem = RepositoryManager.Instance.weaponDictionary[GameManager.Instance.startWeaponId];
                ItemModel startToolItem = RepositoryManager.Instance.toolDictionary[GameManager.Instance.startToolId];
                ItemModel startPotionItem = RepositoryManager.Instance.potionDictionary["potion_hp"];
                ItemModel startBombItem = RepositoryManager.Instance.bombDictionary["bomb"];
                // Weapon and tool start at the durability from their item stats with quantity 1.
                // Potions and bombs pass durability 0 and use the configured start quantities.
                this.prm.GiveItemToPlayer(startWeaponItem, RepositoryManager.Instance.GetItemStats(startWeaponItem.itemId).durability, 1);
                this.prm.GiveItemToPlayer(startToolItem, RepositoryManager.Instance.GetItemStats(startToolItem.itemId).durability, 1);
                this.prm.GiveItemToPlayer(startPotionItem, 0, GameManager.Instance.startPotionQuantity);
                this.prm.GiveItemToPlayer(startBombItem, 0, GameManager.Instance.startBombQuantity);

                this.prm.SetAttackGridActive(true);
            }
            else
            {
                // Carry-over from the previous stage: the quest stays as assigned, and the slots
                // and health come from the values LoadPlayScene stored in GameManager.
                string questId = QuestManager.Instance.questId;
                int questValue = QuestManager.Instance.questValue;
                int questGoal = QuestManager.Instance.questGoal[QuestManager.Instance.questId];
                string questDesc = string.Format(LanguageManager.Instance.GetTranslate("quest_" + questId), questGoal);
                this.pum.InitQuestPanel(questDesc, questValue, questGoal);

                this.pum.topPanelAnimator.SetTrigger("show");
                this.pum.bottomPanelAnimator.SetTrigger("show");

                // These are the slot collections LoadPlayScene assigned to GameManager before the
                // scene reload.
                this.prm.equipmentSlots = GameManager.Instance.equipmentSlotsHistory;
                this.prm.materialSlots = GameManager.Instance.materialSlotsHistory;
                this.prm.instantSlots = GameManager.Instance.instantSlotsHistory;
                this.pum.UpdateSlotUI();

                this.prm.player.startingHealth = GameManager.Instance.playerStartingHealth;
                this.prm.player.health = GameManager.Instance.playerHealth;
                this.pum.UpdateHealthUI();
                if (this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemType != ItemType.none)
                {
                    this.prm.SetWeaponOrToolToPlayer(this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemData);
                    WeaponModel weaponData = (WeaponModel)this.prm.equipmentSlots[this.prm.weaponSlotIndex].itemData;
                    if (weaponData.weaponType == WeaponType.bow || weaponData.weaponType == WeaponType.crossbow || weaponData.weaponType == WeaponType.shotgun)
                    {
                        this.prm.player.remainProjectile = weaponData.capacity;
                        this.prm.player.capacityHUD.SetCapacityHUDActive(true);
                        this.prm.player.capacityHUD.Init(weaponData.capacity);
                    }
                }
                else if (this.prm.equipmentSlots[this.prm.toolSlotIndex].itemType != ItemType.none) this.prm.SetWeaponOrToolToPlayer(this.prm.equipmentSlots[this.prm.toolSlotIndex].itemData);
                if (this.prm.equipmentSlots[this.prm.armorSlotIndex].itemType != ItemType.none) this.prm.SetArmorToPlayer(this.prm.equipmentSlots[this.prm.armorSlotIndex].itemData);
                if (this.prm.equipmentSlots[this.prm.shieldSlotIndex].itemType != ItemType.none) this.prm.SetShieldToPlayer(this.prm.equipmentSlots[this.prm.shieldSlotIndex].itemData);
                if (this.prm.equipmentSlots[this.prm.helmetSlotIndex].itemType != ItemType.none) this.prm.SetHelmetToPlayer(this.prm.equipmentSlots[this.prm.helmetSlotIndex].itemData);

                this.prm.UpdateAttackGrid();
            }
        }
        // Runs for every branch, so the score and coin displays match whichever source the state
        // came from.
        this.pum.UpdateScoreUI(ScoreManager.Instance.GetScore());
        this.pum.UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());

        // Path finding is initialised after the map and player exist and before objects are
        // spawned.
        this.mm.InitPathFinding(this.currentStageData);

        // A continued game restores its saved objects, while any other start spawns from the stage
        // definition.
        if (GameManager.Instance.isContinueGame)
        {
            this.mm.SpawnObjects(GameManager.Instance.saveData);
        }
        else
        {
            this.mm.SpawnObjects(this.currentStageData);
        }

        this.isGamePlaying = true;

        // Clearing both flags ensures a later scene load in this session is not treated as a
        // continue or as a new run.
        if (GameManager.Instance.isContinueGame)
        {
            GameManager.Instance.isContinueGame = false;
            GameManager.Instance.isStartStage = false;
        }
    }
	#endregion

	#region [Updates]
	void Update()
	{
		// On Android the back key arrives as Escape; it pauses only while the game is running.
		if(Input.GetKeyDown(KeyCode.Escape) && Application.platform==RuntimePlatform.Android && this.isGamePlaying)
		{
			this.PauseGame();
		}
	}
	#endregion

	#region [Stage Setup]
	/// <summary>
	/// Runs after Awake, so currentStageData is already set and the music track follows the stage's
	/// act number.
	/// </summary>
	void Start()
	{
        MusicManager.Instance.SetTrack(this.currentStageData.actNumber);
        MusicManager.Instance.Play();
    }

    void SetSunLight(StageModel stageData)
	{
        // The theme key must exist in themeDictionary, or this lookup throws before any lighting
        // is set.
        ThemeInfo themeData = RepositoryManager.Instance.themeDictionary[stageData.theme];
        this.sun.color = themeData.lightColor;
        this.sun.intensity = themeData.intensity;
    }

    /// <summary>
    /// Matches messages by exact, case-sensitive string comparison; unknown messages are ignored
    /// and a null message throws.
    /// </summary>
    public void ProcessStageEvent(string message)
    {
        // After the first clear sets clearEvent, a repeated "clear" falls through the remaining
        // branches, matches none of them and does nothing.
        if(message.Equals("clear") && this.clearEvent == false)
        {
            this.ClearStage();
            return;
        }
        else if (message.Equals("craft"))
        {
            // Crafting, tutorial and help-animation messages only change UI or tutorial status and
            // never change the game flow.
            this.pum.SetCraftButtonBlink();
        }
        else if (message.Equals("bomb"))
        {
            
        }
        else if (message.Equals("tutorialend"))
        {
            GameManager.Instance.SetTutorialStatus(1);
        }
        else if (message.Equals("tap"))
        {
            this.pum.helpAnimator.SetTrigger("tap");
        }
        else if (message.Equals("swiperight"))
        {
            this.pum.helpAnimator.SetTrigger("swiperight");
        }
        else if (message.Equals("swipeleft"))
        {
            this.pum.helpAnimator.SetTrigger("swipeleft");
        }
    }

    /// <summary>
    /// Decides the next stage number, starts a fade in the destination theme's colour, and reloads
    /// the play scene one second later through LoadPlayScene.
    /// </summary>
    void ClearStage()
    {
        Debug.Log("PM.ClearStage()");
        SoundManager.Instance.ResetParam();
        StageModel stageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];
        this.clearEvent = true;
        // Battle stages count toward the "stage" quest and lead to the town of the next stage's
        // act.
        if (stageData.stageType== StageType.normal || stageData.stageType== StageType.boss)
        {
            QuestManager.Instance.AddQuestValue("stage");
            int nextStageNumber = this.currentStageData.nextStageNumber;
            // A next stage number of 0 means there is no further stage, so the game is cleared
            // instead and no scene reload is scheduled.
            if (nextStageNumber == 0)
            {
                GameManager.Instance.isTownStage = true;
                this.ClearGame();
                return;
            }
            StageModel nextStageData = RepositoryManager.Instance.stageDictionary[nextStageNumber];
            // Town stages are keyed by the negated act number; for example, if the next battle
            // stage is in act 2, the current stage becomes -2 and that battle stage is remembered
            // for after the town.
            GameManager.Instance.currentStageNumber = -nextStageData.actNumber;
            GameManager.Instance.nextBattleStageNumber = nextStageNumber;

            StageModel townStageData = RepositoryManager.Instance.stageDictionary[-nextStageData.actNumber];
            ThemeInfo themeData = RepositoryManager.Instance.themeDictionary[townStageData.theme];
            this.pum.SetTriggerFader("fadeout", themeData.themeColor);
            GameManager.Instance.isTownStage = true;
        }
        else if (stageData.stageType == StageType.town || stageData.stageType == StageType.tutorial)
        {
            // Leaving a town or the tutorial goes to the remembered battle stage, and the
            // remembered value is then overwritten with -99.
            int nextStageNumber = GameManager.Instance.nextBattleStageNumber;
            GameManager.Instance.currentStageNumber = nextStageNumber;
            GameManager.Instance.nextBattleStageNumber = -99;
            StageModel nextStageData = RepositoryManager.Instance.stageDictionary[nextStageNumber];
            ThemeInfo themeData = RepositoryManager.Instance.themeDictionary[nextStageData.theme];
            this.pum.SetTriggerFader("fadeout", themeData.themeColor);
            GameManager.Instance.isTownStage = false;
        }
        // Invoke calls by method name and runs on scaled time, so renaming LoadPlayScene breaks it
        // silently. Stage types other than the four handled above still reach this reload without
        // changing the stage number.
        this.Invoke("LoadPlayScene", 1f);
    }

    /// <summary>
    /// Hands the player's health and slots to GameManager, where the carry-over branch of the next
    /// Awake restores them.
    /// </summary>
    void LoadPlayScene()
    {
        GameManager.Instance.playerHealth = this.prm.player.health;
        GameManager.Instance.playerStartingHealth = this.prm.player.startingHealth;
        GameManager.Instance.equipmentSlotsHistory = this.prm.equipmentSlots;
        GameManager.Instance.materialSlotsHistory = this.prm.materialSlots;
        GameManager.Instance.instantSlotsHistory = this.prm.instantSlots;

        GameManager.Instance.LoadPlayScene();
    }

    /// <summary>
    /// Delegates continuing after death to the player manager and the camera, in that order.
    /// </summary>
    public void ContinueGame() //call by UI button
    {
        this.prm.ContinueGame();
        this.cc.ContinueGame();
    }

    /// <summary>
    /// Guarded by isPaused so repeated calls do not retrigger the animations. Setting timeScale to
    /// 0 halts time-scaled updates and pending Invoke calls.
    /// </summary>
    public void PauseGame()
    {
        if (this.isPaused) return;

        this.isGamePlaying = false;
        this.isPaused = true;
        Time.timeScale = 0f;

        this.pum.topPanelAnimator.SetTrigger("slideout");
        this.pum.bottomPanelAnimator.SetTrigger("slideout");
        this.pum.pauseAnimator.SetTrigger("fadein");
    }

    /// <summary>
    /// Plays the panel return and pause-overlay fade animations.
    /// </summary>
    public void ResumeGame()
    {
        this.pum.topPanelAnimator.SetTrigger("slidein");
        this.pum.bottomPanelAnimator.SetTrigger("slidein");
        this.pum.pauseAnimator.SetTrigger("fadeout");
    }

	public void GameOver() //call by PlayerCharacter
	{
        Debug.Log("PM.GameOver()");

        if (this.gameOverExecuted == false)
		{
            // The save is deleted first so a run that ended in death cannot be continued.
            SaveManager.Instance.RemoveSave();
            this.gameOverExecuted = true;
            SoundManager.Instance.Play("gameover");
            this.prm.player.animator.SetTrigger("dead");
            this.cc.GameOver();

            // Random.Range with integers excludes the upper bound, so the index is always within
            // the tombStones array when it is not empty.
            int tombStoneIndex = Random.Range(0, this.tombStones.Length);
            Instantiate(this.tombStones[tombStoneIndex], this.mm.GetPositionFromMapNode(this.prm.player.mapNode), Quaternion.identity);
        }
	}

	public void ClearGame()
    {
        Debug.Log("PM.ClearGame()");
        // Clearing normal or nightmare raises the difficulty stored as stage 1's history to the
        // next level, and only when it is lower. Clearing hell only reports its achievement.
        GameDifficulty difficulty = GameManager.Instance.GetGameDifficulty();
        if (difficulty == GameDifficulty.normal)
        {
            // Reports the achievement as 100 percent complete.
            GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_CLEAR_DIFFICULTY_1", 100.0f);
            if (RepositoryManager.Instance.GetStageHistory(1) < (int)GameDifficulty.nightmare)
            {
                RepositoryManager.Instance.SetStageHistory(1, (int)GameDifficulty.nightmare);
            }
        }
        else if(difficulty == GameDifficulty.nightmare)
        {
            GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_CLEAR_DIFFICULTY_2", 100.0f);
            if (RepositoryManager.Instance.GetStageHistory(1) < (int)GameDifficulty.hell)
            {
                RepositoryManager.Instance.SetStageHistory(1, (int)GameDifficulty.hell);
            }
        }
        else if (difficulty == GameDifficulty.hell)
        {
            GPGSManager.Instance.Achievement("ACHIEVEMENT_ID_CLEAR_DIFFICULTY_3", 100.0f);
        }
        // Marks the run as finished, shows the clear UI, releases the camera clamp and places a
        // statue on the player's node.
        this.isStageCleared = true;
        this.pum.ClearGame();
        this.cc.clamp = false;
        Instantiate(this.statue, this.mm.GetPositionFromMapNode(this.prm.player.mapNode), Quaternion.identity);
    }

    public void GiveUpGame()
    {
        Debug.Log("PM.GiveUpRun()");
        // Restores normal time first, because LoadMainScene relies on Invoke, which would never
        // fire while timeScale is 0.
        Time.timeScale = 1f;
        this.LoadMainScene();
    }

    public void EndRun() //call by UI button
    {
        Debug.Log("PM.EndRun");
        this.LoadMainScene();
    }

    /// <summary>
    /// Resets the stage number to 1, starts the overlay fade, and loads the main scene one second
    /// later by name-based Invoke.
    /// </summary>
    public void LoadMainScene()
    {
        Debug.Log("PM.LoadMainScene");
        GameManager.Instance.currentStageNumber = 1;
        this.pum.SetTriggerOverlayFader("fadeout", new Color(0.57f, 0.8f, 0.24f, 0f));
        this.Invoke("LoadMainSceneCo", 1f);
    }

    public void LoadMainSceneCo()
    {
        GameManager.Instance.LoadMainScene();
    }

    /// <summary>
    /// Updates the score display immediately after every score change.
    /// </summary>
    public void AddScore(int value, ScoreType scoreType)
    {
        ScoreManager.Instance.AddScore(value, scoreType);
        this.pum.UpdateScoreUI(ScoreManager.Instance.GetScore());
    }

    /// <summary>
    /// The revive price is a constant 100 regardless of stage or difficulty.
    /// </summary>
    public int GetReviveCost()
    {
        return 100;
    }

    public void SaveGame()
    {
        // The tutorial stage returns before anything is written, so no save is ever made for it.
        StageModel stageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];
        if (stageData.stageType == StageType.tutorial)
        {
            return;
        }

        SaveData data = new SaveData();
        data.seed = GameManager.Instance.currentSeed;
        data.gameDifficulty = GameManager.Instance.GetGameDifficulty();
        data.stageNumber = GameManager.Instance.currentStageNumber;
        data.nextStageNumber = GameManager.Instance.nextBattleStageNumber;
        // The character id written here is a fixed literal, not selectedCharacterId.
        data.characterId = "zentabex";
        data.startingHealth = this.prm.player.startingHealth;
        data.health = this.prm.player.health;
        data.isRevived = GameManager.Instance.isPlayerRevived;
        data.playerMapNode = this.prm.player.mapNode;
        data.equipmentSlots = this.prm.equipmentSlots;
        data.materialSlots = this.prm.materialSlots;
        data.instantSlots = this.prm.instantSlots;
        data.questId = QuestManager.Instance.questId;
        data.questValue = QuestManager.Instance.questValue;

        List<SaveEnemyData> listEnemyData = new List<SaveEnemyData>();
        // Each live enemy is stored with its node, facing, id, current health and boss flag.
        foreach (Enemy spawnedEnemy in this.em.spawnedEnemyList)
        {
            listEnemyData.Add(new SaveEnemyData(spawnedEnemy.mapNode, spawnedEnemy.direction, spawnedEnemy.data.enemyId, spawnedEnemy.health, spawnedEnemy.isBoss));
        }
        data.enemyData = listEnemyData;

        // Tracks door instance ids already written, so a door GameObject that appears in more than
        // one cell list is saved only once.
        List<int> updatedDoorInstanceIdList = new List<int>();

        List<SaveObjectData> listObjectData = new List<SaveObjectData>();
        // Walks the object dictionary by x, then by y, then through the list of GameObjects in
        // that cell. Every object is assumed to carry an Entity for its node and direction.
        foreach (int x in this.om.spawnedObjectDic.Keys)
        {
            foreach (int y in this.om.spawnedObjectDic[x].Keys)
            {
                List<GameObject> goList = this.om.spawnedObjectDic[x][y];
                foreach (GameObject go in goList)
                {
                    Entity entity = go.GetComponent<Entity>();
                    // Field items are checked before field things. Craft items and plain items
                    // differ only in their map object type, and both keep their durability and
                    // quantity.
                    if (go.GetComponent<FieldItem>())
                    {
                        FieldItem fieldItem = go.GetComponent<FieldItem>();
                        if (fieldItem.isCraftItem == false)
                        {
                            listObjectData.Add(new SaveObjectData(MapObjectType.item, entity.mapNode, entity.direction, fieldItem.itemId, false, fieldItem.durability, fieldItem.quantity,0f, "",""));
                        }
                        else
                        {
                            listObjectData.Add(new SaveObjectData(MapObjectType.craft, entity.mapNode, entity.direction, fieldItem.itemId, false, fieldItem.durability, fieldItem.quantity, 0f, "", ""));
                        }
                    }
                    else if (go.GetComponent<FieldThing>())
                    {
                        FieldThing fieldThing = go.GetComponent<FieldThing>();
                        // Only the first matching component type is saved for each object.
                        // SaveObjectData's shared slots carry a different meaning per kind: the
                        // bool holds open or interacted state, the first int holds health for
                        // trees and rocks, the float holds a trap delay, and the strings hold
                        // contents, sign text or an event message.
                        if (go.GetComponent<Chest>())
                        {
                            Chest chest = go.GetComponent<Chest>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, 0f, chest.contents, ""));
                        }
                        else if (go.GetComponent<Box>())
                        {
                            Box box = go.GetComponent<Box>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, 0f, box.contents, ""));
                        }
                        else if (go.GetComponent<Zentabex.Tree>())
                        {
                            Zentabex.Tree tree = go.GetComponent<Zentabex.Tree>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, tree.health, 0, 0f, tree.contents, ""));
                        }
                        else if (go.GetComponent<Rock>())
                        {
                            Rock rock = go.GetComponent<Rock>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, rock.health, 0, 0f, rock.contents, ""));
                        }
                        else if (go.GetComponent<Sign>())
                        {
                            Sign sign = go.GetComponent<Sign>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, 0f, sign.title, sign.message));
                        }
                        else if (go.GetComponent<NPC>())
                        {
                            NPC npc = go.GetComponent<NPC>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, npc.isInteracted, 0, 0, 0f, "", ""));
                        }
                        else if (go.GetComponent<Door>())
                        {
                            bool isUpdatedDoor = false;
                            foreach (int instanceId in updatedDoorInstanceIdList)
                            {
                                if (instanceId == go.GetInstanceID())
                                {
                                    isUpdatedDoor = true;
                                    continue;
                                }
                            }
                            // This continue skips to the next GameObject in the cell, so a door
                            // that was already written is not added again.
                            if (isUpdatedDoor == true) continue;

                            Door door = go.GetComponent<Door>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, door.isOpen, 0, 0, 0f, "", ""));
                            updatedDoorInstanceIdList.Add(go.GetInstanceID());
                            Debug.Log("door instance is saved : " + go.GetInstanceID());
                        }
                        else if (go.GetComponent<Trap>())
                        {
                            Trap trap = go.GetComponent<Trap>();
                            // Traps and stage events are saved as standable objects, unlike the
                            // other field things in this chain.
                            listObjectData.Add(new SaveObjectData(MapObjectType.standable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, trap.delay, "", ""));
                        }
                        else if (go.GetComponent<StageEvent>())
                        {
                            StageEvent stageEvent = go.GetComponent<StageEvent>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.standable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, 0f, stageEvent.message, ""));
                        }
                        else if (go.GetComponent<Shrine>())
                        {
                            Shrine shrine = go.GetComponent<Shrine>();
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, shrine.isInteracted, 0, 0, 0f, "", ""));
                        }
                        else
                        {
                            // Any other field thing is saved with only its id, node and direction.
                            listObjectData.Add(new SaveObjectData(MapObjectType.nonstandable, entity.mapNode, entity.direction, fieldThing.thingId, false, 0, 0, 0f, "", ""));
                        }
                    }
                }
            }
        }
        data.objectData = listObjectData;
        // The map's object layout is saved alongside the per-object data, and Awake restores both
        // on continue.
        data.objects = this.mm.map.objects;

        data.scoreData = ScoreManager.Instance.scoreData;

        SaveManager.Instance.Save(data);
    }

    /// <summary>
    /// Pauses on focus loss only on Android or iPhone, only while the game is playing, and never
    /// while an ad is running.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (this.isAdRunning == true) return;

        if (this.isGamePlaying == true)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (hasFocus == false)
                {
                    this.PauseGame();
                }
            }
        }
    }
    #endregion
}
