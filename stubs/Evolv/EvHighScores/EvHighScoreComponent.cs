// Stand-in for the Evolv engine's high-score component: a local table of the best times per level,
// kept in "highscores.xml" in the title's storage container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Evolv.EvHighScores
{
    /// <summary>
    /// Keeps, for each level, the best (lowest) times first, MAX_SCORES at most. The table is read
    /// on first use and written after each new score.
    /// </summary>
    public class EvHighScoreComponent : GameComponent
    {
        /// <summary>Number of times kept per level.</summary>
        public const int MAX_SCORES = 50;

        private const string FILE_NAME = "highscores.xml";

        /// <summary>The times of each level, best first; null until loaded.</summary>
        private Dictionary<string, List<Highscore>> m_scores;

        public EvHighScoreComponent(Game a_game)
            : base(a_game)
        {
        }

        /// <summary>
        /// Adds a_time for a_level under the gamertag of a_player, after the times that are not
        /// worse, if it ranks among the best MAX_SCORES; then writes the table.
        /// </summary>
        public void SetNewScore(PlayerIndex a_player, TimeSpan a_time, string a_level, string a_extra)
        {
            List<Highscore> l_list = GetLevel(a_level);

            int l_rank = 0;
            while (l_rank < l_list.Count && l_list[l_rank].Score <= a_time)
            {
                ++l_rank;
            }
            if (l_rank >= MAX_SCORES)
            {
                return;
            }

            SignedInGamer l_gamer = Gamer.SignedInGamers[a_player];
            Highscore l_score = new Highscore();
            l_score.Gamer = l_gamer != null ? l_gamer.Gamertag : a_player.ToString();
            l_score.Score = a_time;
            l_score.Level = a_level;
            l_score.Extra = a_extra;
            l_list.Insert(l_rank, l_score);
            if (l_list.Count > MAX_SCORES)
            {
                l_list.RemoveAt(MAX_SCORES);
            }

            Save();
        }

        /// <summary>
        /// Fills a_dest with the times of a_level, best first; the slots past the last time are
        /// set to null.
        /// </summary>
        public void GetHighscores(Highscore[] a_dest, string a_level)
        {
            List<Highscore> l_list = GetLevel(a_level);
            for (int i = 0; i < a_dest.Length; ++i)
            {
                a_dest[i] = i < l_list.Count ? l_list[i] : null;
            }
        }

        private List<Highscore> GetLevel(string a_level)
        {
            if (m_scores == null)
            {
                Load();
            }

            List<Highscore> l_list;
            if (!m_scores.TryGetValue(a_level, out l_list))
            {
                l_list = new List<Highscore>();
                m_scores[a_level] = l_list;
            }
            return l_list;
        }

        /// <summary>
        /// The file in the title's container; the device is the save's, or a new one before the
        /// save has chosen it.
        /// </summary>
        private static string GetFilePath()
        {
            StorageDevice l_device = EvEngine.StorageDevice ?? new StorageDevice();
            using (StorageContainer l_container = l_device.OpenContainer(EvEngine.GameTitle))
            {
                return Path.Combine(l_container.Path, FILE_NAME);
            }
        }

        private void Load()
        {
            m_scores = new Dictionary<string, List<Highscore>>();

            string l_path = GetFilePath();
            if (!File.Exists(l_path))
            {
                return;
            }

            Highscore[] l_all;
            using (FileStream l_stream = File.OpenRead(l_path))
            {
                l_all = (Highscore[])new XmlSerializer(typeof(Highscore[])).Deserialize(l_stream);
            }
            // The file holds each level's list in order, best first.
            foreach (Highscore l_score in l_all)
            {
                GetLevel(l_score.Level).Add(l_score);
            }
        }

        private void Save()
        {
            List<Highscore> l_all = new List<Highscore>();
            foreach (List<Highscore> l_list in m_scores.Values)
            {
                l_all.AddRange(l_list);
            }

            using (FileStream l_stream = File.Create(GetFilePath()))
            {
                new XmlSerializer(typeof(Highscore[])).Serialize(l_stream, l_all.ToArray());
            }
        }
    }
}
