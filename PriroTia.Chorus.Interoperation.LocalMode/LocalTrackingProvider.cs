using System;
using System.Collections.Generic;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Tracking provider used by LocalModeInstanceServiceProvider.
    /// </summary>
    public class LocalTrackingProvider : TrackingProvider<LocalTrackingItem>
    {
        /// <summary>
        /// Initialize a tracking provider with item list, publisher behaviors, parameter/return type, parameter/returned object, entry time and exit time provided.
        /// </summary>
        /// <param name="items">List of tracking items to include in the report.</param>
        /// <param name="publisherBehaviors">Behaviors of the publisher.</param>
        /// <param name="parameterType">Type of parameter to include in the report.</param>
        /// <param name="returnType">Type of returned value to include in the report.</param>
        /// <param name="parameter">Parameter to include in the report.</param>
        /// <param name="returnValue">Returned value to include in the report.</param>
        /// <param name="entryTime">Entry time of the publisher to include in the report.</param>
        /// <param name="exitTime">Exit time of the publisher to include in the report.</param>
        public LocalTrackingProvider(IList<LocalTrackingItem> items, PublisherBehaviorCollection publisherBehaviors, Type parameterType, Type returnType, object parameter, object returnValue, DateTime? entryTime, DateTime? exitTime) : base(items, publisherBehaviors, entryTime, exitTime)
        {
            // Parameter and return are stored as object, so value types are boxed and reference
            // types are held as the same instance passed in; no copy is made here.
            ParameterType = parameterType;
            ReturnType = returnType;
            Parameter = parameter;
            // Return may be null both when the method returns nothing and when it returned null;
            // ReturnType is what distinguishes the two.
            Return = returnValue;
        }

        /// <summary>
        /// Gets the type of parameter of the publishing method.
        /// </summary>
        public Type ParameterType { get; private set; }
        /// <summary>
        /// Gets the type of return of the publishing method.
        /// </summary>
        public Type ReturnType { get; private set; }
        /// <summary>
        /// Gets the parameter used in publishing.
        /// </summary>
        public object Parameter { get; private set; }
        /// <summary>
        /// Gets the returned object of the publishing.
        /// </summary>
        public object Return { get; private set; }
    }

}
