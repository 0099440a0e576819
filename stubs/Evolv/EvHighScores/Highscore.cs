// Stand-in for the Evolv engine's high-score entry.
using System;

namespace Evolv.EvHighScores
{
    /// <summary>
    /// One time on one level (track). Lower Score is better.
    /// </summary>
    public class Highscore
    {
        /// <summary>Gamertag of the player who made the time.</summary>
        public string Gamer;
        /// <summary>Race time.</summary>
        public TimeSpan Score;
        /// <summary>Level (track) the time was made on.</summary>
        public string Level;
        /// <summary>Extra text given with the score (ship and difficulty).</summary>
        public string Extra;
    }
}
