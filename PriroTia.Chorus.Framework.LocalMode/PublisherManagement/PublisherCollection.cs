/*
 * Holds a framework's publishers and keeps each sequencer's list of publisher ids in step with
 * this collection. On insert it gets the sequencer for the item's message name from the
 * sequenceMatch delegate, passing true. It builds the item's executer on that sequencer and
 * registers the id under the framework's program instance id. On removal it passes false,
 * unregisters the id, drops the sequencer from the framework once RemovePublisher reports true,
 * and shuts the item down. Clearing marks the collection shut down, so later inserts and removals
 * throw, and replacing an item is not supported; every change locks on the collection itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal class PublisherCollection : Collection<PublisherDescriber>
    {
        private LocalModeFramework framework;
        private SequenceMatchHandler sequenceMatch;
        private bool IsShutdown;

        internal PublisherCollection(LocalModeFramework framework, SequenceMatchHandler sequenceMatch)
        {
            this.framework = framework;
            this.sequenceMatch = sequenceMatch;
        }

        protected override void InsertItem(int index, PublisherDescriber item)
        {
            // A null publisher is ignored without an error, so Add(null) leaves the collection
            // unchanged.
            if (item == null) return;

            lock (this)
            {
                if (IsShutdown) throw new InvalidOperationException(Properties.Resources.ExceptionText_FrameworkShutdown);
                // The executer is built and the id registered before the base insert, so the item
                // is wired to its sequencer by the time it appears in the list.
                Sequencer sequencer = sequenceMatch(item.MessageName, true);
                item.GenerateExecuter(sequencer);
                sequencer.AddPublisherId(framework.ProgramInstanceId, item.Id);

                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (this)
            {
                if (IsShutdown) throw new InvalidOperationException(Properties.Resources.ExceptionText_FrameworkShutdown);
                PublisherDescriber item = this[index];
                Sequencer sequencer = sequenceMatch(item.MessageName, false);
                // A true result ends that sequencer's use by this framework, so it is also removed
                // from the framework's sequencer collection.
                if (sequencer.RemovePublisher(framework.ProgramInstanceId, item.Id))
                {
                    framework.sequencerCollection.Remove(sequencer);
                }
                item.Shutdown();

                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, PublisherDescriber item)
        {
            throw new NotSupportedException();
        }

        protected override void ClearItems()
        {
            lock (this)
            {
                IsShutdown = true;
                // The framework reference is dropped at shutdown; IsShutdown keeps insert and
                // remove from reaching it afterwards.
                framework = null;
                if (Count > 0)
                {
                    foreach (PublisherDescriber item in Items)
                    {
                        // Each publisher is shut down here, but the sequencers' id lists are not
                        // updated the way RemoveItem does it.
                        item.Shutdown();
                    }
                    base.ClearItems();
                }
            }
        }
    }
}
