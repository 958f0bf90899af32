namespace Intel.PerfTune.DeviceData.Fans
{
    /// <summary>
    /// Registers and bit fields of the Heceta fan/thermal chip used by its monitors and settings.
    /// </summary>
    public enum HecetaSmbusRegisters : byte
    {
        RemoteZone1Temp = 0x25,             // Current temperature zone 1 25h; zones 2 and 3 follow
        Fan1TachLower = 0x28,               // FAN-Tach 1 LSB 28h, MSB 29h; tachs 2 to 4 follow
        Fan1AMCControlRegister = 0x30,      // PWM 1 current duty cycle 30h (Andigilog AMC); PWM 2 and 3 follow
        FanControl1Configuration1 = 0x5C,   // PWM 1 configuration 5Ch; PWM 2 and 3 follow
        OPERATING_MODE_DATA_BIT_MASK = 0xE0,          // D[7-5]: the PWM's behaviour (auto by zone, full, off, manual)
        OPERATING_MODE_DATA_BIT_D3_MASK = 0x08,       // D3: the zone 4 / alternate flag
        OPERATING_MODE_DATA_BIT_MODE_AUTO_PWM = 0xC0  // "110": auto, fastest speed of all zones
    }

    public enum HecetaSmbusZoneRegisters : byte
    {
        MAXIMUM_NUMBER_OF_ZONES_SUPPORTED = 3       // zones 1 to 3 at RemoteZone1Temp; zone 4 (PECI) at 33h
    }
}
