/*
 * Shows an options menu whose four entries are added in a fixed order: pad layout list at index 0,
 * rumble list at 1, music volume at 2 and FX volume at 3. The constructor sets each control from
 * the save data, or from fields on Saves when GetData is null. Update draws the labels for the
 * first two entries and changes the selected volume while the stick or d-pad is held. It applies
 * each change to the sound manager and the save right away. Pressing A writes the pad and rumble
 * choices, saves and exits. UpdateInput cycles the list entries and starts a rumble preview that
 * Update stops after one second.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EvSharedStruct;
using Evolv;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGraphics;
using EvGameState = Evolv.EvGameState;
using EvGameScreens = Evolv.EvGameState.EvGameScreens;
using EvGraphics = Evolv.EvGraphics;
using EvInput = Evolv.EvInput;

namespace WipeZero.GameScreens
{
    public class OptionsScreen:EvMenuScreen
    {
        /// <summary>
        /// Asset name of the full-screen background created in Initialize and drawn first in
        /// Display.
        /// </summary>
        private String MAIN_MENU_BACKGROUND_NAME = "BGoptions";

        /// <summary>
        /// Cast to int for MenuPositionX and MenuPositionY, giving 90 and 85.
        /// </summary>
        readonly Vector2 MENU_POSITON = new Vector2(90, 85);
        /// <summary>
        /// Label positions for "Pad config" and "Vibrations"; the two list entries have empty text,
        /// so these drawn labels are their only captions.
        /// </summary>
        readonly Vector2 PAD_CONFIG_POSITON = new Vector2(90, 100);
        readonly Vector2 RUMBLE_CONFIG_POSITON = new Vector2(90, 160);
        readonly Vector2 PAD_CONFIG_MENU_POSITON = new Vector2(320, 20);
        /// <summary>
        /// Shared by both volume entries, because SetEntryParameters gives each of them this same
        /// position.
        /// </summary>
        readonly Vector2 MUSIC_CONFIG_MENU_POSITON = new Vector2(320, 40);
        readonly Vector2 RUMBLE_CONFIG_MENU_POSITON = new Vector2(320, 20);
        readonly Vector2 STATE_BAR_POSITION = new Vector2(200, 160);
        /// <summary>
        /// Screen rectangles for the two volume bars: both are 154 by 42 pixels, with the FX bar 60
        /// pixels below the music bar.
        /// </summary>
        readonly Rectangle MUSIC_VOLUME_PIC_REC = new Rectangle(400, 250, 154, 42);
        readonly Rectangle FX_VOLUME_PIC_REC = new Rectangle(400, 310, 154, 42);

        protected EvTexture m_background_texture;

        private Game.Player m_player;
        /// <summary>
        /// Pad diagrams: the first is shown while the pad list reads "Config 1", the second
        /// otherwise.
        /// </summary>
        private EvTexture m_image_config1;
        private EvTexture m_image_config2;
        private Evolv.EvGraphics.Ev2DItems.EvProgressBar m_music_volume;
        private Evolv.EvGraphics.Ev2DItems.EvProgressBar m_fx_volume;

        public OptionsScreen(EvEngine an_engine, global::WipeZero.Game.WipeZeroSave a_saves, Game.Player a_player)
            :base("", an_engine)
        {
            m_player = a_player;
            EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> at_pad;
            // Elements are added as "Config 1" then "Config 2", so the list starts on "Config 1"
            // unless moved on below.
            at_pad = new Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>("");
            at_pad.Position = PAD_CONFIG_MENU_POSITON;
            at_pad.StateBarPosition = STATE_BAR_POSITION;
            at_pad.Text = "";
            at_pad.AddElement("Config 1");
            at_pad.AddElement("Config 2");
            at_pad.SelectedEntryColor = Color.White;
            at_pad.UnselectedEntryColor = new Color(Color.Gray, 0);

            // A saved config equal to Default moves the list to "Config 2", so "Config 2" maps to
            // Default and "Config 1" to Alternative, the same mapping the A-press branch in Update
            // writes back.
            if (WipeZero.Saves.GetData != null)
            {
                if (WipeZero.Saves.GetData.config == (int)Game.Controls.eControls.Default)
                { at_pad.NextElement(); }
            }

            // Must stay first: Update, UpdateInput and Display all cast MenuEntries[0] to this
            // list type.
            MenuEntries.Add(at_pad);

            EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> at_rumble;
            at_rumble = new Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>("");
            at_rumble.Position = RUMBLE_CONFIG_MENU_POSITON;
            at_rumble.StateBarPosition = STATE_BAR_POSITION;
            at_rumble.Text = "";
            at_rumble.AddElement("Activated");
            at_rumble.AddElement("Deactivated");
            at_rumble.SelectedEntryColor = Color.White;
            at_rumble.UnselectedEntryColor = new Color(Color.Gray, 0);
            // Saved rumble false moves the list from "Activated" to "Deactivated"; this entry must
            // stay at index 1 for the casts and index checks elsewhere.
            if (WipeZero.Saves.GetData != null)
            {
                if (!WipeZero.Saves.GetData.rumble)
                { at_rumble.NextElement(); }
            }
            MenuEntries.Add(at_rumble);

            EvGameScreens.EvMenuItems.EvMenuItem at_music = new Evolv.EvGameState.EvGameScreens.EvMenuItems.EvMenuItem("Music volume", "");
            SetEntryParameters(at_music);
            // Activating a volume entry does nothing; its value changes only through the left and
            // right input read in Update while it is selected.
            at_music.m_on_selected_event += new EventHandler<EventArgs>(OnVoid);
            MenuEntries.Add(at_music);

            EvGameScreens.EvMenuItems.EvMenuItem at_fx = new Evolv.EvGameState.EvGameScreens.EvMenuItems.EvMenuItem("FX volume", "");
            SetEntryParameters(at_fx);
            at_fx.m_on_selected_event += new EventHandler<EventArgs>(OnVoid);
            MenuEntries.Add(at_fx);

            // Both bars use the same texture asset and are set to vertical orientation.
            m_music_volume = new Evolv.EvGraphics.Ev2DItems.EvProgressBar("HUD\\barreson", m_engine.ScreenManager);
            m_fx_volume = new Evolv.EvGraphics.Ev2DItems.EvProgressBar("HUD\\barreson", m_engine.ScreenManager);

            m_music_volume.Orientation = Evolv.EvGraphics.Ev2DItems.EvProgressBar.EvProgressBarOrientation.EvVertical;
            m_fx_volume.Orientation = Evolv.EvGraphics.Ev2DItems.EvProgressBar.EvProgressBarOrientation.EvVertical;

            // With no save data loaded, the starting volumes come from fields held directly on
            // Saves.
            if (WipeZero.Saves.GetData != null)
            {
                m_music_volume.ProgressStatus = WipeZero.Saves.GetData.m_musicVolume;
                m_fx_volume.ProgressStatus = WipeZero.Saves.GetData.m_fXVolume;
            }
            else
            {
                m_music_volume.ProgressStatus = WipeZero.Saves.m_musicVolume;
                m_fx_volume.ProgressStatus = WipeZero.Saves.m_fXVolume;
            }

            // Created here but loaded in LoadContent, so both diagrams exist before any load call.
            m_image_config1 = new Evolv.EvGraphics.EvTexture("PadConfig1", base.Engine.ScreenManager);
            m_image_config2 = new Evolv.EvGraphics.EvTexture("PadConfig2", base.Engine.ScreenManager);

            MenuPositionX = (int)MENU_POSITON.X;
            MenuPositionY = (int)MENU_POSITON.Y;

            TransitionOnTime = TimeSpan.FromSeconds(0.2f);
            TitleColor = Color.DarkTurquoise;
        }
        /// <summary>
        /// Empty handler so the volume entries have a selection event that does nothing.
        /// </summary>
        protected void OnVoid(object a_sender, EventArgs an_arg)
        {
        }

        /// <summary>
        /// Styles a volume entry: gray when unselected, white when selected, font 0.7, pulsate
        /// range and speed both zero, at the shared volume position.
        /// </summary>
        private void SetEntryParameters(EvGameScreens.EvMenuItems.EvMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Gray, 0);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);
            a_menu_entry.FontSize = 0.7f;
            a_menu_entry.PulsateRange = 0.0f;
            a_menu_entry.PulsateSpeed = 0.0f;
            a_menu_entry.Position = MUSIC_CONFIG_MENU_POSITON;
        }

        public override void Initialize()
        {
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);
            base.Initialize();
        }

        public override void LoadContent()
        {
            if (m_content == null)
            {
                // Built only if the base has not already made a manager; all five assets below
                // load through it and are freed together in UnloadContent.
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }

            m_image_config1.Load(m_content);
            m_image_config2.Load(m_content);

            // The background was created in Initialize, so Initialize must run before this line.
            m_background_texture.Load(m_content);
            m_music_volume.Load(m_content);
            m_fx_volume.Load(m_content);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            if (m_content != null)
            {
                m_content.Unload();
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Milliseconds since the last rumble preview started; UpdateInput resets it to zero.
        /// </summary>
        double m_vibration_time;
        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            // Once more than 1000 ms have built up, vibration is set to zero on every later frame
            // until the next reset, so a preview lasts about one second.
            m_vibration_time += a_game_time.ElapsedGameTime.TotalMilliseconds;
            if (m_vibration_time > 1000)
            {
                EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).SetVibration(0.0f, 0.0f);
            }

            // Labels, volume changes and the A-press commit are all handled only while the screen
            // is uncovered and not exiting.
            if (a_covered_by_another_screen == false && base.IsExiting == false)
            {
                //display text
                String l_text1;
                l_text1 = "Pad config";
                // Each label is white while its entry is selected and gray otherwise.
                if (m_selected_entry == 0)
                {
                    m_engine.FontManager.DrawString(ref l_text1, PAD_CONFIG_POSITON,
                        Color.White,
                        EvGraphics.EvFontManager.EvFontAlignment.EvAlignLeft, 1, 1f);
                }
                else
                {
                    m_engine.FontManager.DrawString(ref l_text1, PAD_CONFIG_POSITON,
                        Color.Gray,
                        EvGraphics.EvFontManager.EvFontAlignment.EvAlignLeft, 1, 1f);
                }
                l_text1 = "Vibrations";
                if (m_selected_entry == 1)
                {
                    m_engine.FontManager.DrawString(ref l_text1, RUMBLE_CONFIG_POSITON,
                        Color.White,
                        EvGraphics.EvFontManager.EvFontAlignment.EvAlignLeft, 1, 1f);
                }
                else
                {
                    m_engine.FontManager.DrawString(ref l_text1, RUMBLE_CONFIG_POSITON,
                        Color.Gray,
                        EvGraphics.EvFontManager.EvFontAlignment.EvAlignLeft, 1, 1f);
                }


                if (MenuEntries[m_selected_entry] != null)
                {
                    // The volume moves by 0.01 on every frame the stick or d-pad is held, clamped
                    // to 0 to 1; holding right from 0.5 reaches 1.0 after 50 frames and then stays
                    // there.
                    if (m_selected_entry == 2)
                    {
                        if (EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).StickLeftX < 0.0f || EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).LeftPressed)
                        {
                            m_music_volume.ProgressStatus = Math.Max(m_music_volume.ProgressStatus - 0.01f, 0.0f);
                            // Music volume is applied to the "Music" category and written into the
                            // save data at once.
                            m_engine.SoundManager.SetVolume("Music", m_music_volume.ProgressStatus);
                            // GetData is never null: with no saved data it builds a default save.
                            WipeZero.Saves.GetData.m_musicVolume = m_music_volume.ProgressStatus;
                        }
                        else if (EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).StickLeftX > 0.0f || EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).RightPressed)
                        {
                            m_music_volume.ProgressStatus = Math.Min(m_music_volume.ProgressStatus + 0.01f, 1.0f);
                            m_engine.SoundManager.SetVolume("Music", m_music_volume.ProgressStatus);
                            WipeZero.Saves.GetData.m_musicVolume = m_music_volume.ProgressStatus;
                        }
                    }
                    else if (m_selected_entry == 3)
                    {
                        if (EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).StickLeftX < 0.0f || EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).LeftPressed)
                        {
                            m_fx_volume.ProgressStatus = Math.Max(m_fx_volume.ProgressStatus - 0.01f, 0.0f);
                            // FX volume goes to the "Default" category, and the "updown" cue plays
                            // on each changed frame so the new level can be heard.
                            m_engine.SoundManager.SetVolume("Default", m_fx_volume.ProgressStatus);
                            m_engine.SoundManager.Play2DCue("updown");
                            WipeZero.Saves.GetData.m_fXVolume = m_fx_volume.ProgressStatus;
                        }
                        else if (EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).StickLeftX > 0.0f || EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).RightPressed)
                        {
                            m_fx_volume.ProgressStatus = Math.Min(m_fx_volume.ProgressStatus + 0.01f, 1.0f);
                            m_engine.SoundManager.SetVolume("Default", m_fx_volume.ProgressStatus);
                            m_engine.SoundManager.Play2DCue("updown");
                            WipeZero.Saves.GetData.m_fXVolume = m_fx_volume.ProgressStatus;
                        }
                    }

                }

                // A commits the two list choices; the volumes were already written during
                // adjustment, so SaveData stores all four settings.
                if (EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).AJustPressed)
                {
                    EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> lt_arrow;
                    //pad config
                    lt_arrow = (EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>)MenuEntries[0];
                    // "Config 1" writes Alternative and "Config 2" writes Default, matching how
                    // the constructor chose the starting element.
                    if (lt_arrow.CurrentElement == "Config 1")
                    {
                        WipeZero.Saves.GetData.config = (int)Game.Controls.eControls.Alternative;
                        // With no player, only the saved config changes; otherwise the player also
                        // switches to the new control layout.
                        if (m_player != null)
                        {
                            m_player.GoToConfig((int)Game.Controls.eControls.Alternative);
                        }
                    }
                    else
                    {
                        WipeZero.Saves.GetData.config = (int)Game.Controls.eControls.Default;
                        if (m_player != null)
                        {
                            m_player.GoToConfig((int)Game.Controls.eControls.Default);
                        }
                    }

                    //vibration
                    lt_arrow = (EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>)MenuEntries[1];
                    // The rumble flag is true only while the list reads "Activated".
                    if (lt_arrow.CurrentElement == "Activated")
                    {
                        WipeZero.Saves.GetData.rumble = true;
                    }
                    else
                    {
                        WipeZero.Saves.GetData.rumble = false;
                    }

                    base.Engine.SoundManager.Play2DCue("confirm");
                    WipeZero.Saves.SaveData();

                    // Fades out and leaves the screen after saving.
                    ScreenManager.StartFadeTransitionScreen(1.0f);
                    ExitScreen();
                }
            }
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);
            base.QuitDemoIfTimeOut(a_game_time);
        }

        /// <summary>
        /// Left and right are handled here before the base input handling runs.
        /// </summary>
        public override void UpdateInput(EvGameState.EvGameScreenInputState an_input_state)
        {
            if (an_input_state.MenuRight == true)
            {
                // Only the two list entries react: right moves to the next element and plays the
                // "updown" cue.
                if (MenuEntries[m_selected_entry] is Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>)
                {
                    Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> lt_arrow;
                    lt_arrow = MenuEntries[m_selected_entry] as Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>;
                    lt_arrow.NextElement();
                    base.Engine.SoundManager.Play2DCue("updown");
                }
                // When the rumble entry is selected and its Text reads "Deactivated",
                // full-strength vibration starts and the timer resets, so Update stops it after
                // about 1000 ms.
                if ((m_selected_entry == 1) && (MenuEntries[m_selected_entry].Text == "Deactivated"))
                {
                    EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).SetVibration(1.0f, 1.0f);
                    m_vibration_time = 0;
                }
            }
            else if (an_input_state.MenuLeft == true)
            {
                // Left moves a list entry to its previous element, with the same cue and rumble
                // preview as right.
                if (MenuEntries[m_selected_entry] is Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>)
                {
                    Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> lt_arrow;
                    lt_arrow = MenuEntries[m_selected_entry] as Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>;
                    lt_arrow.PreviousElement();
                    base.Engine.SoundManager.Play2DCue("updown");
                }
                if ((m_selected_entry == 1) && (MenuEntries[m_selected_entry].Text == "Deactivated"))
                {
                    EvInput.EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).SetVibration(1.0f, 1.0f);
                    m_vibration_time = 0;
                }
            }
            base.UpdateInput(an_input_state);
        }

        /// <summary>
        /// Display runs only while the screen is not exiting, and before base.Draw, so the menu
        /// entries are drawn on top.
        /// </summary>
        public override void Draw(GameTime a_game_time)
        {
            if (base.IsExiting == false)
            { Display(); }
            base.Draw(a_game_time);
        }
        private void Display()
        {
            m_background_texture.RenderOnScreen(Microsoft.Xna.Framework.Point.Zero);

            Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string> lt_arrow;
            lt_arrow = (Evolv.EvGameState.EvGameScreens.EvMenuItems.EvArrowListMenuEntry<string>)MenuEntries[0];
            // The diagram follows the list's current element straight away, before A commits the
            // choice.
            if (lt_arrow.CurrentElement == "Config 1")
            {
                m_image_config1.RenderOnScreen(new Microsoft.Xna.Framework.Point(600, 220));
            }
            else
            {
                m_image_config2.RenderOnScreen(new Microsoft.Xna.Framework.Point(600, 220));
            }

            // Each bar is drawn in its fixed rectangle, with its ProgressStatus taken from the
            // current volume.
            m_music_volume.RenderOnScreen(MUSIC_VOLUME_PIC_REC, new Color(Color.White, 1.0f), SpriteBlendMode.None);
            m_fx_volume.RenderOnScreen(FX_VOLUME_PIC_REC, new Color(Color.White, 1.0f), SpriteBlendMode.None);
        }
    }
}
