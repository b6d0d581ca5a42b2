/*
 * Delegate that maps a message name and a createNew flag to a Sequencer.
 */
namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    internal delegate Sequencer SequenceMatchHandler(string messageName, bool createNew);
}
