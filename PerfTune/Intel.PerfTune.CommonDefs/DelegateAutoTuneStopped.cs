/*
 * Declares the callback signature for when automatic tuning stops.
 */
namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// done_auto_tuning is nullable, so handlers must allow for no value.
    /// </summary>
    public delegate void DelegateAutoTuneStopped(bool reboot_requested, bool? done_auto_tuning);
}
