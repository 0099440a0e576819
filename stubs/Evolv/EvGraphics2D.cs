// Stand-in for the Evolv engine's 2D drawing: textures (blank placeholders, nothing drawn), the
// text renderer (one sprite font) and progress bars (a plain filled rectangle).
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Evolv.EvGameState;

namespace Evolv.EvGraphics
{
    /// <summary>A 2D picture; the art is missing, so it is a blank placeholder that draws nothing.</summary>
    public class EvTexture
    {
        protected readonly EvScreenManager m_screen_manager;
        protected readonly string m_asset_name;

        public EvTexture(string an_asset_name, EvScreenManager a_screen_manager)
        {
            m_asset_name = an_asset_name;
            m_screen_manager = a_screen_manager;
        }

        public void Load(ContentManager a_content)
        {
        }

        public virtual void RenderOnScreen(Point a_top_left)
        {
        }
    }

    /// <summary>Queues text drawn with the game's sprite font at the end of the frame.</summary>
    public class EvFontManager
    {
        public enum EvFontAlignment
        {
            Left = 0,
            LEFT = Left,
            EvFontAlignLeft = Left,
            EvAlignLeft = Left,
            EvFontAlignDefault = Left,
            Center,
            CENTER = Center,
            TopCenter,
            RIGHT,
            UP_RIGHT = RIGHT,
        }

        private readonly EvScreenManager m_screen_manager;
        private SpriteFont m_font;

        public EvFontManager(EvScreenManager a_screen_manager)
        {
            m_screen_manager = a_screen_manager;
        }

        internal void Load(ContentManager a_content)
        {
            m_font = a_content.Load<SpriteFont>(Path.Combine(EvSharedStruct.EvDirectories.ContentDirectory, "Fonts/EvFont"));
        }

        /// <summary>Height of a line of text at scale 1.</summary>
        internal float LineSpacing { get { return m_font != null ? m_font.LineSpacing : 32; } }

        public void DrawString(ref string a_text, Vector2 a_position)
        {
            DrawString(ref a_text, a_position, EvGameScreen.FONT_COLOR, EvFontAlignment.Left);
        }

        public void DrawString(ref string a_text, Vector2 a_position, int a_font, float a_scale = 1f)
        {
            DrawString(ref a_text, a_position, EvGameScreen.FONT_COLOR, EvFontAlignment.Left, a_font, a_scale);
        }

        public void DrawString(ref string a_text, Vector2 a_position, EvFontAlignment an_alignment, float a_scale = 1f)
        {
            DrawString(ref a_text, a_position, EvGameScreen.FONT_COLOR, an_alignment, 0, a_scale);
        }

        /// <summary>Both font indices draw with the one font.</summary>
        public void DrawString(ref string a_text, Vector2 a_position, Color a_color, EvFontAlignment an_alignment, int a_font = 0, float a_scale = 1f)
        {
            if (m_font == null || string.IsNullOrEmpty(a_text))
                return;
            string l_text = a_text;
            Vector2 l_size = m_font.MeasureString(l_text) * a_scale;
            Vector2 l_at = a_position;
            switch (an_alignment)
            {
                case EvFontAlignment.Center: l_at -= l_size / 2; break;
                case EvFontAlignment.TopCenter: l_at.X -= l_size.X / 2; break;
                case EvFontAlignment.RIGHT: l_at.X -= l_size.X; break;
            }
            SpriteFont l_font = m_font;
            m_screen_manager.Queue(b => b.DrawString(l_font, l_text, l_at, a_color, 0, Vector2.Zero, a_scale, SpriteEffects.None, 0), true);
        }

        /// <summary>A button icon followed by text; the icon is drawn when there is one.</summary>
        public void DrawString(Texture2D an_icon, float an_icon_scale, ref string a_text, Vector2 a_position, Color a_color, EvFontAlignment an_alignment, float a_scale)
        {
            Vector2 l_text_position = a_position;
            if (an_icon != null)
            {
                m_screen_manager.Queue(b => b.Draw(an_icon, a_position, null, a_color, 0, Vector2.Zero, an_icon_scale, SpriteEffects.None, 0));
                l_text_position.X += an_icon.Width * an_icon_scale + 8;
            }
            DrawString(ref a_text, l_text_position, a_color, an_alignment, 0, a_scale);
        }

        public Vector2 MeasureSecondFontString(string a_text)
        {
            return m_font != null ? m_font.MeasureString(a_text) : Vector2.Zero;
        }
    }
}

namespace Evolv.EvGraphics.Ev2DItems
{
    /// <summary>A gauge: its picture is a blank placeholder, so the filled part is a plain rectangle.</summary>
    public class EvProgressBar : EvTexture
    {
        public enum EvProgressBarOrientation
        {
            HORIZONTAL,
            Vertical,
            EvVertical = Vertical,
        }

        private static readonly Point NATIVE_SIZE = new Point(200, 24);

        public EvProgressBar(string an_asset_name, EvScreenManager a_screen_manager)
            : base(an_asset_name, a_screen_manager)
        {
        }

        public EvProgressBarOrientation Orientation { get; set; }

        public float ProgressStatus { get; set; }

        public override void RenderOnScreen(Point a_top_left)
        {
            Point l_size = Orientation == EvProgressBarOrientation.HORIZONTAL ? NATIVE_SIZE : new Point(NATIVE_SIZE.Y, NATIVE_SIZE.X);
            RenderOnScreen(new Rectangle(a_top_left, l_size), Color.White, Microsoft.Xna.Framework.Graphics.SpriteBlendMode.None);
        }

        /// <summary>Fills ProgressStatus (0..1) of the rectangle: from the left, or from the bottom when vertical.</summary>
        public void RenderOnScreen(Rectangle a_destination, Color a_tint, Microsoft.Xna.Framework.Graphics.SpriteBlendMode a_blend_mode)
        {
            float l_status = MathHelper.Clamp(ProgressStatus, 0, 1);
            Rectangle l_filled = a_destination;
            if (Orientation == EvProgressBarOrientation.HORIZONTAL)
            {
                l_filled.Width = (int)(a_destination.Width * l_status);
            }
            else
            {
                l_filled.Height = (int)(a_destination.Height * l_status);
                l_filled.Y = a_destination.Bottom - l_filled.Height;
            }
            m_screen_manager.DrawRectangle(l_filled, a_tint);
        }
    }
}
