/*
 * Keeps, for one message name, the handlers registered to run when that message is published,
 * grouped by integer sequence into an ordinary list and a post list, plus the ids of its
 * publishers. Handlers come in at construction from the framework's matching registrations, and
 * later through AddSubscriber and RemoveSubscriber, which pick the list by the describer's
 * PostSubscriber flag. Each list change also updates seven tri-state flags summarising the
 * handlers' tracking options. Adding can only turn a flag to Enable, while removing turns an
 * enabled flag to Unknown so it is rescanned later. Run and RunWithProvider, exposed as delegates,
 * first resolve Unknown flags under both list locks, then hand the lists and the resolved flags to
 * a disposable MessageInstance that executes the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroTia.Chorus.Framework.LocalMode.PublisherManagement;
using PriroTia.Chorus.Framework.LocalMode.SubscriberManagement;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    class Sequencer
    {
        /// <summary>
        /// Set once by the constructor; also the name that the framework's registrations are
        /// matched against when the initial handlers are loaded.
        /// </summary>
        public string MessageName { get; private set; }

        /// <summary>
        /// Owning framework; only its subscriberCollection is read here, once, during construction.
        /// </summary>
        private LocalModeFramework framework;

        /// <summary>
        /// Publisher registrations as pairs of program instance id and publisher id; this class
        /// only adds and removes them.
        /// </summary>
        private IdPairCollection publisherIds = new IdPairCollection();

        public void AddPublisherId(Guid programInstanceId, Guid id)
        {
            publisherIds.Add(programInstanceId, id);
        }

        /// <summary>
        /// Passes through whatever the id collection's Remove reports for this pair.
        /// </summary>
        public bool RemovePublisher(Guid programInstanceId, Guid id)
        {
            return publisherIds.Remove(programInstanceId, id);
        }

        /// <summary>
        /// Ordinary handlers keyed by Sequence, with keys kept ascending by SortedList. Several
        /// handlers may share one sequence, kept in insertion order. A key exists only while its
        /// list is non-empty, because the removal methods drop emptied keys.
        /// </summary>
        SortedList<int, List<SubscriberDescriber>> subscribers = new SortedList<int, List<SubscriberDescriber>>();
        /// <summary>
        /// Post handlers under the same rules, kept apart so the post-only entity flags can be
        /// computed from them alone.
        /// </summary>
        SortedList<int, List<SubscriberDescriber>> postSubscribers = new SortedList<int, List<SubscriberDescriber>>();

        /// <summary>
        /// One entry per force-executing ordinary handler, so a sequence appears as often as it has
        /// such handlers. For example, two at sequence 5 give [5, 5], and removing one leaves [5].
        /// Post handlers never add entries here.
        /// </summary>
        List<int> forceExecutingSubscriberSequences = new List<int>();

        /// <summary>
        /// Tri-state summaries: adding a handler that asks for an option sets Enable, a removal
        /// that may have taken the last asker sets Unknown, and CheckBehavior turns Unknown into
        /// Enable or Disable by rescanning. All start Disable because both lists start empty.
        /// </summary>
        CheckStatus trackingEnabled = CheckStatus.Disable;
        CheckStatus trackingIncludeSubscriberBehaviors = CheckStatus.Disable;
        CheckStatus trackingIncludeSubscribers = CheckStatus.Disable;
        CheckStatus trackingIncludeEntityShadow = CheckStatus.Disable;
        CheckStatus trackingIncludeEntityDeepCopy = CheckStatus.Disable;
        /// <summary>
        /// These two reflect only post handlers, while the general shadow and deep-copy flags above
        /// cover both lists.
        /// </summary>
        CheckStatus trackingIncludeEntityShadowByPostSubscriber = CheckStatus.Disable;
        CheckStatus trackingIncludeEntityDeepCopyByPostSubscriber = CheckStatus.Disable;

        /// <summary>
        /// Delegates bound in the constructor to the private Run and RunWithProvider, so callers
        /// can invoke them through these properties.
        /// </summary>
        internal RunWithoutInstanceServiceProvider RunHandler { get; private set; }
        internal RunWithInstanceServiceProvider RunWithProviderHandler { get; private set; }

        public Sequencer(string messageName, LocalModeFramework framework)
        {
            MessageName = messageName;
            this.framework = framework;
            // Needs framework assigned first, since it reads framework.subscriberCollection.
            InitialSubscriberBatchAdding();
            RunHandler = Run;
            RunWithProviderHandler = RunWithProvider;
        }

        public override string ToString()
        {
            return "Sequencer: " + MessageName;
        }

        void InitialSubscriberBatchAdding()
        {
            SubscriberDescriber[] describers;
            // Only the filtered snapshot is taken under the framework's lock. AddSubscriber runs
            // after that lock is released, so it is not held while this sequencer's list locks are
            // taken.
            lock (framework.subscriberCollection)
            {
                if (framework.subscriberCollection.Count > 0)
                {
                    // ToArray materialises the filter inside the lock; a deferred query would
                    // enumerate the shared collection after the lock had been released.
                    describers = framework.subscriberCollection.Where((i) => i.NameMatch(MessageName)).ToArray();
                }
                else describers = null;
            }
            // Both null (empty framework collection) and an empty array (no name matched) skip the
            // loop.
            if (describers != null && describers.Length > 0)
            {
                foreach (var item in describers)
                {
                    AddSubscriber(item);
                }
            }
        }

        /// <summary>
        /// Sequence is read once here and used by the chosen add path as the list key.
        /// </summary>
        public void AddSubscriber(SubscriberDescriber describer)
        {
            int sequence = describer.Sequence;

            if (describer.PostSubscriber) AddPostSubscriber(describer, sequence);
            else AddNonPostSubscriber(describer, sequence);
        }

        void AddNonPostSubscriber(SubscriberDescriber describer, int sequence)
        {
            // Only the ordinary list is locked here. CheckBehavior takes this lock before the
            // post-list lock, so any code holding both must follow that order.
            lock (subscribers)
            {
                //1. Add to subscriber list.
                if (!subscribers.ContainsKey(sequence))
                {
                    subscribers.Add(sequence, new List<SubscriberDescriber>());
                }
                subscribers[sequence].Add(describer);

                //2. Add to subscriber count.
                if (describer.ExecutingTrackingEnabled)
                {
                    trackingEnabled = CheckStatus.Enable;
                }
                if (describer.ExecutingTrackingIncludeSubscribers)
                {
                    trackingIncludeSubscribers = CheckStatus.Enable;
                    // Behaviors are turned on only together with subscriber tracking, so a handler
                    // asking for behaviors alone leaves that flag unchanged here.
                    if (describer.ExecutingTrackingIncludeSubscriberBehaviors)
                    {
                        trackingIncludeSubscriberBehaviors = CheckStatus.Enable;
                    }
                }
                if (describer.ExecutingTrackingIncludeEntityShadow)
                {
                    trackingIncludeEntityShadow = CheckStatus.Enable;
                }
                if (describer.ExecutingTrackingIncludeEntityDeepCopy)
                {
                    trackingIncludeEntityDeepCopy = CheckStatus.Enable;
                }

                //the following does not change existing state. Just add if in need.
                if (describer.ForceExecuting)
                {
                    // Duplicates are intended, one per handler, so that each removal takes out
                    // exactly one entry.
                    forceExecutingSubscriberSequences.Add(sequence);
                }
            }
        }

        void AddPostSubscriber(SubscriberDescriber describer, int sequence)
        {
            //post subscriber

            lock(postSubscribers)
            {
                //1. Add to subscriber list.
                if (!postSubscribers.ContainsKey(sequence))
                {
                    postSubscribers.Add(sequence, new List<SubscriberDescriber>());
                }
                postSubscribers[sequence].Add(describer);

                //2. Add to subscriber count.
                if (describer.ExecutingTrackingEnabled)
                {
                    trackingEnabled = CheckStatus.Enable;
                }
                if (describer.ExecutingTrackingIncludeSubscribers)
                {
                    trackingIncludeSubscribers = CheckStatus.Enable;
                    if (describer.ExecutingTrackingIncludeSubscriberBehaviors)
                    {
                        trackingIncludeSubscriberBehaviors = CheckStatus.Enable;
                    }
                }
                if (describer.ExecutingTrackingIncludeEntityShadow)
                {
                    trackingIncludeEntityShadow = CheckStatus.Enable;
                    // A post handler's entity options raise both the general flag and its
                    // post-only twin. For example, one post handler with shadow tracking sets
                    // trackingIncludeEntityShadow and trackingIncludeEntityShadowByPostSubscriber
                    // to Enable.
                    trackingIncludeEntityShadowByPostSubscriber = CheckStatus.Enable;
                }
                if (describer.ExecutingTrackingIncludeEntityDeepCopy)
                {
                    trackingIncludeEntityDeepCopy = CheckStatus.Enable;
                    trackingIncludeEntityDeepCopyByPostSubscriber = CheckStatus.Enable;
                }
            }
        }

        /// <summary>
        /// Routes by PostSubscriber and Sequence like AddSubscriber. If either differs from its
        /// value at add time, the lookup misses and nothing changes.
        /// </summary>
        public void RemoveSubscriber(SubscriberDescriber describer)
        {
            int sequence = describer.Sequence;

            if (describer.PostSubscriber) RemovePostSubscriber(describer, sequence);
            else RemoveNonPostSubscriber(describer, sequence);
        }

        void RemoveNonPostSubscriber(SubscriberDescriber describer, int sequence)
        {
            lock (subscribers)
            {
                //1. Remove from subscriber list.
                if (subscribers.ContainsKey(sequence))
                {
                    // removed is false when this describer was not in the list. No flag then
                    // changes, though the key is still dropped below if its list is empty.
                    bool removed = subscribers[sequence].Remove(describer);
                    if (removed)
                    {
                        //2. Remove from subscriber count.
                        if (trackingEnabled == CheckStatus.Enable && describer.ExecutingTrackingEnabled)
                        {
                            // Unknown is used rather than Disable because another handler may
                            // still ask for the option. With two tracking handlers, removing one
                            // leaves the other, and the rescan on the next Run restores Enable.
                            trackingEnabled = CheckStatus.Unknown;
                        }
                        if (trackingIncludeSubscribers == CheckStatus.Enable && describer.ExecutingTrackingIncludeSubscribers)
                        {
                            trackingIncludeSubscribers = CheckStatus.Unknown;
                        }
                        if (trackingIncludeSubscriberBehaviors == CheckStatus.Enable && describer.ExecutingTrackingIncludeSubscriberBehaviors)
                        {
                            trackingIncludeSubscriberBehaviors = CheckStatus.Unknown;
                        }
                        if (trackingIncludeEntityShadow == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityShadow)
                        {
                            trackingIncludeEntityShadow = CheckStatus.Unknown;
                        }
                        if (trackingIncludeEntityDeepCopy == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityDeepCopy)
                        {
                            trackingIncludeEntityDeepCopy = CheckStatus.Unknown;
                        }
                    }

                    if (subscribers[sequence].Count == 0)
                    {
                        subscribers.Remove(sequence);
                    }

                    // This entry is removed only when the describer itself was in that list.
                    if (removed && describer.ForceExecuting)
                    {
                        // List.Remove deletes one occurrence, matching the single entry
                        // AddNonPostSubscriber added for this describer.
                        forceExecutingSubscriberSequences.Remove(sequence);
                    }
                }
            }
        }

        void RemovePostSubscriber(SubscriberDescriber describer, int sequence)
        {
            lock (postSubscribers)
            {
                //1. Remove from run list.
                if (postSubscribers.ContainsKey(sequence))
                {
                    if (postSubscribers[sequence].Remove(describer))
                    {
                        //2. Remove from subscriber count.
                        if (trackingEnabled == CheckStatus.Enable && describer.ExecutingTrackingEnabled)
                        {
                            trackingEnabled = CheckStatus.Unknown;
                        }
                        if (trackingIncludeSubscribers == CheckStatus.Enable && describer.ExecutingTrackingIncludeSubscribers)
                        {
                            trackingIncludeSubscribers = CheckStatus.Unknown;
                        }
                        if (trackingIncludeSubscriberBehaviors == CheckStatus.Enable && describer.ExecutingTrackingIncludeSubscriberBehaviors)
                        {
                            trackingIncludeSubscriberBehaviors = CheckStatus.Unknown;
                        }
                        if (trackingIncludeEntityShadow == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityShadow)
                        {
                            trackingIncludeEntityShadow = CheckStatus.Unknown;
                        }
                        if (trackingIncludeEntityDeepCopy == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityDeepCopy)
                        {
                            trackingIncludeEntityDeepCopy = CheckStatus.Unknown;
                        }
                        // The post-only flags are marked stale only here, since only post handlers
                        // set them.
                        if (trackingIncludeEntityShadowByPostSubscriber == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityShadow)
                        {
                            trackingIncludeEntityShadowByPostSubscriber = CheckStatus.Unknown;
                        }
                        if (trackingIncludeEntityDeepCopyByPostSubscriber == CheckStatus.Enable && describer.ExecutingTrackingIncludeEntityDeepCopy)
                        {
                            trackingIncludeEntityDeepCopyByPostSubscriber = CheckStatus.Unknown;
                        }
                    }

                    if (postSubscribers[sequence].Count == 0)
                    {
                        postSubscribers.Remove(sequence);
                    }
                }
            }
        }

        /// <summary>
        /// Each skip flag stops the matching options from being resolved; RunWithProvider sets it
        /// when its publisher already forces that option on. A skipped flag stays Unknown until a
        /// later call resolves it.
        /// </summary>
        void CheckBehavior(bool skipTrackingEnabled = false, bool skipTrackingIncludeSubscribers = false, bool skipTrackingIncludeSubscriberBehaviors = false, bool skipTrackingIncludeEntityShadow = false, bool skipTrackingIncludeEntityDeepCopy = false)
        {
            // Holding both list locks keeps every add and remove path out while the lists are
            // rescanned and the flags rewritten.
            lock (subscribers)
            {
                lock (postSubscribers)
                {
                    if (!skipTrackingEnabled)
                    {
                        if (trackingEnabled == CheckStatus.Unknown)
                        {
                            CheckTrackingEnabled();
                        }
                    }

                    if (!skipTrackingIncludeSubscribers)
                    {
                        if (trackingIncludeSubscribers == CheckStatus.Unknown)
                        {
                            CheckTrackingIncludeSubscribers(skipTrackingIncludeSubscriberBehaviors);
                        }
                    }
                    // Behaviors left Unknown by a removal are rescanned even when the subscriber
                    // option was not.
                    if (!skipTrackingIncludeSubscriberBehaviors && trackingIncludeSubscriberBehaviors == CheckStatus.Unknown)
                    {
                        CheckTrackingIncludeSubscriberBehaviors();
                    }

                    //The post subscriber states are checked first, because the non-post states rely on them.
                    if (!skipTrackingIncludeEntityShadow)
                    {
                        // For example, after removing the only post handler with shadow tracking,
                        // both shadow flags are Unknown. This step resolves the post flag to
                        // Disable, so the general rescan below sees Disable and, with no ordinary
                        // handler asking, also yields Disable.
                        if (trackingIncludeEntityShadowByPostSubscriber == CheckStatus.Unknown)
                        {
                            CheckTrackingIncludeEntityShadowByPostSubscriber();
                        }
                    }
                    if (!skipTrackingIncludeEntityDeepCopy)
                    {
                        if (trackingIncludeEntityDeepCopyByPostSubscriber == CheckStatus.Unknown)
                        {
                            CheckTrackingIncludeEntityDeepCopyByPostSubscriber();
                        }
                    }

                    if (!skipTrackingIncludeEntityShadow)
                    {
                        if (trackingIncludeEntityShadow == CheckStatus.Unknown)
                        {
                            CheckTrackingIncludeEntityShadow();
                        }
                    }
                    if (!skipTrackingIncludeEntityDeepCopy)
                    {
                        if (trackingIncludeEntityDeepCopy == CheckStatus.Unknown)
                        {
                            CheckTrackingIncludeEntityDeepCopy();
                        }
                    }
                }
            }
        }

        void CheckTrackingIncludeEntityDeepCopy()
        {
            // Scans only ordinary handlers and takes post handlers from the resolved twin flag,
            // which is why that flag must be known first; an Unknown twin counts as not enabled.
            if (subscribers.Any((i)=>i.Value.Any((j)=>j.ExecutingTrackingIncludeEntityDeepCopy)) || trackingIncludeEntityDeepCopyByPostSubscriber == CheckStatus.Enable)
            {
                trackingIncludeEntityDeepCopy = CheckStatus.Enable;
            }
            else trackingIncludeEntityDeepCopy = CheckStatus.Disable;
        }

        void CheckTrackingIncludeEntityShadow()
        {
            // Same rule as the deep-copy check, applied to shadow tracking.
            if (subscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeEntityShadow)) || trackingIncludeEntityShadowByPostSubscriber == CheckStatus.Enable)
            {
                trackingIncludeEntityShadow = CheckStatus.Enable;
            }
            else trackingIncludeEntityShadow = CheckStatus.Disable;
        }

        void CheckTrackingIncludeEntityDeepCopyByPostSubscriber()
        {
            // Any over the sequence entries, then over each handler list; empty lists yield
            // Disable.
            if (postSubscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeEntityDeepCopy)))
            {
                trackingIncludeEntityDeepCopyByPostSubscriber = CheckStatus.Enable;
            }
            else trackingIncludeEntityDeepCopyByPostSubscriber = CheckStatus.Disable;
        }

        void CheckTrackingIncludeEntityShadowByPostSubscriber()
        {
            if (postSubscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeEntityShadow)))
            {
                trackingIncludeEntityShadowByPostSubscriber = CheckStatus.Enable;
            }
            else trackingIncludeEntityShadowByPostSubscriber = CheckStatus.Disable;
        }

        /// <summary>
        /// Here behaviors are rescanned only when subscriber tracking turns out Enable; CheckBehavior
        /// rescans them when this check does not run. When no handler
        /// tracks subscribers, behaviors are forced to Disable as well, matching the add path,
        /// where behaviors are only enabled inside the subscriber check.
        /// </summary>
        void CheckTrackingIncludeSubscribers(bool skipTrackingIncludeSubscriberBehaviors)
        {
            // Both lists are scanned, since either kind of handler can ask for subscriber
            // tracking.
            if (subscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeSubscribers)) || postSubscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeSubscribers)))
            {
                trackingIncludeSubscribers = CheckStatus.Enable;
                if (!skipTrackingIncludeSubscriberBehaviors && trackingIncludeSubscriberBehaviors == CheckStatus.Unknown)
                {
                    CheckTrackingIncludeSubscriberBehaviors();
                }
            }
            else
            {
                trackingIncludeSubscribers = CheckStatus.Disable;
                trackingIncludeSubscriberBehaviors = CheckStatus.Disable;
            }
        }

        void CheckTrackingIncludeSubscriberBehaviors()
        {
            if (subscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeSubscriberBehaviors)) || postSubscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingIncludeSubscriberBehaviors)))
            {
                trackingIncludeSubscriberBehaviors = CheckStatus.Enable;
            }
            else trackingIncludeSubscriberBehaviors = CheckStatus.Disable;
        }

        void CheckTrackingEnabled()
        {
            // ForceExecuting plays no part here or in any other flag.
            if (subscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingEnabled)) || postSubscribers.Any((i) => i.Value.Any((j) => j.ExecutingTrackingEnabled)))
            {
                trackingEnabled = CheckStatus.Enable;
            }
            else trackingEnabled = CheckStatus.Disable;
        }

        /// <summary>
        /// Without a provider the handlers' options alone decide tracking, so every Unknown flag is
        /// resolved first and each argument is true only for Enable.
        /// </summary>
        object Run(object parameter, PublisherDescriber publisherDescriber)
        {
            CheckBehavior();

            // The using block disposes the instance after RunWithoutProvider has produced the
            // return value, including when it throws.
            using (var instance = new MessageInstance(
                subscribers, postSubscribers, forceExecutingSubscriberSequences,
                publisherDescriber,
                trackingEnabled == CheckStatus.Enable,
                trackingIncludeSubscribers == CheckStatus.Enable,
                trackingIncludeSubscriberBehaviors == CheckStatus.Enable,
                trackingIncludeEntityShadow == CheckStatus.Enable,
                trackingIncludeEntityDeepCopy == CheckStatus.Enable,
                trackingIncludeEntityShadowByPostSubscriber == CheckStatus.Enable,
                trackingIncludeEntityDeepCopyByPostSubscriber == CheckStatus.Enable))
                return instance.RunWithoutProvider(parameter);
        }

        InternalReturnWithInstanceServiceProvider RunWithProvider(object parameter, PublisherDescriber publisherDescriber)
        {
            // Publisher options are passed as skip flags because any option the publisher turns on
            // is passed as true below whatever the flag holds, so rescanning it would be wasted.
            CheckBehavior(publisherDescriber.ExecutingTrackingEnabled, publisherDescriber.ExecutingTrackingIncludeSubscribers, publisherDescriber.ExecutingTrackingIncludeSubscriberBehaviors, publisherDescriber.ExecutingTrackingIncludeEntityShadow, publisherDescriber.ExecutingTrackingIncludeEntityDeepCopy);

            // Each option is the publisher's request OR'd with the handlers' state. The two
            // post-only arguments take the publisher's general shadow and deep-copy requests, so a
            // publisher asking for shadow tracking turns on both shadow arguments even when no
            // handler asks.
            using (var instance = new MessageInstance(
                subscribers, postSubscribers, forceExecutingSubscriberSequences, 
                publisherDescriber, 
                publisherDescriber.ExecutingTrackingEnabled || trackingEnabled == CheckStatus.Enable, 
                publisherDescriber.ExecutingTrackingIncludeSubscribers || trackingIncludeSubscribers == CheckStatus.Enable, 
                publisherDescriber.ExecutingTrackingIncludeSubscriberBehaviors || trackingIncludeSubscriberBehaviors == CheckStatus.Enable, 
                publisherDescriber.ExecutingTrackingIncludeEntityShadow || trackingIncludeEntityShadow == CheckStatus.Enable, 
                publisherDescriber.ExecutingTrackingIncludeEntityDeepCopy || trackingIncludeEntityDeepCopy == CheckStatus.Enable,
                publisherDescriber.ExecutingTrackingIncludeEntityShadow || trackingIncludeEntityShadowByPostSubscriber == CheckStatus.Enable,
                publisherDescriber.ExecutingTrackingIncludeEntityDeepCopy || trackingIncludeEntityDeepCopyByPostSubscriber == CheckStatus.Enable))
                return instance.RunWithProvider(parameter);
        }
    }
}
