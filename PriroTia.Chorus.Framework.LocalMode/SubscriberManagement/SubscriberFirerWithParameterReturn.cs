/*
 * Wraps a subscriber that takes an argument and returns a value. The handler's result is returned
 * to the base, which runs it through the return converter, if any, and then through CheckFinished.
 * Unlike the void wrappers, its return value can end the sequence.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
	class SubscriberFirerWithParameterReturn<TParameter, TReturn> : SubscriberFirer
    {
        public SubscriberFirerWithParameterReturn(Subscriber<TParameter, TReturn> handler
            , SubscriberParameterTypeConverterBehavior parameterTypeConverter
            , SubscriberReturnTypeConverterBehavior returnTypeConverter
            , SubscriberExceptionToleranceBehavior exceptionTolerance
            , SubscriberDealingResultCheckHelperBehavior dealingResult)
            : base(parameterTypeConverter, returnTypeConverter, exceptionTolerance, dealingResult)
        {
            this.handler = handler;
            FirerType = SubscriberFirerType.SubscriberFirerWithParameterReturn;
        }
        Subscriber<TParameter, TReturn> handler;

        protected override object InternalFire(object parameter)
        {
            // Boxed as object, so the return converter and CheckFinished receive the handler's
            // result.
            return handler((TParameter)parameter);
        }

        protected override object InternalFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider)
        {
            // The provider is ignored, so both fire paths give the same result.
            return handler((TParameter)parameter);
        }
                
    }
}
