namespace Intel.Utilities
{
    /// <summary>
    /// Named by a using alias in the device data (HecetaInfo.cs); no member of it is called.
    /// </summary>
    public static class EnumerationHelper
    {
    }
}
