/*
 * Lists the four subscriber firer kinds: parameter only, with return, with provider, or with both.
 */
namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    internal enum SubscriberFirerType
    {
        SubscriberFirerWithParameter,
        SubscriberFirerWithParameterReturn,
        SubscriberFirerWithParameterProvider,
        SubscriberFirerWithParameterReturnProvider
    }
}
