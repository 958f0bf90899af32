namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Integer constants used by the auto tune wizard.
    /// </summary>
    internal static class ConstIntegerValues
    {
        public const int INT_ARRAY_INDEX_0 = 0;
        public const int INT_PERCENTAGE_100 = 100;
    }

    /// <summary>
    /// String constants used by the auto tune wizard.
    /// </summary>
    internal static class StringValues
    {
        public const string SEPERATOR_COMMA_SPACE = ", ";
        public const string EMPTY_STRING = "";
    }
}
