/*
 * Records one subscriber's run for tracking: its identity, types, captured parameter and return
 * values, exception, entry and exit times, behaviors and running status. The Apply methods fill
 * the record in as the run goes, and GetTrackingItem turns it into a LocalTrackingItem. The
 * constructor flags decide what is captured. With the deep-copy flag, a value is stored as the
 * result of DeepCopy.Clone. With the shadow flag, the reference is stored as given. Both can be on
 * at once, and GetTrackingItem's own flags then choose which set to hand out.
 */
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using System;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    class LocalTrackingItemInternal
    {
        public LocalTrackingItemInternal(Guid subscriberId, Type parameterType, Type returnType, bool needEntityDeepCopy, bool needEntityShadow, bool needSubscriberBehaviors,
            SubscriberBehaviorCollection subscriberBehaviors, RunningStatus runningStatus)
        {
            this.subscriberId = subscriberId;
            this.parameterType = parameterType;
            this.returnType = returnType;
            this.needEntityDeepCopy = needEntityDeepCopy;
            this.needEntityShadow = needEntityShadow;
            // Behaviors are kept only when asked for at construction. Otherwise the field stays
            // null, and GetTrackingItem returns null for them even when it is called with
            // needSubscriberBehaviors true.
            if (needSubscriberBehaviors)
            {
                this.subscriberBehaviors = subscriberBehaviors;
            }
            this.runningStatus = runningStatus;
        }

        Guid subscriberId;
        Type parameterType;
        Type returnType;
        bool needEntityDeepCopy;
        bool needEntityShadow;

        object parameterDeepCopy;
        object returnDeepCopy;

        object parameterShadow;
        object returnShadow;

        System.Exception exception;
        DateTime? entryTime;
        DateTime? exitTime = null;

        SubscriberBehaviorCollection subscriberBehaviors;

        RunningStatus runningStatus;

        /// <summary>
        /// Canceled is final: no later status replaces it.
        /// </summary>
        public void ApplyRunningStatus(RunningStatus status)
        {
            if (runningStatus != RunningStatus.Canceled)
                runningStatus = status;
        }

        /// <summary>
        /// Only a subscriber still WaitingForRunning becomes Skipped; one that already ran keeps its status.
        /// </summary>
        public void ApplyRunningStatusToSkipped()
        {
            if (runningStatus == RunningStatus.WaitingForRunning)
                runningStatus = RunningStatus.Skipped;
        }

        public void ApplyExitTime(DateTime? time)
        {
            exitTime = time;
        }

        public void ApplyEntryTime(DateTime? time)
        {
            entryTime = time;
        }

        public void ApplyException(Exception runningException)
        {
            exception = runningException;
        }

        public void ApplyParameter(object parameter)
        {
            // A null parameter is not recorded, so an earlier non-null capture stays. A later
            // non-null call overwrites the stored values.
            if (parameter != null)
            {
                // The clone is taken at the time of this call, while the shadow field below keeps
                // the very object passed in.
                if (needEntityDeepCopy)
                    this.parameterDeepCopy = DeepCopy.Clone(parameter);
                if (needEntityShadow)
                    this.parameterShadow = parameter;
            }
        }

        public void ApplyReturn(object returnValue)
        {
            if (returnValue != null)
            {
                if (needEntityDeepCopy)
                    this.returnDeepCopy = DeepCopy.Clone(returnValue);
                if (needEntityShadow)
                    this.returnShadow = returnValue;
            }
        }

        public LocalTrackingItem GetTrackingItem(bool needSubscriberBehaviors, bool entityDeepCopy, bool entityShadow)
        {
            object dupParam, dupReturn;
            // Deep copy wins when both are requested. For example, (false, true, true) yields the
            // cloned values. The choice only reads fields, so asking for deep copy when
            // needEntityDeepCopy was false at construction yields nulls.
            if (entityDeepCopy)
            {
                dupParam = this.parameterDeepCopy;
                dupReturn = this.returnDeepCopy;
            }
            else if (entityShadow)
            {
                dupParam = this.parameterShadow;
                dupReturn = this.returnShadow;
            }
            else
            {
                dupParam = null;
                dupReturn = null;
            }

            SubscriberBehaviorCollection dupBehaviors;
            if (needSubscriberBehaviors)
            {
                dupBehaviors = this.subscriberBehaviors;
            }
            else
            {
                dupBehaviors = null;
            }

            // Exception, times and status are passed through whatever the flags say.
            return new LocalTrackingItem(subscriberId, parameterType, returnType
                , dupParam, dupReturn, exception, entryTime, exitTime, dupBehaviors, runningStatus);
        }
    }
}
