namespace Intel.SELRITIA.Sensors
{
    /// <summary>
    /// Interface for a sensor that can be connected and disconnected.
    /// </summary>
    public interface ISensor
    {
        /// <summary>
        /// Connects the sensor.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects the sensor.
        /// </summary>
        void Disconnect();
    }
}
