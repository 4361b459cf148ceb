/*
 * Keeps the current run's score in a ScoreStruct in memory, adding each award to the total and to
 * one per-source subtotal, while ResetScore starts a fresh struct. The best score and a coin
 * balance are stored in PlayerPrefs, so they outlast the session, and every method that writes
 * them saves at once. Access uses the same scene-search singleton as the other managers.
 */
using UnityEngine;

namespace Zentabex
{
    public class ScoreManager : MonoBehaviour
    {
        private static ScoreManager _instance;

        public static ScoreManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<ScoreManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }

        public ScoreStruct scoreData = new ScoreStruct();

        public int GetScore()
        {
            return scoreData.score;
        }

        public void ResetScore()
        {
            scoreData = new ScoreStruct();
        }

        /// <summary>
        /// The total always grows by value, but a ScoreType with no case below adds to the total
        /// only, so the subtotals then no longer sum to it.
        /// </summary>
        public void AddScore(int value, ScoreType scoreType)
        {
            scoreData.score += value;
            switch (scoreType)
            {
                case ScoreType.kill: scoreData.killScore += value; break;
                case ScoreType.combo: scoreData.comboScore += value; break;
                case ScoreType.coin: scoreData.coinScore += value; break;
                case ScoreType.craft: scoreData.craftScore += value; break;
                case ScoreType.shrine: scoreData.shrineScore += value; break;
                case ScoreType.quest: scoreData.questScore += value; break;
            }
        }

        public int GetBestScore()
        {
            // Gives 0 when no best score has been saved.
            return PlayerPrefs.GetInt("bestscore", 0);
        }

        /// <summary>
        /// Overwrites whatever is stored, so the caller must first check that the new value really
        /// is higher.
        /// </summary>
        public void SetBestScore(int value)
        {
            PlayerPrefs.SetInt("bestscore", value);
            PlayerPrefs.Save();
        }

        public int GetCoinBalance()
        {
            return PlayerPrefs.GetInt("coin", 0);
        }

        /// <summary>
        /// Reads the balance, adds to it, writes it back and returns the result. A balance of 50
        /// plus 20 stores and returns 70. A negative value subtracts, with no lower bound.
        /// </summary>
        public int AddCoinToBalance(int value)
        {
            int balance = GetCoinBalance() + value;
            PlayerPrefs.SetInt("coin", balance);
            PlayerPrefs.Save();
            return balance;
        }

        public void RemoveCoinFromBalance(int value)
        {
            // Removing 30 from a balance of 70 stores 40.
            AddCoinToBalance(-value);
        }

        public void ResetCoin()
        {
            PlayerPrefs.SetInt("coin", 0);
            PlayerPrefs.Save();
        }
    }
}
