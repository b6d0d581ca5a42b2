/*
 * Pairs a local-mode instance service provider with an untyped return, giving the
 * provider-returning run delegate a concrete result type.
 */
using PriroTia.Chorus.Interoperation.LocalMode;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal class InternalReturnWithInstanceServiceProvider: ReturnWithInstanceServiceProvider<object>
    {
        internal InternalReturnWithInstanceServiceProvider(LocalModeInstanceServiceProvider instanceServiceProvider, object instanceReturn)
            :base(instanceServiceProvider, instanceReturn)
        {
        }
    }
}
