/*
 * Three-state check result: enabled, disabled, or not yet known.
 */
namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    internal enum CheckStatus
    {
        Enable,
        Disable,
        Unknown
    }
}
