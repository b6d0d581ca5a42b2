/*
 * Declares the delegate that runs one subscriber with a parameter, returning its result and able
 * to report completion through the ref finished flag.
 */
using PriroTia.Chorus.Framework.LocalMode.SubscriberManagement;
using PriroTia.Chorus.InteroperationBaseline;
using CoreFramework = PriroTia.Chorus.FrameworkBaseline;
using CoreInterop = PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    internal delegate object RunSingleSubscriber(SubscriberDescriber subscriber, object parameter, ref bool finished);
}
