/*
 * Wraps a subscriber that takes an argument and a service provider and returns a value. Only
 * FireWithProvider can run it. The plain path throws MethodAccessException, which, under exception
 * tolerance, the base records as an error with a null return. A successful result goes through the
 * return converter and CheckFinished like any other.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using System;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    class SubscriberFirerWithParameterReturnProvider<TParameter, TReturn> : SubscriberFirer
    {
        public SubscriberFirerWithParameterReturnProvider(SubscriberWithProvider<TParameter, TReturn> handler
            , SubscriberParameterTypeConverterBehavior parameterTypeConverter
            , SubscriberReturnTypeConverterBehavior returnTypeConverter
            , SubscriberExceptionToleranceBehavior exceptionTolerance
            , SubscriberDealingResultCheckHelperBehavior dealingResult)
            : base(parameterTypeConverter, returnTypeConverter, exceptionTolerance, dealingResult)
        {
            this.handler = handler;
            FirerType = SubscriberFirerType.SubscriberFirerWithParameterReturnProvider;
        }
        SubscriberWithProvider<TParameter, TReturn> handler;

        protected override object InternalFire(object parameter)
        {
            // Without a provider the handler cannot be called, so this path always throws.
            throw new MethodAccessException(Resources.ExceptionText_Internal_FireSubscriberWithoutProvider);
        }

        protected override object InternalFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider)
        {
            // Both the cast parameter and the provider reach the handler, and its result flows
            // back to the base for conversion.
            return handler((TParameter)parameter, provider);
        }
    }
}
