// Stand-in for the Evolv engine's menus: menu entries, the plain menu screen and the roulette menu.
// Entry pictures are blank placeholders: a roulette entry's plate is drawn as a plain rectangle.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGraphics;

namespace Evolv.EvGameState.EvGameScreens.EvMenuItems
{
    public class EvMenuItem
    {
        public event EventHandler<EventArgs> m_on_selected_event;

        public EvMenuItem(string a_text, string a_description)
        {
            Text = a_text;
            Description = a_description;
        }

        public string Text { get; set; }
        public string Description;
        /// <summary>
        /// Offset of the entry in the menu's column: X from the menu's left edge, Y as extra space
        /// above the entry (the entries below move down with it).
        /// </summary>
        public Vector2 Position { get; set; }
        public Color SelectedEntryColor { get; set; } = Color.White;
        public Color UnselectedEntryColor { get; set; } = Color.Gray;
        public Color StateBarColor { get; set; } = Color.White;
        public float StateBarFontSize { get; set; } = 1f;
        public Vector2 StateBarPosition { get; set; }
        public float FontSize { get; set; } = 1f;
        public float PulsateRange { get; set; }
        public float PulsateSpeed { get; set; }

        /// <summary>The text drawn for the entry.</summary>
        internal virtual string DisplayText { get { return Text; } }

        internal void OnSelectEntry()
        {
            if (m_on_selected_event != null)
                m_on_selected_event(this, EventArgs.Empty);
        }
    }

    public class EvRouletteMenuItem : EvMenuItem
    {
        public EvRouletteMenuItem(string a_text, string a_description, string a_background_texture)
            : base(a_text, a_description)
        {
            BackgroundTexture = a_background_texture;
        }

        public string BackgroundTexture;
        public float YSpaceBetweenEntries { get; set; }
        public float BackgroundInflateFactor { get; set; }
        public Point BackgroundOffset { get; set; }
    }

    /// <summary>An entry whose value is picked among a list with left and right.</summary>
    public class EvArrowListMenuEntry<T> : EvMenuItem
    {
        private readonly List<T> m_elements = new List<T>();
        private int m_current;

        public EvArrowListMenuEntry(string a_text)
            : base(a_text, "")
        {
        }

        public void AddElement(T an_element)
        {
            m_elements.Add(an_element);
        }

        public void NextElement()
        {
            m_current = (m_current + 1) % m_elements.Count;
        }

        public void PreviousElement()
        {
            m_current = (m_current + m_elements.Count - 1) % m_elements.Count;
        }

        public T CurrentElement { get { return m_elements[m_current]; } }

        internal override string DisplayText { get { return Text + "< " + CurrentElement + " >"; } }
    }
}

namespace Evolv.EvGameState.EvGameScreens.EvMenuScreens
{
    /// <summary>
    /// A list of entries: up and down select, A fires the entry's event, B calls OnCancel.
    /// </summary>
    public class EvMenuScreen : EvGameScreen
    {
        protected int m_selected_entry;
        private readonly List<EvMenuItem> m_menu_entries = new List<EvMenuItem>();
        private TimeSpan m_time;

        public EvMenuScreen(string a_title, EvEngine an_engine)
        {
            MenuTitle = a_title;
            m_engine = an_engine;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public List<EvMenuItem> MenuEntries { get { return m_menu_entries; } }

        public int MenuPositionX { get; set; } = 100;
        public int MenuPositionY { get; set; } = 150;
        public int MenuTitlePositionX { get; set; } = EvEngine.SCREEN_WIDTH / 2;
        public string MenuTitle { get; set; }
        public Color TitleColor { get; set; } = FONT_COLOR;

        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>Asks whether to quit; accepting ends the game.</summary>
        public virtual void OnQuitGameConfirmationMsg(object a_sender, EventArgs an_args)
        {
            EvMsgBox l_box = new EvMsgBox("Are you sure you want to quit the game?");
            l_box.m_accepted_event += (s, e) => ScreenManager.Game.Exit();
            ScreenManager.AddScreen(l_box);
        }

        public override void UpdateInput(EvGameScreenInputState an_input_state)
        {
            if (m_menu_entries.Count > 0)
            {
                if (an_input_state.MenuUp)
                    m_selected_entry = (m_selected_entry + m_menu_entries.Count - 1) % m_menu_entries.Count;
                else if (an_input_state.MenuDown)
                    m_selected_entry = (m_selected_entry + 1) % m_menu_entries.Count;
            }
            if (an_input_state.MenuSelect && m_selected_entry < m_menu_entries.Count)
                m_menu_entries[m_selected_entry].OnSelectEntry();
            else if (an_input_state.MenuCancel)
                OnCancel();
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            m_time += a_game_time.ElapsedGameTime;
        }

        public override void Draw(GameTime a_game_time)
        {
            DrawTitle();
            Vector2 l_position = new Vector2(MenuPositionX, MenuPositionY);
            for (int i = 0; i < m_menu_entries.Count; i++)
            {
                EvMenuItem l_entry = m_menu_entries[i];
                bool l_selected = i == m_selected_entry;
                l_position.Y += l_entry.Position.Y;
                Vector2 l_at = new Vector2(l_position.X + l_entry.Position.X, l_position.Y);
                float l_scale = l_entry.FontSize;
                if (l_selected)
                    l_scale *= 1 + l_entry.PulsateRange * (float)Math.Sin(m_time.TotalSeconds * l_entry.PulsateSpeed);
                DrawEntryText(l_entry, l_at, l_selected, l_scale);
                l_position.Y += ScreenManager.FontManager.LineSpacing * l_entry.FontSize;
            }
            DrawStateBar();
        }

        internal void DrawTitle()
        {
            if (!string.IsNullOrEmpty(MenuTitle))
            {
                string l_title = MenuTitle;
                ScreenManager.FontManager.DrawString(ref l_title, new Vector2(MenuTitlePositionX, 60), new Color(TitleColor, TransitionAlpha), EvFontManager.EvFontAlignment.TopCenter, 0, 1.2f);
            }
        }

        internal void DrawEntryText(EvMenuItem an_entry, Vector2 a_position, bool a_selected, float a_scale)
        {
            string l_text = an_entry.DisplayText;
            Color l_color = a_selected ? an_entry.SelectedEntryColor : an_entry.UnselectedEntryColor;
            ScreenManager.FontManager.DrawString(ref l_text, a_position, new Color(l_color, TransitionAlpha), EvFontManager.EvFontAlignment.Left, 0, a_scale);
        }

        internal void DrawStateBar()
        {
            if (m_selected_entry < m_menu_entries.Count && !string.IsNullOrEmpty(m_menu_entries[m_selected_entry].Description))
            {
                EvMenuItem l_entry = m_menu_entries[m_selected_entry];
                ScreenManager.FontManager.DrawString(ref l_entry.Description, l_entry.StateBarPosition, new Color(l_entry.StateBarColor, TransitionAlpha), EvFontManager.EvFontAlignment.Left, 0, l_entry.StateBarFontSize);
            }
        }
    }

    /// <summary>
    /// A vertical wheel: the selected entry sits at the menu position, pushed out by
    /// SelectedEntryPad and marked by the cursor, with HalfMaxEntries entries above and below.
    /// </summary>
    public class EvRouletteMenu : EvMenuScreen
    {
        private readonly string m_selection_texture;

        public EvRouletteMenu(string a_title, string a_selection_texture, EvEngine an_engine)
            : base(a_title, an_engine)
        {
            m_selection_texture = a_selection_texture;
        }

        public int SelectedEntryIndex
        {
            get { return m_selected_entry; }
            set { m_selected_entry = value; }
        }

        public Point BackgroundSize { get; set; } = new Point(400, 48);
        public int SelectedEntryPad { get; set; }
        public int HalfMaxEntries { get; set; } = 7;
        public float MaxTransitionTime { get; set; }
        public Point SelectionTextureOffset { get; set; }

        public override void Draw(GameTime a_game_time)
        {
            DrawTitle();
            float l_row = ScreenManager.FontManager.LineSpacing;
            for (int d = -HalfMaxEntries; d <= HalfMaxEntries; d++)
            {
                int i = m_selected_entry + d;
                if (i < 0 || i >= MenuEntries.Count)
                    continue;
                EvRouletteMenuItem l_entry = MenuEntries[i] as EvRouletteMenuItem;
                float l_space = l_entry != null ? l_entry.YSpaceBetweenEntries : 0;
                float l_scale = MenuEntries[i].FontSize * (d == 0 ? 1f : 0.8f);
                Vector2 l_at = new Vector2(MenuPositionX + (d == 0 ? SelectedEntryPad / 4 : 0), MenuPositionY + d * (l_row * 0.8f + l_space));
                // The plate behind the entry: light under the others, dark under the cursor.
                Rectangle l_plate = new Rectangle((int)l_at.X - 10, (int)l_at.Y, 420, (int)(l_row * l_scale));
                if (l_entry != null)
                {
                    l_plate.Offset(l_entry.BackgroundOffset.X, 0);
                    l_plate.Inflate((int)(l_plate.Width * l_entry.BackgroundInflateFactor), 0);
                }
                ScreenManager.DrawRectangle(l_plate, d == 0 ? new Color(30, 30, 50, (int)TransitionAlpha) : new Color(190, 190, 200, (int)(TransitionAlpha * 0.85f)));
                DrawEntryText(MenuEntries[i], l_at, d == 0, l_scale);
            }
            DrawStateBar();
        }
    }
}
