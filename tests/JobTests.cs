/*
 * Runs the local-mode framework end to end through its public registration calls, one test per
 * job. Each test builds a fresh LocalModeFramework, registers subscribers and publishers on
 * message names, runs a publisher's executor, and asserts on the returned value, on lists filled
 * inside the subscriber delegates, or on the exception thrown. Order inside a test matters: a
 * subscriber registered after a publisher ticket was taken still receives that ticket's messages,
 * and unregistering or shutting down changes what later Execute calls on old tickets return. Tests
 * share only the Bound timeout and the Box type.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using PriroTia.Chorus.Framework.LocalMode;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.InteroperationBaseline.MessageNameMatching;
using Xunit;
using LocalPublisherTracking = PriroTia.Chorus.Interoperation.LocalMode.PublisherExecutingTrackingBehavior;

namespace PriroTia.Chorus.Tests
{
    /// <summary>
    /// Job09 tracks Box with EntityTrackingMode.DeepCopy and expects the tracked copies to be
    /// separate instances that hold the same Value, so the type carries the Serializable attribute.
    /// </summary>
    [Serializable]
    public class Box
    {
        public int Value;
    }

    /// <summary>
    /// One test for each job in JOBS.md, going through LocalModeFramework as a caller does.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Caps every wait in the threaded tests, so a handshake that never completes fails after
        /// ten seconds instead of hanging the run; RuleTests reuses this value.
        /// </summary>
        internal static readonly TimeSpan Bound = TimeSpan.FromSeconds(10);

        [Fact]
        public void Job01_Start()
        {
            var framework = new LocalModeFramework();
            // Only the prefix is checked, so any version text after it passes.
            Assert.StartsWith("Local Framework ", framework.Version.VersionString);
            Assert.False(framework.IsShutdown);
        }

        [Fact]
        public void Job02_RequestAndResponse()
        {
            var framework = new LocalModeFramework();
            framework.RegisterSubscriber<int, int>(p => p + 1, "add");
            // The subscriber adds one to the parameter, so executing with 1 returns 2.
            Assert.Equal(2, framework.RegisterPublisher<int, int>("add").Executor.Execute(1));

            var received = new List<string>();
            // This subscriber returns null, which does not finish the message, so the next
            // subscriber on "echo" still runs and supplies the result.
            framework.RegisterSubscriber(p => { received.Add("before:" + p); return null; }, "echo");
            // The ticket is taken before the second echo subscriber exists; the asserts below
            // expect that later subscriber to be reached anyway.
            var ticket = framework.RegisterPublisher("echo");
            framework.RegisterSubscriber(p => { received.Add("after:" + p); return "echoed " + p; }, "echo");
            Assert.Equal("echoed x", ticket.Executor.Execute("x"));
            // Both ran in registration order, with the same parameter.
            Assert.Equal(new[] { "before:x", "after:x" }, received);
        }

        [Fact]
        public void Job03_Broadcast()
        {
            var framework = new LocalModeFramework();
            var received = new List<string>();
            // Void subscribers return nothing, so every matching one runs; this second overload
            // also receives the instance service provider, whose MessageName is the published
            // name.
            framework.RegisterVoidSubscriber<string>(p => received.Add("plain " + p), "news");
            framework.RegisterVoidSubscriber<string>((p, provider) => received.Add("provider " + p + " " + provider.MessageName), "news");
            framework.RegisterVoidPublisher<string>("news").Executor.Execute("hi");
            Assert.Equal(new[] { "plain hi", "provider hi news" }, received);
        }

        /// <summary>
        /// Matches any message name exactly five characters long, whatever its characters are.
        /// </summary>
        private class LengthFiveMatching : MatchingHelper
        {
            public override bool Match(string messageName)
            {
                return messageName.Length == 5;
            }
        }

        [Fact]
        public void Job04_NameMatching()
        {
            var framework = new LocalModeFramework();
            var received = new List<string>();
            framework.RegisterVoidSubscriber<string>(p => received.Add("exact " + p), "order.created");
            // ? stands for exactly one character and * for any run, anchored at both ends:
            // "order.created" matches with ? as 'e', "xorder.created" fails on its leading x, and
            // "ordr.x" fails because after "ord" and one character an 'r' is needed but '.'
            // follows.
            framework.RegisterVoidSubscriber<string>(p => received.Add("wildcard " + p), "ord?r.*", PrefabricatedMatchingMethod.Wildcard);
            // "a12" matches; "a12b" fails because $ demands the digits end the name.
            framework.RegisterVoidSubscriber<string>(p => received.Add("regex " + p), "^a\\d+$", PrefabricatedMatchingMethod.RegularExpression);
            // No name is given, so the expected list shows this subscriber receiving every
            // published name.
            framework.RegisterVoidSubscriber<string>(p => received.Add("all " + p));
            framework.RegisterVoidSubscriber<string>(p => received.Add("custom " + p), new LengthFiveMatching());
            // Each name gets its own publisher; the expected list is grouped by name in publish
            // order and, within a name, by subscriber registration order.
            foreach (var name in new[] { "order.created", "xorder.created", "a12", "a12b", "ordr.x", "abcde" })
                framework.RegisterVoidPublisher<string>(name).Executor.Execute(name);
            Assert.Equal(new[]
            {
                "exact order.created", "wildcard order.created", "all order.created",
                "all xorder.created",
                "regex a12", "all a12",
                "all a12b",
                "all ordr.x",
                "all abcde", "custom abcde",
            }, received);
            // A matching method value of 99 is expected to be refused at registration time.
            Assert.Throws<NotSupportedException>(() => framework.RegisterVoidSubscriber<string>(p => { }, "x", (PrefabricatedMatchingMethod)99));
        }

        [Fact]
        public void Job05_OrderAndCompletion()
        {
            var framework = new LocalModeFramework();
            var order = new List<int>();
            Subscriber<int, string> Record(int sequence, string result)
            {
                return p => { order.Add(sequence); return result; };
            }
            // Registration order is 3, 2, 1, 4, but run order follows SequenceBehavior: 1 returns
            // null and does not finish, 2 returns "two" and finishes, 3 is skipped, and 4 still
            // runs because it is forced.
            framework.RegisterSubscriber(Record(3, "three"), "seq", new SubscriberBehaviorCollection(new SequenceBehavior(3)));
            framework.RegisterSubscriber(Record(2, "two"), "seq", new SubscriberBehaviorCollection(new SequenceBehavior(2)));
            framework.RegisterSubscriber(Record(1, null), "seq", new SubscriberBehaviorCollection(new SequenceBehavior(1)));
            framework.RegisterSubscriber(Record(4, "four"), "seq", new SubscriberBehaviorCollection(new SequenceBehavior(4), new SubscriberForceExecutionBehavior()));
            // The forced subscriber's "four" does not replace the result already finished by
            // sequence 2.
            Assert.Equal("two", framework.RegisterPublisher<int, string>("seq").Executor.Execute(0));
            Assert.Equal(new[] { 1, 2, 4 }, order);
        }

        /// <summary>
        /// Publisher-side converter that turns the caller's string parameter into the int that the
        /// subscribers take.
        /// </summary>
        private class ParseParameter : PublisherParameterTypeConverterBehavior
        {
            public override object Convert(object value)
            {
                return int.Parse((string)value);
            }
        }

        /// <summary>
        /// Publisher-side converter that wraps whatever the subscriber returned in square brackets.
        /// </summary>
        private class BracketReturn : PublisherReturnTypeConverterBehavior
        {
            public override object Convert(object value)
            {
                return "[" + value + "]";
            }
        }

        /// <summary>
        /// Subscriber-side converter that parses the published string before the int subscriber
        /// sees it.
        /// </summary>
        private class SubscriberParseParameter : SubscriberParameterTypeConverterBehavior
        {
            public override object Convert(object value)
            {
                return int.Parse((string)value);
            }
        }

        /// <summary>
        /// Subscriber-side converter that prefixes the int result with '#', so the string publisher
        /// gets text back.
        /// </summary>
        private class SubscriberFormatReturn : SubscriberReturnTypeConverterBehavior
        {
            public override object Convert(object value)
            {
                return "#" + value;
            }
        }

        [Fact]
        public void Job06_PublisherReturns()
        {
            var framework = new LocalModeFramework();
            // With no subscriber on "nobody", the executor returns the configured default: -1
            // here, -2 for the generic behavior below, and default(int) 0 when no default behavior
            // is given.
            Assert.Equal(-1, framework.RegisterPublisher("nobody", new PublisherBehaviorCollection(new PublisherDefaultReturnBehavior(-1))).Executor.Execute(1));
            Assert.Equal(-2, framework.RegisterPublisher<int, int>("nobody", new PublisherBehaviorCollection(new PublisherDefaultReturnBehavior<int>(-2))).Executor.Execute(1));
            Assert.Equal(0, framework.RegisterPublisher<int, int>("nobody").Executor.Execute(1));

            framework.RegisterSubscriber<int, int>(p => p * 10, "publisher-converted");
            // Trace: "7" is parsed to 7, the subscriber returns 70, and BracketReturn gives
            // "[70]".
            var publisher = framework.RegisterPublisher<string, string>("publisher-converted", new PublisherBehaviorCollection(new ParseParameter(), new BracketReturn()));
            Assert.Equal("[70]", publisher.Executor.Execute("7"));

            // Same numbers with conversion on the subscriber side: "7" becomes 7, then 70, then
            // "#70".
            framework.RegisterSubscriber<int, int>(p => p * 10, "subscriber-converted", new SubscriberBehaviorCollection(new SubscriberParseParameter(), new SubscriberFormatReturn()));
            Assert.Equal("#70", framework.RegisterPublisher<string, string>("subscriber-converted").Executor.Execute("7"));
        }

        [Fact]
        public void Job07_Exceptions()
        {
            var framework = new LocalModeFramework();
            var notified = new List<Exception>();
            // The tolerance behavior hands the thrown exception to notified.Add instead of letting
            // it escape, so the sequence-1 subscriber still runs and supplies "later".
            framework.RegisterSubscriber<int, string>(p => throw new InvalidOperationException("boom"), "tolerant",
                new SubscriberBehaviorCollection(new SubscriberExceptionToleranceBehavior(notified.Add)));
            framework.RegisterSubscriber<int, string>(p => "later", "tolerant", new SubscriberBehaviorCollection(new SequenceBehavior(1)));
            Assert.Equal("later", framework.RegisterPublisher<int, string>("tolerant").Executor.Execute(0));
            Assert.Equal("boom", Assert.Single(notified).Message);

            // Without a tolerance behavior, the subscriber's exception reaches the caller with its
            // own type and message.
            framework.RegisterSubscriber<int, string>(p => throw new InvalidOperationException("raw"), "strict");
            var ex = Assert.Throws<InvalidOperationException>(() => framework.RegisterPublisher<int, string>("strict").Executor.Execute(0));
            Assert.Equal("raw", ex.Message);
        }

        [Fact]
        public void Job08_ParallelRunning()
        {
            var framework = new LocalModeFramework();
            var threads = new List<int>();
            var bothStarted = new CountdownEvent(2);
            var never = new ManualResetEventSlim();
            // Each subscriber records its thread, signals, then waits until both have signalled,
            // which can only succeed quickly if they run at the same time.
            Subscriber<int, string> Parallel(string result, bool slow)
            {
                return p =>
                {
                    lock (threads) threads.Add(Environment.CurrentManagedThreadId);
                    bothStarted.Signal();
                    bothStarted.Wait(Bound);
                    // The event is never set, so this is a plain 300 ms delay that lets "fast"
                    // finish first even though "slow" was registered first.
                    if (slow) never.Wait(TimeSpan.FromMilliseconds(300));
                    return result;
                };
            }
            var parallel = new SubscriberBehaviorCollection(new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.SimpleMultithread));
            framework.RegisterSubscriber(Parallel("slow", true), "parallel", parallel);
            framework.RegisterSubscriber(Parallel("fast", false), "parallel", parallel);
            Assert.Equal("fast", framework.RegisterPublisher<int, string>("parallel").Executor.Execute(0));
            Assert.Equal(2, threads.Count);
            // Two different thread ids show the two subscribers ran in parallel.
            Assert.NotEqual(threads[0], threads[1]);

            // The cancellable mode cannot be chosen through the mode-only constructor; RuleTests
            // shows the callback constructor used for cancellation instead.
            var ex = Assert.Throws<ArgumentException>(() => new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.CancellableMultithread));
            // The expected text is read from the assembly's resources under this key instead of a
            // literal.
            var text = new ResourceManager("PriroTia.Chorus.InteroperationBaseline.Properties.Resources", typeof(SubscriberParallelRunningBehavior).Assembly)
                .GetString("SubscriberParallelRunningBehavior_Constructor_NotForCanceling");
            // StartsWith with an empty string always passes, so the text must be non-empty for the
            // next assert to mean anything.
            Assert.False(string.IsNullOrEmpty(text));
            Assert.StartsWith(text, ex.Message);
        }

        [Fact]
        public void Job09_Tracking()
        {
            var framework = new LocalModeFramework();
            framework.RegisterSubscriber<Box, Box>(b => new Box { Value = b.Value * 2 }, "track");
            // DeepCopy tracking with all three flags set to true.
            var ticket = framework.RegisterPublisher<Box, Box>("track",
                new PublisherBehaviorCollection(new LocalPublisherTracking(true, true, true, EntityTrackingMode.DeepCopy)));
            var input = new Box { Value = 3 };
            // ExecuteWithProvider returns the subscriber's result together with the instance
            // service provider that holds the tracking.
            var result = ticket.Executor.ExecuteWithProvider(input);
            Assert.Equal(6, result.InstanceReturn.Value);

            var provider = Assert.IsType<LocalModeInstanceServiceProvider>(result.InstanceServiceProvider);
            var tracking = provider.TrackingProvider;
            Assert.NotNull(tracking.EntryTime);
            Assert.True(tracking.ExitTime >= tracking.EntryTime);
            var parameter = Assert.IsType<Box>(tracking.Parameter);
            // DeepCopy stores a separate object, not the caller's instance, with the same Value of
            // 3.
            Assert.NotSame(input, parameter);
            Assert.Equal(3, parameter.Value);
            var returned = Assert.IsType<Box>(tracking.Return);
            Assert.NotSame(result.InstanceReturn, returned);
            Assert.Equal(6, returned.Value);

            // One subscriber gives one tracking item; the baseline provider is expected to hold a
            // matching item with the same SubscriberId.
            var item = Assert.Single(tracking.Items);
            Assert.Equal(RunningStatus.DoneAndFinished, item.RunningStatus);
            Assert.Equal(3, Assert.IsType<Box>(item.Parameter).Value);
            Assert.Equal(6, Assert.IsType<Box>(item.Return).Value);
            var baseline = Assert.Single(provider.BaselineTrackingProvider.Items);
            Assert.Equal(item.SubscriberId, baseline.SubscriberId);
            Assert.Equal(RunningStatus.DoneAndFinished, baseline.RunningStatus);
        }

        [Fact]
        public void Job10_Unregister()
        {
            var framework = new LocalModeFramework();
            var received = new List<string>();
            var subscriber = framework.RegisterVoidSubscriber<string>(p => received.Add(p), "bye");
            var publisher = framework.RegisterVoidPublisher<string>("bye");
            publisher.Executor.Execute("first");
            // Unregistered by ticket here, and by Id below, so both overloads are covered.
            framework.UnregisterSubscriber(subscriber);
            publisher.Executor.Execute("second");
            Assert.Equal(new[] { "first" }, received);

            // A second removal of the same subscriber throws KeyNotFoundException with a fixed
            // message.
            var ex = Assert.Throws<KeyNotFoundException>(() => framework.UnregisterSubscriber(subscriber.Id));
            Assert.Equal("The subscriber cannot be removed because it has been removed already.", ex.Message);

            framework.RegisterSubscriber<int, int>(p => p + 1, "add");
            var adder = framework.RegisterPublisher<int, int>("add");
            Assert.Equal(2, adder.Executor.Execute(1));
            framework.UnregisterPublisher(adder.Id);
            // The old ticket can still execute after its publisher is removed, but it returns
            // default(int) 0 instead of 2.
            Assert.Equal(0, adder.Executor.Execute(1));
            ex = Assert.Throws<KeyNotFoundException>(() => framework.UnregisterPublisher(adder));
            Assert.Equal("The publisher cannot be removed because it has been removed already.", ex.Message);
        }

        [Fact]
        public void Job11_Shutdown()
        {
            var framework = new LocalModeFramework();
            framework.RegisterSubscriber<int, int>(p => p + 1, "add");
            var adder = framework.RegisterPublisher<int, int>("add");
            // After shutdown, existing tickets return their default, new registrations throw
            // InvalidOperationException, and calling Shutdown again does not throw.
            framework.Shutdown();
            Assert.True(framework.IsShutdown);
            Assert.Equal(0, adder.Executor.Execute(1));
            var ex = Assert.Throws<InvalidOperationException>(() => framework.RegisterPublisher<int, int>("add"));
            Assert.Equal("The framework has been shutdown.", ex.Message);
            ex = Assert.Throws<InvalidOperationException>(() => framework.RegisterSubscriber<int, int>(p => p, "add"));
            Assert.Equal("The framework has been shutdown.", ex.Message);
            framework.Shutdown();
            Assert.True(framework.IsShutdown);
        }
    }
}
