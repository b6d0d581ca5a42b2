using System;
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Used to provide data of one or multiple subscribers for tracking.
    /// </summary>
    public class LocalTrackingItem : TrackingItem
    {
        /// <summary>
        /// Backing fields serve overrides of base members; the extra members below are
        /// auto-properties with private setters, so the whole item is fixed after construction.
        /// </summary>
        private Guid subscriberId;
        private DateTime? entryTime;
        private DateTime? exitTime;
        private SubscriberBehaviorCollection subscriberBehaviors;
        private RunningStatus runningStatus;

        /// <summary>
        /// Gets the GUID of the subscriber.
        /// </summary>
        public override Guid SubscriberId
        {
            get { return subscriberId; }
        }

        /// <summary>
        /// Gets the entry time of the subscriber.
        /// </summary>
        public override DateTime? EntryTime
        {
            get { return entryTime; }
        }

        /// <summary>
        /// Gets the exit time of the subscriber.
        /// </summary>
        public override DateTime? ExitTime
        {
            get { return exitTime; }
        }

        /// <summary>
        /// Gets the running status of the subscriber.
        /// </summary>
        public override RunningStatus RunningStatus
        {
            get { return runningStatus; }
        }

        /// <summary>
        /// Gets behaviors assigned to subscriber when it registered.
        /// </summary>
        public override SubscriberBehaviorCollection SubscriberBehaviors
        {
            get {return subscriberBehaviors;}
        }

        /// <summary>
        /// Gets the type of parameter of the subscribing method.
        /// </summary>
        public Type ParameterType { get; private set; }
        /// <summary>
        /// Gets the type of return of the subscribing method.
        /// </summary>
        public Type ReturnType { get; private set; }
        /// <summary>
        /// Gets the parameter that subscriber receives. Null if not ran.
        /// </summary>
        public object Parameter { get; private set; }
        /// <summary>
        /// Gets the returned object of the subscriber. Null if not ran or void.
        /// </summary>
        public object Return { get; private set; }
        /// <summary>
        /// Gets the exception of the subscriber. Null if not ran or not caused any exception.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Creates a tracking item of a subscriber.
        /// </summary>
        public LocalTrackingItem(Guid subscriberId, Type parameterType, Type returnType, object parameter, object returnValue, Exception exception, DateTime? entryTime, DateTime? exitTime, SubscriberBehaviorCollection subscriberBehaviors, RunningStatus runningStatus)
        {
            // All ten values are taken as given; no check ties them together, so for example
            // ExitTime may be set while EntryTime is null, or an Exception may come with a Return.
            this.subscriberId = subscriberId;
            ParameterType = parameterType;
            ReturnType = returnType;
            // Parameter and Return stay null when the subscriber has not run, and Return also
            // stays null for a void subscriber, so null alone does not show whether it ran.
            Parameter = parameter;
            Return = returnValue;
            Exception = exception; 
            
            // Times are nullable so that a subscriber not yet entered or not yet exited can be
            // recorded without an invented time.
            this.entryTime = entryTime;
            this.exitTime = exitTime;
            this.subscriberBehaviors = subscriberBehaviors;
            // RunningStatus is the direct record of progress; read it instead of guessing from
            // null times or values.
            this.runningStatus = runningStatus;
        }
    }
}
