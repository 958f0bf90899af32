namespace Intel.PlatformDetection
{
    /// <summary>The processors the server tells apart by codename.</summary>
    public enum ProcessorType
    {
        Unknown,
        Bloomfield,
        Clarksfield,
        Gulftown,
        Clarkdale
    }

    /// <summary>The kind of platform the server runs on.</summary>
    public enum Platform
    {
        Unknown,
        Desktop,
        Mobile,
        PHI
    }

    /// <summary>
    /// What processor and platform the server runs on.
    /// </summary>
    public interface IPlatformDetection
    {
        ProcessorType GetProcessorType();
        Platform GetPlatformType();
    }
}
