/*
 * Declares the two untyped run delegates that executors call: one returns an object, the other a
 * result with an instance service provider.
 */
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal delegate object RunWithoutInstanceServiceProvider(object parameter, PublisherDescriber publisherDescriber);
    internal delegate InternalReturnWithInstanceServiceProvider RunWithInstanceServiceProvider(object parameter, PublisherDescriber publisherDescriber);
}
