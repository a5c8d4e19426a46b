namespace DorvaVex
{
    /// <summary>
    /// The trace levels, rising in this order: error is always shown, the others are written when
    /// CommonGlobals.DebugLevel is above the level before them.
    /// </summary>
    public class Debug
    {
        public const short debug_error = 1;
        public const short debug_info = 2;
        public const short debug_warning = 3;
        public const short debug_custom_trace = 4;
    }
}
