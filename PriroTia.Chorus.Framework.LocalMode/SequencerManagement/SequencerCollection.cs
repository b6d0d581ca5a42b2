/*
 * Holds the framework's sequencers, each found by message name through Match, and guards every
 * change with a lock on the collection itself. Match is handed out as a SequenceMatchHandler
 * delegate. It returns the first sequencer with the given name and, if asked, creates and adds one
 * when none exists. Clearing the collection acts as shutdown: it sets IsShutdown and drops the
 * framework reference, and afterwards inserts and removes throw InvalidOperationException.
 */
using PriroTia.Chorus.Framework.LocalMode.Properties;
using System;
using System.Collections.ObjectModel;
using System.Linq;


namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    class SequencerCollection : Collection<Sequencer>
    {
        internal SequencerCollection(LocalModeFramework framework)
        {
            this.framework = framework;
        }

        LocalModeFramework framework;
        bool IsShutdown;

        protected override void InsertItem(int index, Sequencer item)
        {
            // A null sequencer is dropped silently instead of being stored.
            if (item == null)
                return;

            // SubscriberCollection also locks on this same collection while it walks it, so adding
            // here waits for any subscriber change in progress.
            lock (this)
            {
                if (IsShutdown)
                    throw new InvalidOperationException(Resources.ExceptionText_FrameworkShutdown);

                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (this)
            {
                if (IsShutdown)
                    throw new InvalidOperationException(Resources.ExceptionText_FrameworkShutdown);

                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, Sequencer item)
        {
            // Replacing a sequencer by index is never allowed; it can only be added or removed.
            throw new NotSupportedException();
        }

        protected override void ClearItems()
        {
            lock (this)
            {
                // Nothing here sets IsShutdown back to false, so shutdown is one-way.
                IsShutdown = true;
                framework = null;

                base.ClearItems();
            }
        }

        Sequencer Match(string messageName, bool createNew)
        {
            lock (this)
            {
                // The lookup and the add below share one lock, so Match itself never adds a second
                // sequencer for a name it already holds.
                var usingSequencer = Items.FirstOrDefault(i => i.MessageName == messageName);
                if (usingSequencer != null)
                    return usingSequencer;
                else
                {
                    if (createNew)
                    {
                        usingSequencer = new Sequencer(messageName, framework);
                        // Add re-enters InsertItem, which takes the same lock again on this
                        // thread. After shutdown this call throws instead of adding.
                        Add(usingSequencer);
                        return usingSequencer;
                    }
                    else
                        return null;
                }
            }
        }

        internal SequenceMatchHandler GetSequenceMatchHandler()
        {
            return new SequenceMatchHandler(Match);
        }
    }
}
