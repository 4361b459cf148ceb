/*
 * Drives the main menu scene: on start it plays the first music track, rolls a set of starting
 * items, calls the GPGSManager login, applies the inspector test flags, and shows the coin balance
 * and the start stage. Starting a game writes stage, tutorial and seed state into the GameManager
 * singleton. It then fires the UI and animator start transitions and loads the play scene after a
 * fixed delay. Coin rewards add 100 coins and refresh the coin display and the upgrade lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Zentabex;

public class MainManager : MonoBehaviour
{
    /// <summary>
    /// Cache for the mum property, filled by a tag lookup the first time the property is read.
    /// </summary>
    MainUIManager _mum;

    public MainUIManager mum
    {
        get 
        { 
            // Unity's overloaded null check also refills the cache if the cached component has
            // been destroyed.
            if (_mum == null)
            {
                _mum = GameObject.FindGameObjectWithTag("MainUIManager").GetComponent<MainUIManager>();
            }
            return _mum; 
        }
    }

    public Animator zentabexAnimator;
    public bool isAdWatched;

    //test option
    public bool isForceTutorial;
    public bool isResetCoin;
    public bool isResetBestScore;

    /// <summary>
    /// Prefix of the PlayerPrefs key, with the difficulty number appended, so difficulty 2 reads
    /// "startstage2".
    /// </summary>
    public string startStagePref = "startstage";
    public int startStageNumber = 1;

    private void Awake()
    {
    }

    private void Start()
    {
        MusicManager.Instance.SetTrack(0);
        MusicManager.Instance.Play();

        GetRandomStartItem(1, false);
        GPGSManager.Instance.LoginGPGS();



        //test option
        if (isForceTutorial)
        {
            GameManager.Instance.SetTutorialStatus(0);
        }

        if(isResetCoin)
        {
            ScoreManager.Instance.ResetCoin();
        }

        if(isResetBestScore)
        {
            ScoreManager.Instance.SetBestScore(0);
        }
        // Runs after the test resets so the display shows the balance they leave.
        mum.UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());
        SetStartStageNumberFromPlayerPref();
    }
    private void SetStartStageNumberFromPlayerPref()
    {
        int currentDifficulty = (int)GameManager.Instance.GetGameDifficulty();
        // Falls back to stage 1 when nothing has been saved for this difficulty.
        startStageNumber = PlayerPrefs.GetInt(startStagePref + currentDifficulty.ToString(), 1);

        mum.UpdateStageButton(GameManager.Instance.GetGameDifficulty());
    }

    private void Update()
    {
        // The Android back button arrives as Escape, and the check ignores it on every other
        // platform.
        if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
        {
            Application.Quit();
        }
    }


    public void PlayTutorial()
    {
        // Status 0 makes PrepareStartGame route the run into the tutorial stage.
        GameManager.Instance.SetTutorialStatus(0);
        StartGame(false);
    }

    public void StartGame(bool withAd)
    {
        PrepareStartGame();
    }

    public void GetCoinWithAd()
    {
        FollowingGetCoinWithAdCallBack();
    }

    /// <summary>
    /// Finished and Failed both grant the reward, and Skipped grants nothing.
    /// </summary>
    private void GetCoinWithAdCallBack(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                FollowingGetCoinWithAdCallBack();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                FollowingGetCoinWithAdCallBack();
                break;
        }
    }

    private void FollowingGetCoinWithAdCallBack()
    {
        SoundManager.Instance.Play("coin");
        ScoreManager.Instance.AddCoinToBalance(100);
        mum.UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());
        // Rebuilds the upgrade lists after the balance has changed.
        mum.upgradePanel.MakeItemLists();
        mum.coinWithAdButton.gameObject.SetActive(false);
    }

    public void PrepareStartGame()
    {
        GameManager.Instance.isStartStage = true;
        GameManager.Instance.isTownStage = false;

        // Status 0 sends the run to stage -100 and queues battle stage 1 after it.
        if (GameManager.Instance.GetTutorialStatus() == 0)
        {
            GameManager.Instance.currentStageNumber = -100;
            GameManager.Instance.nextBattleStageNumber = 1;
        }
        else
        {
            GameManager.Instance.currentStageNumber = startStageNumber;
            GameManager.Instance.nextBattleStageNumber = -99; // StartStage 아닌 스테이지에서 startstage는 호출되지 않으니 초기화
        }

        GameManager.Instance.isPlayerRevived = false;

        // A continued game reuses the saved seed and a random-seed game uses the current time as
        // text. Otherwise the seed already held in GameManager is kept.
        if (GameManager.Instance.isContinueGame)
        {
            GameManager.Instance.currentSeed = GameManager.Instance.saveData.seed;
        }
        else if (GameManager.Instance.isRandomSeed)
        {
            GameManager.Instance.currentSeed = System.DateTime.Now.ToString();
        }

        // Has to follow the seed choice above, because the generator is seeded from currentSeed
        // and the stage number.
        GameManager.Instance.InitRandomGenerator(GameManager.Instance.currentSeed, GameManager.Instance.currentStageNumber);
        mum.StartGame();

        zentabexAnimator.SetTrigger("start");

        // Invoke finds the method by its name, so renaming LoadPlayScene breaks this without any
        // compile error; the load runs 1.05 s after the start trigger.
        Invoke("LoadPlayScene", 1.05f);
    }

    public void AfterWatchVideo()
    {
        isAdWatched = false;
        // Rerolls at difficulty 5 with sound, replacing the items rolled at difficulty 1 in Start.
        GetRandomStartItem(5, true);

        mum.SetStartItemBright();
    }

    public void GetRandomStartItem(int difficulty, bool withSound) // 난이도 레벨에 맞게..설정
    {
        if (withSound)
        {
            SoundManager.Instance.Play("revive");
        }

        string weaponId = CraftManager.Instance.GetCraftItemId(ItemType.weapon, difficulty);
        string toolId = CraftManager.Instance.GetCraftItemId(ItemType.tool, difficulty);
        // The integer form of Random.Range excludes its maximum, so difficulty 1 gives 1 to 3 and
        // difficulty 5 gives 5 to 7.
        int potionQuantity = Random.Range(difficulty, difficulty + 3);
        int bombQuantity = Random.Range(difficulty, difficulty + 3);

        GameManager.Instance.startWeaponId = weaponId;
        GameManager.Instance.startToolId = toolId;
        GameManager.Instance.startPotionQuantity = potionQuantity;
        GameManager.Instance.startBombQuantity = bombQuantity;

        mum.UpdateStartItem(weaponId, toolId, potionQuantity, bombQuantity);
    }

    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0.0f;

        yield return null;

        while (Advertisement.isShowing)
        {
            yield return null;
        }

        Time.timeScale = currentTimeScale;
    }

    public void LoadPlayScene()
    {
        GameManager.Instance.LoadPlayScene();
    }
}
