/*
 * Holds the subscriber describers and keeps the sequencers in step with them. Adding a subscriber
 * registers it with every existing sequencer whose message name it matches. Removing one takes it
 * out of every sequencer. Each change locks this collection first and then the framework's
 * sequencer collection. Clearing works as a one-way shutdown, after which inserts and removes
 * throw.
 */
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;
using System;
using System.Collections.ObjectModel;
using PriroTia.Chorus.Framework.LocalMode.Properties;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    class SubscriberCollection : Collection<SubscriberDescriber>
    {
        LocalModeFramework framework;
        bool IsShutdown;

        internal SubscriberCollection(LocalModeFramework framework)
        {
            this.framework = framework;
        }

        protected override void InsertItem(int index, SubscriberDescriber item)
        {
            // A null subscriber is ignored before any lock is taken.
            if (item == null)
                return;

            lock (this)
            {
                if (IsShutdown)
                    throw new InvalidOperationException(Resources.ExceptionText_FrameworkShutdown);

                base.InsertItem(index, item);

                // The sequencer collection is locked so that it cannot change while it is being
                // enumerated. The lock order is this collection, then the sequencer collection.
                lock (framework.sequencerCollection)
                {
                    if (framework.sequencerCollection.Count > 0)
                    {
                        foreach (var sequencer in framework.sequencerCollection)
                        {
                            // Only sequencers that already exist get the subscriber. Matching is
                            // decided by the describer's NameMatch against each sequencer's name.
                            if (item.NameMatch(sequencer.MessageName))
                            {
                                sequencer.AddSubscriber(item);
                            }
                        }
                    }
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (this)
            {
                if (IsShutdown)
                    throw new InvalidOperationException(Resources.ExceptionText_FrameworkShutdown);

                // The subscriber is read before base.RemoveItem, since afterwards the index refers
                // to the next item.
                var subscriber = this[index];

                lock (framework.sequencerCollection)
                {
                    if (framework.sequencerCollection.Count > 0)
                    {
                        foreach (var sequencer in framework.sequencerCollection)
                        {
                            // RemoveSubscriber is called on every sequencer, whether or not the
                            // name matched.
                            sequencer.RemoveSubscriber(subscriber);
                        }
                    }
                }

                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, SubscriberDescriber item)
        {
            throw new NotSupportedException();
        }

        protected override void ClearItems()
        {
            lock (this)
            {
                IsShutdown = true;
                // Once framework is null, the shutdown check in insert and remove throws before
                // framework would be read.
                framework = null;

                base.ClearItems();
            }
        }
    }
}
