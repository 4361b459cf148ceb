/*
 * A run's total score plus one subtotal per source, filled in by ScoreManager.AddScore.
 */
using System;

namespace Zentabex
{
    [Serializable]
    public struct ScoreStruct
    {
        public int score;
        public int killScore;
        public int comboScore;
        public int coinScore;
        public int craftScore;
        public int shrineScore;
        public int questScore;
    }
}
