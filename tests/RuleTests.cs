/*
 * Pins down the finer rules behind the job tests, each on a fresh LocalModeFramework: which
 * subscribers still run once one has produced a finishing result, how a result check helper
 * decides what finishes, what the tracking provider records per subscriber and per entity mode,
 * and how the parallel modes place subscribers on threads, post them past the publisher's return,
 * or cancel them. Threaded cases coordinate through ManualResetEventSlim handshakes bounded by the
 * shared Bound timeout and assert on values captured inside the subscriber delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PriroTia.Chorus.Framework.LocalMode;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using Xunit;
using LocalPublisherTracking = PriroTia.Chorus.Interoperation.LocalMode.PublisherExecutingTrackingBehavior;
using LocalSubscriberTracking = PriroTia.Chorus.Interoperation.LocalMode.SubscriberExecutingTrackingBehavior;

namespace PriroTia.Chorus.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: completion inside one sequence, result checks, tracking
    /// statuses and entity modes, and the threading modes.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Same ten-second limit as JobTests, so both classes time out alike.
        /// </summary>
        private static readonly TimeSpan Bound = JobTests.Bound;

        /// <summary>
        /// Only a non-empty string counts as finishing, so an empty result lets the message
        /// continue to later sequences.
        /// </summary>
        private class NonEmptyFinishes : SubscriberDealingResultCheckHelperBehavior
        {
            public override bool CheckFinished(object value)
            {
                return !string.IsNullOrEmpty((string)value);
            }
        }

        [Fact]
        public void Completion_InsideOneSequenceOnlyForcedSubscribersRunAfterTheResult_AndACheckHelperDecidesWhatFinishes()
        {
            var framework = new LocalModeFramework();
            var ran = new List<string>();
            Subscriber<int, string> Record(string name, string result)
            {
                return p => { ran.Add(name); return result; };
            }
            // All three are in the same default sequence: "a" finishes the message, "b" is then
            // not run, and "c" runs anyway because it is forced, yet the result stays "a".
            framework.RegisterSubscriber(Record("a", "a"), "batch");
            framework.RegisterSubscriber(Record("b", "b"), "batch");
            framework.RegisterSubscriber(Record("c", "c"), "batch", new SubscriberBehaviorCollection(new SubscriberForceExecutionBehavior()));
            Assert.Equal("a", framework.RegisterPublisher<int, string>("batch").Executor.Execute(0));
            Assert.Equal(new[] { "a", "c" }, ran);

            // This subscriber returns an empty string, which NonEmptyFinishes rejects, so the
            // sequence-1 subscriber supplies "second".
            framework.RegisterSubscriber(Record("empty", ""), "check", new SubscriberBehaviorCollection(new NonEmptyFinishes()));
            framework.RegisterSubscriber(Record("second", "second"), "check", new SubscriberBehaviorCollection(new SequenceBehavior(1)));
            Assert.Equal("second", framework.RegisterPublisher<int, string>("check").Executor.Execute(0));
        }

        [Fact]
        public void Tracking_RecordsEachSubscribersStatus_AndShadowKeepsTheSameReference()
        {
            var framework = new LocalModeFramework();
            var boom = new InvalidOperationException("boom");
            // Tolerated without a callback; the thrown instance is still expected in the tracking
            // item.
            framework.RegisterSubscriber<Box, string>(p => throw boom, "status",
                new SubscriberBehaviorCollection(new SubscriberExceptionToleranceBehavior()));
            // Expected statuses in sequence order: null gives DoneButNotFinished, "done" gives
            // DoneAndFinished, and "late" is Skipped with no EntryTime.
            framework.RegisterSubscriber<Box, string>(p => null, "status", new SubscriberBehaviorCollection(new SequenceBehavior(1)));
            framework.RegisterSubscriber<Box, string>(p => "done", "status", new SubscriberBehaviorCollection(new SequenceBehavior(2)));
            framework.RegisterSubscriber<Box, string>(p => "late", "status", new SubscriberBehaviorCollection(new SequenceBehavior(3)));
            // Shadow mode keeps the caller's reference, so the tracked parameter is the same
            // object as input.
            var ticket = framework.RegisterPublisher<Box, string>("status",
                new PublisherBehaviorCollection(new LocalPublisherTracking(false, true, false, EntityTrackingMode.Shadow)));
            var input = new Box { Value = 1 };

            var result = ticket.Executor.ExecuteWithProvider(input);
            Assert.Equal("done", result.InstanceReturn);
            var tracking = ((LocalModeInstanceServiceProvider)result.InstanceServiceProvider).TrackingProvider;
            Assert.Same(input, tracking.Parameter);
            Assert.Equal(new[] { RunningStatus.Error, RunningStatus.DoneButNotFinished, RunningStatus.DoneAndFinished, RunningStatus.Skipped },
                tracking.Items.Select(i => i.RunningStatus));
            Assert.Same(boom, tracking.Items[0].Exception);
            Assert.Same(input, tracking.Items[1].Parameter);
            Assert.Null(tracking.Items[3].EntryTime);
        }

        [Fact]
        public void Tracking_PublisherWithNoSubscriberReturnsItsDefaultWithTimesAndNoItems()
        {
            var framework = new LocalModeFramework();
            // With no subscriber, the executor returns default(int) 0, entry and exit times are
            // still set, and Items stays null rather than empty.
            var ticket = framework.RegisterPublisher<int, int>("lonely",
                new PublisherBehaviorCollection(new LocalPublisherTracking(true, true, true, EntityTrackingMode.Shadow)));
            var result = ticket.Executor.ExecuteWithProvider(3);
            Assert.Equal(0, result.InstanceReturn);
            var tracking = ((LocalModeInstanceServiceProvider)result.InstanceServiceProvider).TrackingProvider;
            Assert.NotNull(tracking.EntryTime);
            Assert.NotNull(tracking.ExitTime);
            Assert.Null(tracking.Items);
        }

        [Fact]
        public void Tracking_ASubscriberWithProviderSeesTheTrackingSoFar_WithPostSubscribersStillPosted()
        {
            var framework = new LocalModeFramework();
            LocalTrackingProvider seen = null;
            // The first subscriber returns null, so the sequence-1 subscriber runs next and
            // captures the tracking provider while it is itself running.
            framework.RegisterSubscriber<int, string>(p => null, "seen");
            framework.RegisterSubscriber<int, string>((p, provider) => { seen = ((LocalModeInstanceServiceProvider)provider).TrackingProvider; return "ok"; }, "seen",
                new SubscriberBehaviorCollection(new SequenceBehavior(1), new LocalSubscriberTracking(false, true, false, EntityTrackingMode.NotIncluded)));
            framework.RegisterVoidSubscriber<int>(p => { }, "seen",
                new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.PostMultithread)));

            Assert.Equal("ok", framework.RegisterPublisher<int, string>("seen").Executor.Execute(0));
            Assert.NotNull(seen.EntryTime);
            // At capture time the first subscriber is DoneButNotFinished, the capturing one is
            // Running, and the post-mode subscriber already shows Post.
            Assert.Equal(new[] { RunningStatus.DoneButNotFinished, RunningStatus.Running, RunningStatus.Post },
                seen.Items.Select(i => i.RunningStatus));

            // Behaviors stay tracked after another tracked subscriber is removed.
            var withBehaviors = new SubscriberBehaviorCollection(new LocalSubscriberTracking(false, true, true, EntityTrackingMode.NotIncluded));
            // Both subscribers share one behavior collection instance; removing the first must
            // leave the collection recorded for the second.
            var removed = framework.RegisterSubscriber<int, string>(p => null, "behaviors", withBehaviors);
            framework.RegisterSubscriber<int, string>((p, provider) => { seen = ((LocalModeInstanceServiceProvider)provider).TrackingProvider; return "ok"; }, "behaviors", withBehaviors);
            var tracked = framework.RegisterPublisher<int, string>("behaviors",
                new PublisherBehaviorCollection(new LocalPublisherTracking(false, true, false, EntityTrackingMode.NotIncluded)));
            framework.UnregisterSubscriber(removed);
            Assert.Equal("ok", tracked.Executor.ExecuteWithProvider(0).InstanceReturn);
            // Only the remaining subscriber is tracked, and its item holds that very collection
            // instance.
            Assert.Same(withBehaviors, Assert.Single(seen.Items).SubscriberBehaviors);

            // A tracked post subscriber still runs when the publisher throws after posting it.
            var posted = new ManualResetEventSlim();
            framework.RegisterVoidSubscriber<int>((p, provider) => posted.Set(), "throwing",
                new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.PostMultithread),
                    new LocalSubscriberTracking(false, false, false, EntityTrackingMode.NotIncluded)));
            // The converter throws only after the subscribers have run, while the return value is
            // converted.
            var throwing = framework.RegisterPublisher<int, int>("throwing", new PublisherBehaviorCollection(new ThrowingReturn()));
            Assert.Throws<InvalidOperationException>(() => throwing.Executor.Execute(0));
            Assert.True(posted.Wait(Bound));
        }

        private class ThrowingReturn : PublisherReturnTypeConverterBehavior
        {
            public override object Convert(object value)
            {
                throw new InvalidOperationException("convert");
            }
        }

        [Fact]
        public void Parallel_ACancellableSubscriberGetsTheMessageIdWhenAnotherFinishes()
        {
            var framework = new LocalModeFramework();
            var started = new ManualResetEventSlim();
            var cancelled = new ManualResetEventSlim();
            Guid seenId = Guid.Empty, cancelledId = Guid.Empty;
            framework.RegisterSubscriber<int, string>((p, provider) =>
            {
                seenId = provider.MessageId;
                started.Set();
                cancelled.Wait(Bound);
                return null;
            }, "cancel", new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(id => { cancelledId = id; cancelled.Set(); })));
            // Waits until the cancellable subscriber has started, so it is surely running when
            // "done" finishes the message.
            framework.RegisterSubscriber<int, string>(p => started.Wait(Bound) ? "done" : "timeout", "cancel");

            Assert.Equal("done", framework.RegisterPublisher<int, string>("cancel").Executor.Execute(0));
            Assert.True(cancelled.IsSet);
            Assert.NotEqual(Guid.Empty, cancelledId);
            // The id passed to the cancel callback is the MessageId the subscriber saw through its
            // provider.
            Assert.Equal(seenId, cancelledId);

            // The subscriber that finishes the message is not cancelled itself.
            bool selfCancelled = false;
            // This cancellable subscriber finishes the message itself, so its callback must not
            // fire and its item is DoneAndFinished.
            framework.RegisterSubscriber<int, string>(p => "mine", "self", new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(id => selfCancelled = true)));
            framework.RegisterSubscriber<int, string>(p => null, "self");
            var own = framework.RegisterPublisher<int, string>("self",
                new PublisherBehaviorCollection(new LocalPublisherTracking(false, true, false, EntityTrackingMode.NotIncluded))).Executor.ExecuteWithProvider(0);
            Assert.Equal("mine", own.InstanceReturn);
            Assert.False(selfCancelled);
            Assert.Equal(RunningStatus.DoneAndFinished, ((LocalModeInstanceServiceProvider)own.InstanceServiceProvider).TrackingProvider.Items[0].RunningStatus);

            // Parallel subscribers still queued when the message finishes never run.
            var gate = new ManualResetEventSlim();
            var blockerStarted = new ManualResetEventSlim();
            int queuedRuns = 0;
            // Shared collection whose cancellation callback opens the gate and so releases every
            // blocker.
            var blocking = new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(id => gate.Set()));
            // Sixteen cancellable blockers are registered ahead of the counting subscriber; each
            // signals that it started, then waits on the gate.
            for (int i = 0; i < 16; i++)
                framework.RegisterSubscriber<int, string>(p => { blockerStarted.Set(); gate.Wait(Bound); return null; }, "queued", blocking);
            // Registered after the blockers; queuedRuns staying 0 shows it never ran once the
            // message had finished.
            framework.RegisterSubscriber<int, string>(p => { Interlocked.Increment(ref queuedRuns); return null; }, "queued",
                new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.SimpleMultithread)));
            // Waits until a blocker has started, then finishes the message with "first".
            framework.RegisterSubscriber<int, string>(p => blockerStarted.Wait(Bound) ? "first" : "timeout", "queued");
            Assert.Equal("first", framework.RegisterPublisher<int, string>("queued").Executor.Execute(0));
            Assert.Equal(0, queuedRuns);
        }

        [Fact]
        public void Parallel_APostSubscriberRunsOnItsOwnThreadAfterThePublisherReturns()
        {
            var framework = new LocalModeFramework();
            var published = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            bool sawPublished = false;
            framework.RegisterSubscriber<int, int>(p => p + 1, "post");
            // published is set only after Execute returns, so sawPublished being true shows this
            // subscriber ran after the publisher returned; had it run before, the wait would time
            // out and yield false.
            framework.RegisterVoidSubscriber<int>(p => { sawPublished = published.Wait(Bound); done.Set(); }, "post",
                new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.PostMultithread)));

            Assert.Equal(2, framework.RegisterPublisher<int, int>("post").Executor.Execute(1));
            published.Set();
            Assert.True(done.Wait(Bound));
            Assert.True(sawPublished);
        }

        [Fact]
        public void Parallel_ASingleThreadPublisherRunsParallelSubscribersOnTheCallersThread()
        {
            var framework = new LocalModeFramework();
            var threads = new List<int>();
            var parallel = new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.SimpleMultithread));
            // Both subscribers ask for SimpleMultithread, but the publisher's single-thread
            // behavior overrides that, so both thread ids equal the test's own thread.
            framework.RegisterVoidSubscriber<int>(p => threads.Add(Environment.CurrentManagedThreadId), "single", parallel);
            framework.RegisterVoidSubscriber<int>(p => threads.Add(Environment.CurrentManagedThreadId), "single", parallel);
            framework.RegisterVoidPublisher<int>("single", new PublisherBehaviorCollection(new PublisherSingleThreadBehavior())).Executor.Execute(0);
            Assert.Equal(new[] { Environment.CurrentManagedThreadId, Environment.CurrentManagedThreadId }, threads);
        }
    }
}
