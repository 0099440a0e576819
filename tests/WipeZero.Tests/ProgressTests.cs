/*
 * Checks that progress comes back after a restart: the save is written, the in-memory save is
 * replaced with a new WipeZeroSave, and LoadAsAtStart reloads it as the splash screen does.
 * Loading ends in a storage callback on a worker thread, so LoadAsAtStart polls
 * EvSplashScreen.PlayerSavesLoaded. Pointing StorageDevice.RootPath at an empty sub-folder gives
 * the defaults of a new save; high scores are read back through a second EvHighScoreComponent.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvHighScores;
using WipeZero.Game;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>Progress kept across runs: the save and the high score tables in the storage container.</summary>
    [Collection("game")]
    public class ProgressTests
    {
        private readonly GameFixture m_game;

        public ProgressTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Loads the save as the splash screen does and waits for the device callback.</summary>
        private static WipeZeroSave LoadAsAtStart()
        {
            // The flag is cleared first so the wait below sees this load end, not an earlier one.
            EvSplashScreen.PlayerSavesLoaded = false;
            WipeZero.Saves.LoadData(false);
            // At most 500 waits of 10 ms, about five seconds.
            for (int i = 0; i < 500 && !EvSplashScreen.PlayerSavesLoaded; i++)
                Thread.Sleep(10);
            Assert.True(EvSplashScreen.PlayerSavesLoaded);
            return WipeZero.Saves.GetData;
        }

        [Fact]
        public void SaveComesBackAtTheNextStartAndAMissingFileGivesTheDefault()
        {
            WipeZeroSave l_save = WipeZero.Saves.GetData;
            l_save.m_raceInfos[2].m_bestTime = 83456;
            l_save.m_raceInfos[2].m_bestLapTime = 27000;
            l_save.m_carInfos[5].m_locked = false;
            l_save.config = (int)Controls.eControls.Default;
            l_save.rumble = false;
            l_save.m_musicVolume = 0.25f;
            WipeZero.Saves.SaveData();

            // With a new save object in place, the values checked below can only come from the
            // file.
            WipeZero.Saves = new WipeZeroSave();
            WipeZeroSave l_loaded = LoadAsAtStart();
            Assert.Equal(83456, l_loaded.m_raceInfos[2].m_bestTime);
            Assert.Equal(27000, l_loaded.m_raceInfos[2].m_bestLapTime);
            Assert.False(l_loaded.m_carInfos[5].m_locked);
            Assert.Equal((int)Controls.eControls.Default, l_loaded.config);
            Assert.False(l_loaded.rumble);
            Assert.Equal(0.25f, l_loaded.m_musicVolume);

            string l_root = StorageDevice.RootPath;
            // The container under this sub-folder holds no save file, so the load gives the
            // defaults.
            StorageDevice.RootPath = Path.Combine(l_root, "empty");
            try
            {
                WipeZeroSave l_default = LoadAsAtStart();
                Assert.Equal(0, l_default.m_raceInfos[2].m_bestTime);
                Assert.Equal((int)Controls.eControls.Alternative, l_default.config);
                Assert.True(l_default.rumble);
                // Only the first ship of each team is open on a new save.
                Assert.False(l_default.m_carInfos[3].m_locked);
                Assert.True(l_default.m_carInfos[4].m_locked);

                // A write that fails (the file's place is taken by a folder) keeps the progress.
                Directory.CreateDirectory(Path.Combine(StorageDevice.RootPath, WipeZeroFixtureTitle, "save.xml"));
                // The save LoadAsAtStart returned is the current one, so this is the value the
                // failed write must keep.
                l_default.m_raceInfos[2].m_bestTime = 1000;
                WipeZero.Saves.SaveData();
                Assert.Equal(1000, WipeZero.Saves.GetData.m_raceInfos[2].m_bestTime);
            }
            finally
            {
                // The root is put back, the file written earlier deleted, and the save loaded
                // again, so later tests start from a default save.
                StorageDevice.RootPath = l_root;
                File.Delete(Path.Combine(l_root, WipeZeroFixtureTitle, "save.xml"));
                WipeZero.Saves = new WipeZeroSave();
                LoadAsAtStart();
            }
        }

        private static string WipeZeroFixtureTitle { get { return Evolv.EvEngine.GameTitle; } }

        [Fact]
        public void HighScoreTablesComeBackAtTheNextStart()
        {
            EvHighScoreComponent l_scores = m_game.Engine.GetHighScoreComponent();
            // Two times on the same track: 90 seconds ranks before 95 even though it was set
            // second.
            l_scores.SetNewScore(PlayerIndex.One, TimeSpan.FromSeconds(95), "Round trip", "Pirate 1 Ace");
            l_scores.SetNewScore(PlayerIndex.One, TimeSpan.FromSeconds(90), "Round trip", "Ninja 1 Pilot");

            Highscore[] l_table = new Highscore[50];
            // A component other than the one that took the scores fills the 50-place table.
            new EvHighScoreComponent(m_game.Game).GetHighscores(l_table, "Round trip");

            Assert.Equal(TimeSpan.FromSeconds(90), l_table[0].Score);
            Assert.Equal("Ninja 1 Pilot", l_table[0].Extra);
            Assert.Equal(TimeSpan.FromSeconds(95), l_table[1].Score);
            // Unused places stay null; only the two scores were set on this track.
            Assert.Null(l_table[2]);
        }
    }
}
