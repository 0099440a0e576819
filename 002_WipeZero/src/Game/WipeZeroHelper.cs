namespace WipeZero.Game
{
    /// <summary>
    /// Tuning shared by the cars: the strength of the track's gravity and the scale of the steering
    /// force.
    /// </summary>
    public static class WipeZeroHelper
    {
        /// <summary>
        /// Pull towards the track (units per second squared) along the track's down; the hover force
        /// balances it at the hover height. A car dropped 50 units above the track lands within the
        /// 1.5 s it stays blocked after a respawn.
        /// </summary>
        public static float m_gravity_coefficient = 40.0f;

        /// <summary>
        /// Steering forces are scaled by k / (k - 1), so k must not be 1; 1.002 gives 501, which turns
        /// the cars (42000 to 62000 in mass) at up to about 1.3 radians a second.
        /// </summary>
        public static float m_force_coefficient = 1.002f;
    }
}
