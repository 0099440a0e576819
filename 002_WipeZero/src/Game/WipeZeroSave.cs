/*
 * Holds the player's saved progress: per-race best times and laps, car and championship unlock
 * flags, controller config, rumble and volumes. It moves that data to and from a save.xml file in
 * a storage container. A static cache, m_return, is what GetData hands out, and a default save is
 * built on first access. The copy constructor clears that cache, and SaveData, LoadData and
 * GetDevice each set it again. Loading is asynchronous: LoadData opens the storage device
 * selector, then GetDevice runs when it closes, reads or defaults the save and raises
 * EvSplashScreen.PlayerSavesLoaded on every path.
 */
using System;
using System.IO;
using Evolv;
using Evolv.EvEngine_Library;
using Evolv.EvSettings;
using Evolv.EvGraphics;
using Evolv.EvGraphics.Ev2DItems;
using Evolv.EvGraphics.Ev3DItems;
using Evolv.EvGraphics.Ev3DItems.EvOrtho;
using Evolv.EvGraphics.Ev3DItems.EvPersp;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvGameScreenItems;
using Evolv.EvGameState.EvGameScreens.EvLoadRoutine;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGameState.EvGameScreens.EvSimulateMovementScreens;
using Evolv.EvGraphics.Ev3DItems.EvPlanetsHandling.EvSolarSystemsHandling;
using Evolv.EvGraphics.Ev3DItems.EvOrtho.EvRoadScenes;
using Evolv.EvPhysics;
using Evolv.EvInput;

using EvSharedStruct;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace WipeZero.Game
{
    /// <summary>
    /// Per-race record; a fresh save gives each one a best time and lap time of 0 and empty car
    /// names.
    /// </summary>
    public class RaceSaves
    {
        public string m_raceName;

        public bool m_locked;

		public int m_bestTime;
		public string m_bestCar;
		public int m_bestLapTime;
        public string m_bestLapCar;

        public RaceSaves()
        { }
    }

    /// <summary>
    /// Per-car unlock record; ShipSelectionScreen reads m_locked by index to decide whether a
    /// roulette entry gets a selection handler.
    /// </summary>
    public class CarSaves
    {
        public string m_carName;

        public bool m_locked;

        public CarSaves()
        { }
    }

    /// <summary>
    /// Per-championship record holding the best points total and the car that scored it.
    /// </summary>
    public class ChampionshipSaves
    {
        public string m_championshipName;

        public bool m_locked;

        public int m_bestPoints;
        public string m_bestCar;

        public ChampionshipSaves()
        { }
    }

    public class WipeZeroSave : EvSettings
    {
        /// <summary>
        /// Static cache shared by every instance, excluded from content serialization and read
        /// through GetData.
        /// </summary>
        [ContentSerializerIgnore]
        private static WipeZeroSave m_return = null;
        /// <summary>
        /// Engine kept statically so each copy made in SaveData can pass it on.
        /// </summary>
        public static EvEngine s_engine;

        #region Variables

        /// <summary>
        /// Fixed sizes of five races, eight cars and ten championships; the default constructor
        /// fills these slots by index.
        /// </summary>
        public RaceSaves[] m_raceInfos = new RaceSaves[5];

        public CarSaves[] m_carInfos = new CarSaves[8];

        public ChampionshipSaves[] m_championshipInfos = new ChampionshipSaves[10];

        public int config = 1;
        public bool rumble = true;
        public float m_fXVolume = 1.0f;
        public float m_musicVolume = 1.0f;

        #endregion

        //Simply Copy
        public WipeZeroSave(WipeZeroSave a_save, EvEngine an_engine)
        {
            // After this, any GetData call would build a fresh default save until a caller sets
            // the cache again, which SaveData does straight after writing.
            m_return = null;

            // The arrays are assigned, not cloned, so the copy and the source share the same
            // record objects and a change through either shows in both.
            m_raceInfos = a_save.m_raceInfos;
            m_carInfos = a_save.m_carInfos;
            m_championshipInfos = a_save.m_championshipInfos;
            config = a_save.config;
            rumble = a_save.rumble;
            m_fXVolume = a_save.m_fXVolume;
            m_musicVolume = a_save.m_musicVolume;
            s_engine = an_engine;
        }

        //Completely construct a new one
        public WipeZeroSave()
        {
            RaceSaves raceInfo;
            CarSaves carInfo;
            ChampionshipSaves championshipInfo;
			// Slot i takes race name i from Race.RACES_NAMES, so indexes match between the two.
			for (int i = 0; i < 5; i++)
            {
                raceInfo = new RaceSaves();
				raceInfo.m_raceName = Game.Race.RACES_NAMES[i];
				if (raceInfo.m_raceName.Substring(raceInfo.m_raceName.Length - 4) != "easy" && raceInfo.m_raceName.Substring(raceInfo.m_raceName.Length - 6) != "rookie")
                {
                    raceInfo.m_locked = true;
                }
				raceInfo.m_bestTime = 0;
                raceInfo.m_bestCar = "";
				raceInfo.m_bestLapTime = 0;
				raceInfo.m_bestLapCar = "";
				raceInfo.m_locked = false;

                m_raceInfos[i] = raceInfo;
            }

            for (int i = 0; i < Game.Car.CarNames.Length; i++)
            {
                carInfo = new CarSaves();
                carInfo.m_carName = Game.Car.CarNames[i];
				// Only car names ending in 1 start unlocked; every other car is locked in a fresh
				// save.
				if (carInfo.m_carName.Substring(carInfo.m_carName.Length - 1) != "1")
                {
                    carInfo.m_locked = true;
                }

                m_carInfos[i] = carInfo;
            }

            for (int i = 0; i < 10; i++)
            {
                championshipInfo = new ChampionshipSaves();
                // Slot i takes championship name i from Championship.m_championshipNames.
                championshipInfo.m_championshipName = Game.Championship.m_championshipNames[i];
                if (championshipInfo.m_championshipName == "Championship_ultimate" || championshipInfo.m_championshipName == "Championship_normal" || championshipInfo.m_championshipName == "Championship_hard" || championshipInfo.m_championshipName == "Championship_extreme")
                {
                    championshipInfo.m_locked = true;
                }
                
                championshipInfo.m_bestPoints = 0;
                championshipInfo.m_bestCar = "";
                m_championshipInfos[i] = championshipInfo;
				championshipInfo.m_locked = false;
            }
        }

        public WipeZeroSave GetData
        {
            get
            {
                // Builds the default only once, so GetData never returns null, and because the
                // cache is static every instance returns the same object.
                if (m_return != null) return m_return;
                m_return = new WipeZeroSave();
                return m_return;
            }
        }

        public void SaveData()
        {
            try //### Put in try/catch to allow game to continue in case of error
            {
                // Without a connected device and at least one signed-in gamer, nothing is written
                // and the cache keeps its current value.
                if (EvEngine.StorageDevice != null && EvEngine.StorageDevice.IsConnected && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0)             
                {
                    #region SAVE_DATA
                    // Open a storage container.
                    using StorageContainer container = EvEngine.StorageDevice.OpenContainer(EvEngine.GameTitle);

                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, "save.xml");

                    // The argument GetData is read before the copy constructor clears the cache,
                    // so the copy carries the cached progress into the global WipeZero.Saves.
                    WipeZero.Saves = new WipeZeroSave(WipeZero.Saves.GetData, s_engine);
                    WipeZero.Saves.Save(filename, typeof(WipeZeroSave));
                    // Re-caches a copy of what was just written, so GetData returns the saved data
                    // and not a new default.
                    m_return = new WipeZeroSave(WipeZero.Saves, s_engine);
                    #endregion
                }
            }
            catch
            {
                // A failed write leaves the cache as the copy nulled it; it is put back from the
                // copy so GetData keeps the player's progress.
                if (m_return == null) m_return = new WipeZeroSave(WipeZero.Saves, s_engine);
            }
        }

        public void LoadData(bool a_do_not_save)
        {
            // Passing true skips the storage device entirely and starts from a default save held
            // only in memory.
            if (!a_do_not_save)
            {
                try //### Put in try/catch to allow game to continue in case of error
                {
                    // The selector is opened only while the Guide is closed; otherwise this call
                    // does nothing and PlayerSavesLoaded stays unset.
                    if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                    {
                        // The state object is only a label handed to the callback; GetDevice does
                        // not read it.
                        object logic = "GetDevice for Player One";
                        Microsoft.Xna.Framework.GamerServices.Guide.BeginShowStorageDeviceSelector(EvEngine.DefaultPlayerIndex, new AsyncCallback(GetDevice), logic);
                    }
                }
                catch { }
            }
            else
            {
                m_return = new WipeZeroSave();
                Evolv.EvGameState.EvGameScreens.EvSplashScreen.PlayerSavesLoaded = true;
            }
        }

        public void GetDevice(IAsyncResult result)
        {
            try
            {
                // Runs as the callback from LoadData; the chosen device is kept on the engine,
                // where SaveData later checks it.
                EvEngine.StorageDevice = Guide.EndShowStorageDeviceSelector(result);
                if (EvEngine.StorageDevice != null)
                {
                    if (EvEngine.StorageDevice.IsConnected && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0)
                    {
                        #region LOAD_DATA
                        using StorageContainer container = EvEngine.StorageDevice.OpenContainer(EvEngine.GameTitle);
                        string filename = Path.Combine(container.Path.ToString(), "save.xml");
                        // A missing file is treated as a first run, so a default save is cached
                        // instead.
                        if (File.Exists(filename))
                        {
                            m_return = (WipeZeroSave)(EvSettings.Load(filename, typeof(WipeZeroSave)));
                        }
                        else
                        {
                            m_return = new WipeZeroSave();
                        }
                        #endregion
                    }
                }
                else
                {
                    // With no device chosen, progress exists only as an in-memory default and
                    // SaveData will skip writing.
                    m_return = new WipeZeroSave();
                }
                Evolv.EvGameState.EvGameScreens.EvSplashScreen.PlayerSavesLoaded = true;
            }
            catch (Exception)
            {
                // Any failure while reading falls back to a default save and still raises the
                // flag, so the splash screen is not left waiting.
                m_return = new WipeZeroSave();
                Evolv.EvGameState.EvGameScreens.EvSplashScreen.PlayerSavesLoaded = true;
            }
        }        
    }
}
