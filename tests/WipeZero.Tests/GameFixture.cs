using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Evolv;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WipeZero.Tests
{
    /// <summary>
    /// The real game, started as Program starts it (one frame run), with its storage in a
    /// temporary folder. Needs a display (the tests run under xvfb-run).
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public static readonly TimeSpan FRAME = TimeSpan.FromSeconds(1.0 / 60);

        public WipeZero Game { get; private set; }
        public EvEngine Engine { get; private set; }
        private TimeSpan m_total;

        public GameFixture()
        {
            StorageDevice.RootPath = Path.Combine(Path.GetTempPath(), "WipeZeroTests-" + Guid.NewGuid().ToString("N"));
            Game = new WipeZero();
            Game.RunOneFrame();
            Engine = (EvEngine)Game.Components[0];
            // The splash screen loads the save (on a worker thread) and gives way to the main menu.
            for (int i = 0; i < 3000 && !(Top is GameScreens.MainMenuScreen); i++)
            {
                Step();
                System.Threading.Thread.Sleep(1);
            }
            Assert.IsType<GameScreens.MainMenuScreen>(Top);
        }

        public EvGameScreen Top { get { return Engine.ScreenManager.Screens[Engine.ScreenManager.Screens.Count - 1]; } }

        /// <summary>Frames of the engine (update and draw) at 60 Hz, with these keys held on pad one.</summary>
        public void Step(int a_frames = 1, params Keys[] a_keys)
        {
            for (int i = 0; i < a_frames; i++)
            {
                m_total += FRAME;
                GameTime l_time = new GameTime(m_total, FRAME);
                EvGamePadsManager.Update(new KeyboardState(a_keys));
                Engine.UpdateFrame(l_time);
                Engine.Draw(l_time);
            }
        }

        /// <summary>Frames until a_done holds (at most a_frames); says whether it did.</summary>
        public bool StepUntil(Func<bool> a_done, int a_frames = 600)
        {
            for (int i = 0; i < a_frames && !a_done(); i++)
                Step();
            return a_done();
        }

        /// <summary>
        /// Starts a race as DifficultySelectionScreen does (a new GameScreen through the loading
        /// screen) and runs frames until it is on top.
        /// </summary>
        public GameScreens.GameScreen StartRace(global::WipeZero.Game.Race.RaceType a_type, string a_car, string a_race, string a_difficulty, string a_championship = null)
        {
            GameScreens.GameScreen l_screen = new GameScreens.GameScreen(Engine, WipeZero.Saves.GetData, ContentAndSaveTests.GameSettings(), a_car, a_race, a_type, a_difficulty, null, a_championship);
            EvLoadingScreen.Load(Engine, Engine.ScreenManager, true, l_screen);
            Assert.True(StepUntil(() => Top == l_screen));
            return l_screen;
        }

        /// <summary>Presses and releases a key, one frame each.</summary>
        public void Press(Keys a_key)
        {
            Step(1, a_key);
            Step(1);
        }

        /// <summary>Leaves whatever a test opened: the stack holds the main menu alone again.</summary>
        public void BackToMainMenu()
        {
            foreach (EvGameScreen l_screen in Engine.ScreenManager.Screens.ToArray())
                Engine.ScreenManager.RemoveScreen(l_screen);
            Engine.PauseWorld = false;
            Engine.ResetGameWorld();
            Engine.ScreenManager.AddScreen(new GameScreens.MainMenuScreen(Engine));
            Step(30);
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
