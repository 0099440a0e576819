namespace WipeZero.Game
{
    /// <summary>
    /// Pad layouts as stored in the save's config: Alternative is "Config 1" (layout 1, the
    /// default config = 1 of a new save), Default is "Config 2" (layout 2).
    /// </summary>
    public static class Controls
    {
        public enum eControls
        {
            Default = 0,
            Alternative = 1
        }
    }
}
