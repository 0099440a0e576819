/*
 * Loads content through a new ContentManager rooted at EvDirectories.ContentDirectory with an
 * empty service container, and checks the game settings against the names kept in Race and Car.
 * NewContent and GameSettings also serve the other test classes; each call makes a new manager, so
 * tests can change the settings they get without touching those of other calls.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using EvSharedStruct;
using WipeZero.Game;
using Xunit;

namespace WipeZero.Tests
{
    public class ContentAndSaveTests
    {
        public static ContentManager NewContent()
        {
            return new ContentManager(new GameServiceContainer(), EvDirectories.ContentDirectory);
        }

        /// <summary>The game's settings, loaded as MainMenuScreen loads them.</summary>
        public static WipeZeroSettings GameSettings()
        {
            return NewContent().Load<WipeZeroSettings>(Path.Combine(EvDirectories.ContentDirectory, "Settings/GameSettings"));
        }

        [Fact]
        public void GameSettingsLoadThroughTheProjectReader()
        {
            WipeZeroSettings l_settings = GameSettings();

            Assert.Equal(Race.RACES_NAMES, l_settings.m_races_info.Select(r => r.m_real_name).ToArray());
            Assert.Equal(Race.SCREEN_RACES_NAMES, l_settings.m_races_info.Select(r => r.m_screen_name).ToArray());
            // Five races, in order, with difficulties 1 to 5; later there must be eight ships with
            // eight different speeds.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, l_settings.m_races_info.Select(r => r.m_difficulty).ToArray());
            Assert.Equal(10, l_settings.m_championship_info.Count);
            Assert.Equal(Car.CarNames, l_settings.m_car_info.Select(c => c.m_real_name).ToArray());
            Assert.Equal(8, l_settings.m_car_info.Select(c => c.m_speed).Distinct().Count());
        }
    }
}
