/*
 * Builds the tracking data handed to a subscriber that asked for execution tracking. The package
 * carries what was captured for one message instance: entry and exit times, the publisher's
 * parameter and return value as deep copies or shadows, and whether the publisher returned.
 * TrackingProviderGenerator picks parts of the package, the tracked subscriber items and the
 * publisher's behaviors according to the subscriber's tracking flags. It wraps them in a
 * LocalTrackingProvider and returns null for subscribers without tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Framework.LocalMode.PublisherManagement;
using PriroTia.Chorus.Framework.LocalMode.SubscriberManagement;
using TrackingDictionary = System.Collections.Generic.Dictionary<System.Guid, PriroTia.Chorus.Framework.LocalMode.SequencerManagement.LocalTrackingItemInternal>;
using TrackingSort = System.Collections.Generic.List<System.Guid>;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    internal class MessageInstanceTrackingProviderPackage
    {
        public DateTime? EntryTime { get; set; }
        public DateTime? ExitTime { get; set; }
        public object PublisherParameterDeepCopy { get; set; }
        public object PublisherReturnDeepCopy { get; set; }
        public object PublisherParameterShadow { get; set; }
        public object PublisherReturnShadow { get; set; }
        public bool PublisherReturned { get; set; }
    }

    internal class MessageInstanceTrackingProvider
    {
        private MessageInstanceTrackingProvider()
        { }

        internal static LocalTrackingProvider TrackingProviderGenerator(SubscriberDescriber subscriberDescriber,
            TrackingDictionary trackingSubscribers, TrackingSort trackingItemSort,
            PublisherDescriber publisherDescriber, MessageInstanceTrackingProviderPackage package)
        {
            if (subscriberDescriber.ExecutingTrackingEnabled == false) return null;

            List<LocalTrackingItem> subscribers;
            // A null dictionary means subscriber details are left out, and the provider then gets
            // a null list rather than an empty one.
            if (trackingSubscribers != null)
            {
                subscribers = new List<LocalTrackingItem>(trackingSubscribers.Count);
                // The list follows the order in trackingItemSort, not dictionary order; every id
                // in it must be a key, or the indexer throws KeyNotFoundException.
                foreach (Guid itemId in trackingItemSort)
                {
                    subscribers.Add(
                        trackingSubscribers[itemId].GetTrackingItem(subscriberDescriber.ExecutingTrackingIncludeSubscriberBehaviors, subscriberDescriber.ExecutingTrackingIncludeEntityDeepCopy,
                            subscriberDescriber.ExecutingTrackingIncludeEntityShadow));
                }
            }
            else subscribers = null;

            object parameter, returnValue;
            // Deep copy is checked first, so it wins if both flags are set; with neither, the
            // provider gets null parameter and return values.
            if (subscriberDescriber.ExecutingTrackingIncludeEntityDeepCopy)
            {
                parameter = package.PublisherParameterDeepCopy;
                returnValue = package.PublisherReturnDeepCopy;
            }
            else if (subscriberDescriber.ExecutingTrackingIncludeEntityShadow)
            {
                parameter = package.PublisherParameterShadow;
                returnValue = package.PublisherReturnShadow;
            }
            else
            {
                parameter = null;
                returnValue = null;
            }

            PublisherBehaviorCollection publisherBehaviors;
            if (subscriberDescriber.ExecutingTrackingIncludePublisherBehaviors)
            {
                publisherBehaviors = publisherDescriber.Behaviors;
            }
            else publisherBehaviors = null;

            return new LocalTrackingProvider(subscribers, publisherBehaviors,
                publisherDescriber.ParameterType, publisherDescriber.ReturnType,
                parameter, returnValue, package.EntryTime, package.ExitTime);
        }
    }
}
