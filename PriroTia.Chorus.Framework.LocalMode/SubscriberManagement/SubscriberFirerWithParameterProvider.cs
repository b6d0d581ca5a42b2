/*
 * Wraps a subscriber that takes an argument and a service provider and returns nothing. Only the
 * provider path can run it. The plain path throws MethodAccessException, which, under exception
 * tolerance, the base records as an ordinary error. Its return value is always null.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using System;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    class SubscriberFirerWithParameterProvider<TParameter> : SubscriberFirer
    {
        public SubscriberFirerWithParameterProvider(SubscriberWithProvider<TParameter> handler
            , SubscriberParameterTypeConverterBehavior parameterTypeConverter
            , SubscriberExceptionToleranceBehavior exceptionTolerance
            , SubscriberDealingResultCheckHelperBehavior dealingResult)
            : base( parameterTypeConverter, null, exceptionTolerance, dealingResult)
        {
            this.handler = handler;
            FirerType = SubscriberFirerType.SubscriberFirerWithParameterProvider;
        }
        SubscriberWithProvider<TParameter> handler;

        protected override object InternalFire(object parameter)
        {
            // There is no provider to give the handler on this path, so it refuses to run.
            throw new MethodAccessException(Resources.ExceptionText_Internal_FireSubscriberWithoutProvider);
        }

        protected override object InternalFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider)
        {
            // The provider from FireWithProvider is passed straight to the handler. The result is
            // null because the delegate returns nothing.
            handler((TParameter)parameter, provider);
            return null;
        }
    }
}
