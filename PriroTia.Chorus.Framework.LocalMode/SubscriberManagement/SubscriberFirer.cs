/*
 * Base for wrappers around subscriber delegates. A fire converts the parameter if a converter is
 * set, calls the subclass's InternalFire or InternalFireWithProvider, then converts the result if
 * a return converter is set. It then asks dealingResult whether the sequence is finished. Without
 * ExceptionTolerance, any exception propagates to the caller. With it, the exception is caught,
 * stored in Exception, passed to ExceptionNotify if set, and reported through the error flag with
 * a null return.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using System;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    abstract class SubscriberFirer
    {
        /// <summary>
        /// Subclasses whose delegates return nothing pass null for returnTypeConverter, so their
        /// results are not converted.
        /// </summary>
        protected SubscriberFirer(SubscriberParameterTypeConverterBehavior parameterTypeConverter,
            SubscriberReturnTypeConverterBehavior returnTypeConverter,
            SubscriberExceptionToleranceBehavior exceptionTolerance,
            SubscriberDealingResultCheckHelperBehavior dealingResult)
        {
            ParameterTypeConverter = parameterTypeConverter;
            ReturnTypeConverter = returnTypeConverter;
            ExceptionTolerance = exceptionTolerance;
            this.dealingResult = dealingResult;
        }
        /// <summary>
        /// Consulted after every successful fire, so it must be set.
        /// </summary>
        SubscriberDealingResultCheckHelperBehavior dealingResult;

        protected abstract object InternalFire(object parameter);
        protected abstract object InternalFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider);

        SubscriberParameterTypeConverterBehavior ParameterTypeConverter
        {get;set;}
        SubscriberReturnTypeConverterBehavior ReturnTypeConverter
        {get;set;}
        protected SubscriberExceptionToleranceBehavior ExceptionTolerance { get; private set; }

        /// <summary>
        /// Holds the last caught exception. This class never clears it, so a later successful fire
        /// leaves it unchanged.
        /// </summary>
        public System.Exception Exception
        {
            get;
            private set;
        }

        public object Fire(object parameter, ref bool finished, ref bool error)
        {
            object returnValue;
            if (ExceptionTolerance == null)
            {
                returnValue = ExceptionableFire(parameter);
                // finished is sticky: once a caller passes true, it stays true and CheckFinished
                // is not called. With false, the result decides.
                finished = finished ? true : dealingResult.CheckFinished(returnValue);
            }
            else
            {
                try
                {
                    returnValue = ExceptionableFire(parameter);
                    finished = finished ? true : dealingResult.CheckFinished(returnValue);
                }
                catch (Exception ex)
                {
                    // The converters run inside this try, so their exceptions are caught too.
                    Exception = ex;
                    if (ExceptionTolerance.ExceptionNotify != null)
                        ExceptionTolerance.ExceptionNotify(ex);
                    returnValue = null;
                    // error is only ever set to true here, never reset, so the caller decides its
                    // starting value.
                    error = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Same flow as Fire, but routes through the provider-taking path, which is the only one
        /// that works for provider subscribers.
        /// </summary>
        public object FireWithProvider(object parameter, LocalModeInstanceServiceProvider provider, ref bool finished, ref bool error)
        {
            object returnValue;
            if (ExceptionTolerance == null)
            {
                returnValue = ExceptionableFireWithProvider(parameter, provider);
                finished = finished ? true : dealingResult.CheckFinished(returnValue);
            }
            else
            {
                try
                {
                    returnValue = ExceptionableFireWithProvider(parameter, provider);
                    finished = finished ? true : dealingResult.CheckFinished(returnValue);
                }
                catch (Exception ex)
                {
                    Exception = ex;
                    if (ExceptionTolerance.ExceptionNotify != null)
                        ExceptionTolerance.ExceptionNotify(ex);
                    returnValue = null;
                    error = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The parameter is converted before the call and the result after it. A converter that
        /// throws is treated like a throwing subscriber.
        /// </summary>
        object ExceptionableFire(object parameter)
        {
            object result;
            if (ParameterTypeConverter == null)
                result = InternalFire(parameter);
            else
                result = InternalFire(ParameterTypeConverter.Convert(parameter));

            if (ReturnTypeConverter == null)
                return result;
            else
                return ReturnTypeConverter.Convert(result);
        }

        object ExceptionableFireWithProvider(object parameter, LocalModeInstanceServiceProvider provider)
        {
            object result;
            if (ParameterTypeConverter == null)
                result = InternalFireWithProvider(parameter, provider);
            else
                result = InternalFireWithProvider(ParameterTypeConverter.Convert(parameter), provider);

            if (ReturnTypeConverter == null)
                return result;
            else
                return ReturnTypeConverter.Convert(result);
        }

        /// <summary>
        /// Set by each subclass in its constructor, so callers can tell which kind of delegate is
        /// wrapped.
        /// </summary>
        public SubscriberFirerType FirerType
        { get; protected set; }
    }
}
