using Microsoft.Xna.Framework;

namespace Evolv.EvHelpers
{
    /// <summary>
    /// Screen positions (1280x720) shared by the menus.
    /// </summary>
    public static class EvPositionHelper
    {
        /// <summary>Where the high score screen's left stick hints are written.</summary>
        public static Vector2 m_menu_L_stick_left_right_messages_pos = new Vector2(200, 650);
        public static Vector2 m_menu_L_stick_up_down_messages_pos = new Vector2(700, 650);
    }
}
