/*
 * Wraps a subscriber that takes one argument and returns nothing. Both fire paths cast the
 * possibly converted parameter to TParameter, call the handler and return null, so CheckFinished
 * always sees null. No return converter is passed to the base.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
	class SubscriberFirerWithParameter<TParameter> : SubscriberFirer
    {
        public SubscriberFirerWithParameter(Subscriber<TParameter> handler
            , SubscriberParameterTypeConverterBehavior parameterTypeConverter
            , SubscriberExceptionToleranceBehavior exceptionTolerance
            , SubscriberDealingResultCheckHelperBehavior dealingResult)
            : base(parameterTypeConverter, null, exceptionTolerance, dealingResult)
        {
            this.handler = handler;
            FirerType = SubscriberFirerType.SubscriberFirerWithParameter;
        }
        Subscriber<TParameter> handler;

        protected override object InternalFire(object parameter)
        {
            // The cast throws InvalidCastException when the parameter is not a TParameter, which
            // the base handles like any subscriber exception.
            handler((TParameter)parameter);
            return null;
        }

        protected override object InternalFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider)
        {
            // The provider is ignored, so this path behaves just as InternalFire does.
            handler((TParameter)parameter);
            return null;
        }
    }
}
