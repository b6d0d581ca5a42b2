/*
 * Runs one publication of a message: the constructor snapshots the subscriber lists, and one of
 * the Run methods passes the converted parameter through the subscribers in ascending sequence
 * order until one reports finished. Sequences with several subscribers go to a batch runner, which
 * starts multithreaded subscribers as tasks that share a RunningResultBox and a
 * CancellationTokenSource, and runs the rest on the calling thread. Post-subscribers get their own
 * threads and are not awaited. When tracking is on, PrepareTrackingPool builds a shared package
 * and per-subscriber items, and every run path has to call it before any subscriber runs. The
 * post-subscriber threads poll that package's PublisherReturned flag, which a run path or Dispose
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriroTia.Chorus.Framework.LocalMode.SubscriberManagement;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Framework.LocalMode.PublisherManagement;
using System.Threading.Tasks;
using System.Threading;
using PriroTia.Chorus.Interoperation.LocalMode;

namespace PriroTia.Chorus.Framework.LocalMode.SequencerManagement
{
    /// <summary>
    /// Holds the state of a single publication. The tracking flags and the tracking pool are
    /// instance fields that RunWithProvider_WithAllTracking can change during a run, so each
    /// publication needs its own instance.
    /// </summary>
    class MessageInstance : IDisposable
    {
        /// <summary>
        /// Copy of the registered subscribers keyed by sequence, one list per key. It stays null
        /// when the source had no entries, and every run loop tests for that null.
        /// </summary>
        private SortedList<int, List<SubscriberDescriber>> subscribers;
        /// <summary>
        /// Copy of the post-subscribers. It is null when there are none, so no post-subscriber
        /// threads are started.
        /// </summary>
        private SortedList<int, List<SubscriberDescriber>> postSubscribers;
        /// <summary>
        /// Sequence keys that hold force-executing subscribers. The constructor stores the caller's
        /// list by reference and does not copy it.
        /// </summary>
        private List<int> forceExecutingSubscriberSequences;
        /// <summary>
        /// Highest force-executing sequence. It is null when there are none, and then the run loops
        /// stop at the first sequence after a subscriber finishes.
        /// </summary>
        private int? forceExecutingSubscriberMaxSequence;
        private PublisherDescriber publisherDescriber;
        /// <summary>
        /// New for each instance. It is passed to every service provider and to cancellation
        /// handlers so they can tell publications apart.
        /// </summary>
        private Guid messageId;
        private string messageName;

        /// <summary>
        /// Plain publish path. It converts the parameter, runs the subscribers with or without
        /// tracking, converts the result, and then substitutes DefaultReturn or a value-type
        /// default where needed.
        /// </summary>
        public object RunWithoutProvider(object parameter)
        {
            bool succeeded = false;
            //parameter preprocessing
            object latestResult;
            // The converter runs before the tracking branch, so the tracked parameter copies below
            // hold the caller's unconverted value while the subscribers receive the converted one.
            if (publisherDescriber.ParameterTypeConverter != null)
                latestResult = publisherDescriber.ParameterTypeConverter.Convert(parameter);
            else
                latestResult = parameter;

            if(trackingEnable)
            {
                // PrepareTrackingPool must run before EntryTime is set, because it replaces
                // trackingPackage with a new instance.
                PrepareTrackingPool();
                trackingPackage.EntryTime = DateTime.Now;
                if (parameter != null)
                {
                    if (trackingIncludeEntityDeepCopy)
                        trackingPackage.PublisherParameterDeepCopy = DeepCopy.Clone(parameter);
                    if (trackingIncludeEntityShadow)
                        trackingPackage.PublisherParameterShadow = parameter;
                }
                // succeeded is set only when a subscriber reports finished. The run method writes
                // it through the ref flag.
                latestResult = RunWithTracking(latestResult, ref succeeded);
            }
            else
                latestResult = RunWithoutTracking(latestResult, ref succeeded);

            // The return converter also runs when nothing finished, but the check below then
            // throws its output away.
            if (publisherDescriber.ReturnTypeConverter != null)
                latestResult = publisherDescriber.ReturnTypeConverter.Convert(latestResult);

            // When no subscriber finished, the caller gets the publisher's configured default,
            // whatever the last sequence returned.
            if (!succeeded)
                latestResult = publisherDescriber.DefaultReturn;

            // Example: ReturnType is int and DefaultReturn is null, so Activator.CreateInstance
            // gives 0 and the caller never gets null for a value type.
            if (latestResult == null && publisherDescriber.ReturnType != null && publisherDescriber.ReturnType.IsValueType)
                latestResult = Activator.CreateInstance(publisherDescriber.ReturnType);

            if (trackingEnable)
            {
                trackingPackage.ExitTime = DateTime.Now;
                if (latestResult != null)
                {
                    // The return copies use the ByPostSubscriber flags, whereas the parameter
                    // copies above use the plain entity flags.
                    if (trackingIncludeEntityDeepCopyByPostSubscriber)
                        trackingPackage.PublisherReturnDeepCopy = DeepCopy.Clone(latestResult);
                    if (trackingIncludeEntityShadowByPostSubscriber)
                        trackingPackage.PublisherReturnShadow = latestResult;
                }
                // Post-subscriber threads started inside RunWithTracking may be polling this flag.
                // They proceed only once the exit time and the return copies above are recorded.
                trackingPackage.PublisherReturned = true;
            }

            return latestResult;
        }

        /// <summary>
        /// Walks the sequences in ascending key order, because SortedList enumerates by key. It
        /// returns the result of the last sequence it ran in the normal phase. The caller's
        /// succeeded flag is passed as finished and becomes true once any subscriber finishes.
        /// </summary>
        private object RunWithoutTracking(object parameter, ref bool finished)
        {
            object latestResult = null;
            if (subscribers != null)
            {
                foreach (var sequenceItem in subscribers)
                {
                    // After a finish, only force-executing subscribers still run. Example: keys 1,
                    // 2, 3, 5 with force sequences [3] and max 3. Sequence 1 finishes, 2 is
                    // skipped, only the force-executing members of 3 run, and 5 ends the loop
                    // because 5 > 3.
                    if (finished)
                    {
                        if (!forceExecutingSubscriberMaxSequence.HasValue) break;
                        if (sequenceItem.Key > forceExecutingSubscriberMaxSequence && forceExecutingSubscriberMaxSequence.HasValue) break;
                        if (forceExecutingSubscriberSequences.Contains(sequenceItem.Key))
                        {
                            // Subscribers in the force phase cannot change latestResult. Their
                            // return values are ignored, so the caller still gets the finishing
                            // subscriber's result.
                            var subset = sequenceItem.Value.Where(i => i.ForceExecuting).ToList();
                            if (subset.Count == 1)
                                RunSingle(subset[0], parameter, ref finished);
                            else
                                RunBatch(subset, parameter, ref finished);
                        }
                        continue;
                    }

                    // latestResult is overwritten for every sequence. If sequence 1 returns "a"
                    // without finishing and sequence 2 returns "b" and finishes, the result is
                    // "b".
                    if (sequenceItem.Value.Count == 1)
                    {
                        latestResult = RunSingle(sequenceItem.Value[0], parameter, ref finished);
                    }
                    else
                    {
                        latestResult = RunBatch(sequenceItem.Value, parameter, ref finished);
                    }
                }
            }

            // Post-subscribers start after the sequence loop whether or not any subscriber
            // finished. They receive the converted parameter.
            if (postSubscribers != null)
            {
                foreach (var sequenceItem in postSubscribers)
                {
                    foreach (var j in sequenceItem.Value)
                    {
                        // Each post-subscriber gets a dedicated thread that nobody joins, so this
                        // method returns without waiting for it.
                        Thread postSubscriberThread = new Thread(PostSubscriber);
                        postSubscriberThread.Start(new object[] { j, parameter });
                    }
                }
            }

            return latestResult;
        }

        /// <summary>
        /// Shared between a batch's publisher thread and its tasks. It keeps the first finishing
        /// result and the tasks that Wait must join.
        /// </summary>
        private class RunningResultBox
        {
            public object Result { get; private set; }
            public bool Finished { get { return finished; } }
            /// <summary>
            /// Volatile so that threads polling Finished without a lock see the set made inside
            /// SetResult.
            /// </summary>
            private volatile bool finished = false;

            /// <summary>
            /// The list also serves as the lock object for Wait and AddSubscriberTask.
            /// </summary>
            public List<Task> SubscriberTasks { get; private set; }

            public void Wait()
            {
                lock (SubscriberTasks)
                {
                    if (SubscriberTasks.Count == 0)
                        return;
                    // Task.WaitAll throws an AggregateException if any task faulted or was
                    // cancelled. A task cancelled before it started is not an error, so only a
                    // faulted task surfaces here.
                    try
                    {
                        Task.WaitAll(SubscriberTasks.ToArray());
                    }
                    catch (AggregateException) when (!SubscriberTasks.Any(i => i.IsFaulted))
                    {
                    }
                }
            }

            /// <summary>
            /// A task handed in after the result is set is not recorded, so Wait does not join it
            /// even if it is still running.
            /// </summary>
            public void AddSubscriberTask(Task subscriberTask)
            {
                lock (SubscriberTasks)
                {
                    if (!finished)
                        SubscriberTasks.Add(subscriberTask);
                }
            }

            private object forLock = new object();
            public RunningResultBox()
            {
                SubscriberTasks = new List<Task>();
            }

            /// <summary>
            /// The first caller wins. The unlocked check is a fast path, the second check under
            /// forLock stops two racing finishers from both writing Result, and later results are
            /// dropped.
            /// </summary>
            public void SetResult(object result)
            {
                if (finished)
                    return;
                lock (forLock)
                {
                    if (finished)
                        return;
                    finished = true;
                    this.Result = result;
                }
            }
        }

        /// <summary>
        /// Runs every subscriber of one sequence. It sets finished and returns the shared result
        /// when any of them finishes, and otherwise returns null even if the subscribers returned
        /// values. All tasks it records are joined before it returns.
        /// </summary>
        private object RunBatch(List<SubscriberDescriber> subscribersInBatch, object parameter, ref bool finished)
        {
            object latestResult;
            var runningResult = new RunningResultBox();
            RunSingleSubscriber runSingleSubscriber = RunSingle;              
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                List<SubscriberDescriber> normalExecutingSubscribers;
                // In single-thread mode every subscriber runs in order on the calling thread,
                // whatever its parallel mode. No task is created and PostMultithread does not
                // throw.
                if (publisherDescriber.SingleThread)
                {
                    normalExecutingSubscribers = subscribersInBatch;
                }
                else
                {
                    normalExecutingSubscribers = new List<SubscriberDescriber>();
                    foreach (var subscriber in subscribersInBatch)
                    {
                        // When a task has already finished the message, break ends the loop. Later
                        // subscribers in the list, force-executing ones included, are neither
                        // started nor queued.
                        if (runningResult.Finished && !subscriber.ForceExecuting)
                            break;

                        switch (subscriber.ParallelRunning.Mode)
                        {
                            case SubscriberParallelRunningMode.CancellableMultithread:
                                // The tracking argument is null here, so cancellation changes no
                                // tracking item on this path.
                                var cancellableSubscriber = new CancellableMultithreadSubscriber(subscriber, null, runningResult, runSingleSubscriber);
                                runningResult.AddSubscriberTask(cancellableSubscriber.CreateTask(messageId, parameter, cancellationTokenSource));
                                break;
                            case SubscriberParallelRunningMode.Default:
                            case SubscriberParallelRunningMode.ForceInPublisherThread:
                                normalExecutingSubscribers.Add(subscriber);
                                break;
                            case SubscriberParallelRunningMode.PostMultithread:
                                // PostMultithread subscribers belong only in postSubscribers.
                                // Meeting one here aborts the batch, although tasks started
                                // earlier in the loop are already running.
                                throw new NotSupportedException(Properties.Resources.ExceptionText_Internal_PostSubsciberInNormalPool);
                            case SubscriberParallelRunningMode.SimpleMultithread:
                                var multiThreadSubscriber = new MultiThreadSubscriber(subscriber, null, runningResult, runSingleSubscriber);
                                runningResult.AddSubscriberTask(multiThreadSubscriber.CreateTask(messageId, parameter, cancellationTokenSource));
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }

                // Publisher-thread subscribers run after all tasks are started, so they overlap
                // with those tasks.
                if (normalExecutingSubscribers.Count > 0)
                {
                    foreach (var subscriber in normalExecutingSubscribers)
                    {
                        if (!runningResult.Finished)
                        {
                            bool localFinished = false;
                            // A local flag keeps the caller's finished untouched until the result
                            // box has accepted this result.
                            object localResult = RunSingle(subscriber, parameter, ref localFinished);
                            if (localFinished)
                            {
                                runningResult.SetResult(localResult);
                                // Cancelling signals the running tasks to cancel, and a task that
                                // has not yet started is cancelled unless it is force-executing.
                                cancellationTokenSource.Cancel();
                                finished = true;
                            }
                        }
                        else
                        {
                            // After a finish, force-executing subscribers still run here. Their
                            // results are discarded, but they can still set the caller's finished
                            // flag.
                            if (subscriber.ForceExecuting)
                                RunSingle(subscriber, parameter, ref finished);
                        }
                    }
                }

                //wait for the end
                runningResult.Wait();
                // The box can be finished by a task or by the publisher thread. The flag is read
                // only after Wait, so a finish by a late-running task is still seen.
                if (runningResult.Finished)
                {
                    finished = true;
                    latestResult = runningResult.Result;
                }
                else
                    latestResult = null;
            }
            return latestResult;
        }

        /// <summary>
        /// Runs one subscriber as a task in a batch and reports a finish into the shared result
        /// box. Cancel is reached through the token registration made in CreateTask.
        /// </summary>
        private class MultiThreadSubscriber
        {
            public SubscriberDescriber SubscriberDescriber { get; private set; }
            public LocalTrackingItemInternal Tracking { get; private set; }

            protected RunningResultBox ResultBox { get; private set; }

            /// <summary>
            /// Volatile because Cancel runs on whichever thread cancels the token source, while the
            /// task's own thread sets the field.
            /// </summary>
            protected volatile bool running;
            private RunSingleSubscriber runSingleSubscriber;

            private object result;
            /// <summary>
            /// The subscriber's own finish flag, which is separate from the batch caller's flag. It
            /// is copied into the box only when true.
            /// </summary>
            private bool finished;

            /// <summary>
            /// The token source is passed as the task state but the delegate ignores it. The token
            /// given to StartNew is CancellationToken.None for force-executing subscribers, so a
            /// cancel before start cannot stop them.
            /// </summary>
            public Task CreateTask(Guid messageId, object parameter, CancellationTokenSource tokenSource)
            {
                return Task.Factory.StartNew(new Action<object>(delegate (object arg)
                {
                    // If the token is already cancelled, Register runs Cancel at once on this
                    // thread. running is still false then, so neither the handler nor tracking is
                    // touched.
                    tokenSource.Token.Register(new Action(delegate () { Cancel(messageId); }));
                    running = true;
                    // The delegate is RunSingle or RunSingleWithTracking, depending on which batch
                    // runner built this object.
                    result = runSingleSubscriber(SubscriberDescriber, parameter, ref finished);
                    // Once the subscriber has returned it is no longer running, so a later
                    // cancellation, its own included, reaches neither HandlerForCanceling nor its
                    // tracking.
                    running = false;
                    if (finished)
                    {
                        ResultBox.SetResult(result);
                        // Cancelling the shared source fires Cancel on every registered sibling
                        // task. A task not yet started is cancelled by the token passed to
                        // StartNew, and never runs, unless its subscriber is force-executing.
                        tokenSource.Cancel();
                    }
                }), tokenSource, SubscriberDescriber.ForceExecuting ? CancellationToken.None : tokenSource.Token);
            }

            /// <summary>
            /// Called through the token registration. The subclass hook runs first, then a
            /// still-running subscriber's tracking item is marked Canceled.
            /// </summary>
            public void Cancel(Guid messageId)
            {
                InternalCancel(messageId);
                if (Tracking != null && running)
                    Tracking.ApplyRunningStatus(RunningStatus.Canceled);
            }

            /// <summary>
            /// No-op for simple multithread subscribers, which are only marked and never told to
            /// stop.
            /// </summary>
            protected virtual void InternalCancel(Guid messageId)
            {
            }

            public MultiThreadSubscriber(SubscriberDescriber subscriberDescriber, LocalTrackingItemInternal tracking, RunningResultBox resultBox, RunSingleSubscriber runSingleSubscriber)
            {
                this.SubscriberDescriber = subscriberDescriber;
                this.Tracking = tracking;
                this.ResultBox = resultBox;
                this.runSingleSubscriber = runSingleSubscriber;
            }
        }

        /// <summary>
        /// Adds a cancellation callback. While the subscriber is running, cancelling the batch
        /// calls its HandlerForCanceling with the message id.
        /// </summary>
        private class CancellableMultithreadSubscriber : MultiThreadSubscriber
        {
            protected override void InternalCancel(Guid messageId)
            {
                if (running)
                {
                    // With ExceptionTolerance set, exceptions from the handler go to
                    // ExceptionNotify, if one is set, or are dropped. Without it they propagate
                    // out of the CancellationTokenSource.Cancel call that triggered the callback.
                    if (SubscriberDescriber.ExceptionTolerance != null)
                    {
                        try
                        {
                            SubscriberDescriber.ParallelRunning.HandlerForCanceling(messageId);
                        }
                        catch (Exception ex)
                        {
                            if (SubscriberDescriber.ExceptionTolerance.ExceptionNotify != null)
                                SubscriberDescriber.ExceptionTolerance.ExceptionNotify(ex);
                        }
                    }
                    else
                        SubscriberDescriber.ParallelRunning.HandlerForCanceling(messageId);
                }
            }

            public CancellableMultithreadSubscriber(SubscriberDescriber subscriberDescriber, LocalTrackingItemInternal tracking, RunningResultBox resultBox, RunSingleSubscriber runSingleSubscriber) : base(subscriberDescriber, tracking, resultBox, runSingleSubscriber) { }
        }

        /// <summary>
        /// Shared signature of RunSingle and RunSingleWithTracking, so the task wrappers work for
        /// both the plain and the tracked paths.
        /// </summary>
        protected delegate object RunSingleSubscriber(SubscriberDescriber subscriber, object parameter, ref bool finished);

        /// <summary>
        /// Fires one subscriber by its firer type. Only the Return variants yield a value, and the
        /// error flag is discarded.
        /// </summary>
        private object RunSingle(SubscriberDescriber subscriber, object parameter, ref bool finished)
        {
            bool error = false;
            switch (subscriber.Firer.FirerType)
            {
                case SubscriberFirerType.SubscriberFirerWithParameter:
                    subscriber.Firer.Fire(parameter, ref finished, ref error);
                    return null;
                case SubscriberFirerType.SubscriberFirerWithParameterProvider:
                    // Each provider firing gets a new provider built from this instance's id and
                    // name, with no tracking attached.
                    subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName), ref finished, ref error);
                    return null;
                case SubscriberFirerType.SubscriberFirerWithParameterReturn:
                    return subscriber.Firer.Fire(parameter, ref finished, ref error);
                case SubscriberFirerType.SubscriberFirerWithParameterReturnProvider:
                    return subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName), ref finished, ref error);
                // An unknown firer type fires nothing and leaves finished unchanged.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Thread entry for a post-subscriber. The argument array is built as [subscriber,
        /// parameter] in RunWithoutTracking.
        /// </summary>
        void PostSubscriber(object parameters)
        {
            var arguments = (object[])parameters;
            var subscriber = (SubscriberDescriber)arguments[0];
            var parameter = arguments[1];
            // Both flags are locals that are dropped after the call, so a post-subscriber cannot
            // end the message or change its return value. Return values are ignored.
            bool finished = true;
            bool error = false;
            switch (subscriber.Firer.FirerType)
            {
                case SubscriberFirerType.SubscriberFirerWithParameter:
                case SubscriberFirerType.SubscriberFirerWithParameterReturn:
                    subscriber.Firer.Fire(parameter, ref finished, ref error);
                    break;
                case SubscriberFirerType.SubscriberFirerWithParameterProvider:
                case SubscriberFirerType.SubscriberFirerWithParameterReturnProvider:
                    subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName), ref finished, ref error);
                    break;
            }
        }

        /// <summary>
        /// Snapshots the subscriber registries so that later changes to them do not alter this
        /// publication. It also copies the tracking options into fields.
        /// </summary>
        public MessageInstance(SortedList<int, List<SubscriberDescriber>> subscribers, SortedList<int, List<SubscriberDescriber>> postSubscribers, List<int> forceExecutingSubscriberSequences, PublisherDescriber publisherDescriber, bool trackingEnable, bool trackingIncludeSubscribers, bool trackingIncludeSubscriberBehaviors, bool trackingIncludeEntityShadow, bool trackingIncludeEntityDeepCopy, bool trackingIncludeEntityShadowByPostSubscriber, bool trackingIncludeEntityDeepCopyByPostSubscriber)
        {
            // Each instance gets a new Guid, so two publications of the same message never share
            // an id.
            messageId = Guid.NewGuid();
            messageName = publisherDescriber.MessageName;

            // The shared registry is locked while it is copied, and each inner list is copied as
            // well. An empty registry leaves the field null rather than empty.
            lock (subscribers)
            {
                if (subscribers.Count > 0)
                {
                    this.subscribers = new SortedList<int, List<SubscriberDescriber>>(subscribers.Count);
                    foreach (var i in subscribers)
                    {
                        this.subscribers.Add(i.Key, new List<SubscriberDescriber>(i.Value));
                    }
                }
            }
            lock (postSubscribers)
            {
                if (postSubscribers.Count > 0)
                {
                    this.postSubscribers = new SortedList<int, List<SubscriberDescriber>>(postSubscribers.Count);
                    foreach (var j in postSubscribers)
                    {
                        this.postSubscribers.Add(j.Key, new List<SubscriberDescriber>(j.Value));
                    }
                }
            }

            this.forceExecutingSubscriberSequences = forceExecutingSubscriberSequences;
            // Computed once. Example: sequences [2, 7] give a max of 7, so once a subscriber has
            // finished, the run loops stop at the first key above 7.
            if (forceExecutingSubscriberSequences.Count > 0)
                forceExecutingSubscriberMaxSequence = forceExecutingSubscriberSequences.Max();
            this.publisherDescriber = publisherDescriber;
            this.trackingEnable = trackingEnable;
            this.trackingIncludeSubscribers = trackingIncludeSubscribers;
            this.trackingIncludeEntityDeepCopy = trackingIncludeEntityDeepCopy;
            this.trackingIncludeEntityShadow = trackingIncludeEntityShadow;
            this.trackingIncludeSubscriberBehaviors = trackingIncludeSubscriberBehaviors;
            this.trackingIncludeEntityDeepCopyByPostSubscriber = trackingIncludeEntityDeepCopyByPostSubscriber;
            this.trackingIncludeEntityShadowByPostSubscriber = trackingIncludeEntityShadowByPostSubscriber;
        }

        /// <summary>
        /// The Sequencer disposes every instance when its run ends, so a publisher path that threw
        /// still marks PublisherReturned and a tracked post-subscriber waiting for it goes on.
        /// </summary>
        public void Dispose()
        {
            if (trackingPackage != null)
                trackingPackage.PublisherReturned = true;
        }

        bool trackingEnable;
        bool trackingIncludeSubscribers;
        bool trackingIncludeSubscriberBehaviors;
        bool trackingIncludeEntityShadow;
        bool trackingIncludeEntityShadowByPostSubscriber;
        bool trackingIncludeEntityDeepCopy;
        bool trackingIncludeEntityDeepCopyByPostSubscriber;

        Dictionary<Guid, LocalTrackingItemInternal> trackingSubscribers;
        List<Guid> trackingItemSort;

        MessageInstanceTrackingProviderPackage trackingPackage;

        /// <summary>
        /// Publish path that also returns a service provider. Publisher-level executing tracking
        /// takes precedence over the constructor's trackingEnable.
        /// </summary>
        public InternalReturnWithInstanceServiceProvider RunWithProvider(object parameter)
        {
            if (publisherDescriber.ExecutingTrackingEnabled)//Full tracking in tracking item.
                return RunWithProvider_WithAllTracking(ref parameter);
            else if (trackingEnable)//Subscriber tracking only
                return RunWithProvider_WithSubscriberTracking(ref parameter);
            else//no tracking in tracking item
                return RunWithProvider_WithoutTracking(ref parameter);
        }

        /// <summary>
        /// Same steps as the untracked branch of RunWithoutProvider. The ref parameter receives the
        /// converted value.
        /// </summary>
        private InternalReturnWithInstanceServiceProvider RunWithProvider_WithoutTracking(ref object parameter)
        {
            bool succeeded = false;
            //parameter preprocessing
            if (publisherDescriber.ParameterTypeConverter != null)
                parameter = publisherDescriber.ParameterTypeConverter.Convert(parameter);

            var actualReturn = RunWithoutTracking(parameter, ref succeeded);
            if (publisherDescriber.ReturnTypeConverter != null)
                actualReturn = publisherDescriber.ReturnTypeConverter.Convert(actualReturn);

            if (!succeeded)
                actualReturn = publisherDescriber.DefaultReturn;

            if (actualReturn == null && publisherDescriber.ReturnType != null && publisherDescriber.ReturnType.IsValueType)
                actualReturn = Activator.CreateInstance(publisherDescriber.ReturnType);

            // The third argument is null, so this provider carries no tracking data.
            return new InternalReturnWithInstanceServiceProvider(new LocalModeInstanceServiceProvider(messageId, messageName, null), actualReturn);
        }

        /// <summary>
        /// Records only what the constructor flags request and returns a provider without tracking
        /// data. The tracked data stays visible to provider subscribers through the package.
        /// </summary>
        private InternalReturnWithInstanceServiceProvider RunWithProvider_WithSubscriberTracking(ref object parameter)
        {
            bool succeeded = false;
            PrepareTrackingPool();

            // Copies are taken before conversion, so they hold the caller's original parameter.
            if (parameter != null)
            {
                if (trackingIncludeEntityDeepCopy)
                    trackingPackage.PublisherParameterDeepCopy = DeepCopy.Clone(parameter);
                if (trackingIncludeEntityShadow)
                    trackingPackage.PublisherParameterShadow = parameter;
            }

            // EntryTime is recorded after any deep copy of the parameter and before conversion.
            trackingPackage.EntryTime = DateTime.Now;
            //parameter preprocessing
            if (publisherDescriber.ParameterTypeConverter != null)
                parameter = publisherDescriber.ParameterTypeConverter.Convert(parameter);

            var actualReturn = RunWithTracking(parameter, ref succeeded);
            if (publisherDescriber.ReturnTypeConverter != null)
                actualReturn = publisherDescriber.ReturnTypeConverter.Convert(actualReturn);

            if (!succeeded)
                actualReturn = publisherDescriber.DefaultReturn;

            if (actualReturn == null && publisherDescriber.ReturnType != null && publisherDescriber.ReturnType.IsValueType)
                actualReturn = Activator.CreateInstance(publisherDescriber.ReturnType);

            trackingPackage.ExitTime = DateTime.Now;
            // As in RunWithoutProvider, the return copies use the ByPostSubscriber flags.
            if (actualReturn != null)
            {
                if (trackingIncludeEntityDeepCopyByPostSubscriber)
                    trackingPackage.PublisherReturnDeepCopy = DeepCopy.Clone(actualReturn);
                if (trackingIncludeEntityShadowByPostSubscriber)
                    trackingPackage.PublisherReturnShadow = actualReturn;
            }
            trackingPackage.PublisherReturned = true;

            return new InternalReturnWithInstanceServiceProvider(new LocalModeInstanceServiceProvider(messageId, messageName, null), actualReturn);
        }

        /// <summary>
        /// Full tracking: it raises instance flags from the publisher settings, runs with tracking,
        /// and builds a provider that exposes the tracked data to the caller.
        /// </summary>
        private InternalReturnWithInstanceServiceProvider RunWithProvider_WithAllTracking(ref object parameter)
        {
            bool succeeded = false;
            // The pool is built before the flags below are raised, so the per-subscriber items
            // keep the constructor's deep-copy, shadow and behavior settings.
            PrepareTrackingPool();
            // These assignments change instance fields for the rest of this run.
            // trackingIncludeSubscribers is not raised, so with it off there is still no
            // subscriber pool.
            trackingEnable = true;
            if (publisherDescriber.ExecutingTrackingIncludeSubscriberBehaviors)
                trackingIncludeSubscriberBehaviors = true;
            // Deep copy takes precedence: shadow is raised only when the publisher does not ask
            // for a deep copy. A shadow flag already set by the constructor stays set.
            if (publisherDescriber.ExecutingTrackingIncludeEntityDeepCopy)
                trackingIncludeEntityDeepCopy = true;
            else if (publisherDescriber.ExecutingTrackingIncludeEntityShadow)
                trackingIncludeEntityShadow = true;

            if (parameter != null)
            {
                if (trackingIncludeEntityDeepCopy)
                    trackingPackage.PublisherParameterDeepCopy = DeepCopy.Clone(parameter);
                if (trackingIncludeEntityShadow)
                    trackingPackage.PublisherParameterShadow = parameter;
            }

            trackingPackage.EntryTime = DateTime.Now;

            //parameter preprocessing
            if (publisherDescriber.ParameterTypeConverter != null)
                parameter = publisherDescriber.ParameterTypeConverter.Convert(parameter);

            var actualReturn = RunWithTracking(parameter, ref succeeded);
            if (publisherDescriber.ReturnTypeConverter != null)
                actualReturn = publisherDescriber.ReturnTypeConverter.Convert(actualReturn);

            if (!succeeded)
                actualReturn = publisherDescriber.DefaultReturn;

            if (actualReturn == null && publisherDescriber.ReturnType != null && publisherDescriber.ReturnType.IsValueType)
                actualReturn = Activator.CreateInstance(publisherDescriber.ReturnType);

            trackingPackage.ExitTime = DateTime.Now;
            // Unlike the other tracked paths, the return copies here use the plain entity flags
            // that were raised above.
            if (actualReturn != null)
            {
                if (trackingIncludeEntityDeepCopy)
                    trackingPackage.PublisherReturnDeepCopy = DeepCopy.Clone(actualReturn);
                if (trackingIncludeEntityShadow)
                    trackingPackage.PublisherReturnShadow = actualReturn;
            }
            trackingPackage.PublisherReturned = true;

            // The provider exposes deep copies when the publisher asked for them, otherwise
            // shadows, otherwise no entity values at all.
            LocalModeInstanceServiceProvider providerToReturn = null;
            if (publisherDescriber.ExecutingTrackingIncludeEntityDeepCopy)
                providerToReturn = GenerateProvider(trackingPackage.PublisherParameterDeepCopy, trackingPackage.PublisherReturnDeepCopy, true, false);
            else if (publisherDescriber.ExecutingTrackingIncludeEntityShadow)
                providerToReturn = GenerateProvider(trackingPackage.PublisherParameterShadow, trackingPackage.PublisherReturnShadow, false, true);
            else
                providerToReturn = GenerateProvider(null, null, false, false);

            return new InternalReturnWithInstanceServiceProvider(providerToReturn, actualReturn);
        }

        /// <summary>
        /// Builds a caller-facing provider from the tracking package and per-subscriber snapshots.
        /// The entity arguments choose which kind of copies each subscriber item exposes.
        /// </summary>
        private LocalModeInstanceServiceProvider GenerateProvider(object parameter, object returnValue, bool entityDeepCopy, bool entityShadow)
        {
            List<LocalTrackingItem> subscribers;
            // The subscriber list is null when subscriber tracking is off. trackingItemSort is not
            // used here.
            if (trackingSubscribers != null)
            {
                subscribers = new List<LocalTrackingItem>(trackingSubscribers.Count);
                if (trackingSubscribers.Count > 0)
                {
                    foreach (var i in trackingSubscribers)
                    {
                        // Behaviors are included from the publisher setting, not from the instance
                        // flag.
                        subscribers.Add(i.Value.GetTrackingItem(publisherDescriber.ExecutingTrackingIncludeSubscriberBehaviors, entityDeepCopy, entityShadow));
                    }
                }
            }
            else
                subscribers = null;

            return new LocalModeInstanceServiceProvider(messageId, messageName,
                    new LocalTrackingProvider(subscribers,
                    publisherDescriber.ExecutingTrackingIncludePublisherBehaviors ? publisherDescriber.Behaviors : null,
                    publisherDescriber.ParameterType, publisherDescriber.ReturnType,
                    parameter, returnValue,
                    trackingPackage.EntryTime, trackingPackage.ExitTime));
        }

        /// <summary>
        /// Builds a new tracking package and, when subscriber tracking is on and subscribers exist,
        /// one tracking item per subscriber, in sequence order followed by post-subscribers.
        /// </summary>
        private void PrepareTrackingPool()//Will only be called when some kind of tracking will be running.
        {
            // The package is needed by every tracked run, even one with no subscribers. The
            // per-subscriber pool is built only when subscribers exist, so if
            // trackingIncludeSubscribers is on, trackingSubscribers is never null by the time the
            // loops below add to it.
            trackingPackage = new MessageInstanceTrackingProviderPackage();
            if (subscribers != null || postSubscribers != null)
            {
                if (!trackingIncludeSubscribers) return;
                trackingSubscribers = new Dictionary<Guid, LocalTrackingItemInternal>();
                trackingItemSort = new List<Guid>();
            }
            if (subscribers != null)
            {
                foreach (var i in subscribers)
                {
                    foreach (var j in i.Value)
                    {
                        // Dictionary.Add throws when the same subscriber Id appears twice, whether
                        // across sequences or in both lists.
                        trackingSubscribers.Add(j.Id,
                            new LocalTrackingItemInternal(j.Id, j.ParameterType, j.ReturnType,
                                trackingIncludeEntityDeepCopy, trackingIncludeEntityShadow, trackingIncludeSubscriberBehaviors,
                                j.Behaviors, RunningStatus.WaitingForRunning));
                        // trackingItemSort keeps the insertion order, because the dictionary keeps
                        // none that tracking consumers could rely on.
                        trackingItemSort.Add(j.Id);
                    }
                }
            }
            if (postSubscribers != null)
            {
                foreach (var i in postSubscribers)
                {
                    foreach (var j in i.Value)
                    {
                        // Post-subscriber items start in the Post status rather than
                        // WaitingForRunning.
                        trackingSubscribers.Add(j.Id,
                            new LocalTrackingItemInternal(j.Id, j.ParameterType, j.ReturnType,
                                trackingIncludeEntityDeepCopy, trackingIncludeEntityShadow, trackingIncludeSubscriberBehaviors,
                                j.Behaviors, RunningStatus.Post));
                        trackingItemSort.Add(j.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Tracked twin of RunWithoutTracking, with the same sequence and force-executing rules,
        /// using the tracked runners.
        /// </summary>
        private object RunWithTracking(object parameter, ref bool finished)
        {
            object latestResult = null;
            if (subscribers != null)
            {
                foreach (var sequenceItem in subscribers)
                {
                    if (finished)
                    {
                        if (!forceExecutingSubscriberMaxSequence.HasValue) break;
                        if (sequenceItem.Key > forceExecutingSubscriberMaxSequence && forceExecutingSubscriberMaxSequence.HasValue) break;
                        if (forceExecutingSubscriberSequences.Contains(sequenceItem.Key))
                        {
                            var subset = sequenceItem.Value.Where(i => i.ForceExecuting).ToList();
                            if (subset.Count == 1)
                            {
                                RunSingleWithTracking(subset[0], parameter, ref finished);
                            }
                            else
                            {
                                RunBatchWithTracking(subset, parameter, ref finished);
                            }
                        }
                        continue;
                    }

                    if (sequenceItem.Value.Count == 1)
                    {
                        latestResult = RunSingleWithTracking(sequenceItem.Value[0], parameter, ref finished);
                    }
                    else
                    {
                        latestResult = RunBatchWithTracking(sequenceItem.Value, parameter, ref finished);
                    }
                }
            }

            // Runs after the sequence loop and before any post-subscriber thread starts. Each item
            // decides for itself whether it counts as skipped.
            if (trackingSubscribers != null)
            {
                foreach (var i in trackingSubscribers.Values)
                {
                    i.ApplyRunningStatusToSkipped();
                }
            }

            if (postSubscribers != null)
            {
                foreach (var sequenceItem in postSubscribers)
                {
                    foreach (var j in sequenceItem.Value)
                    {
                        // The threads read the same shared package and pool. The package's
                        // PublisherReturned flag is set later by the caller or by Dispose.
                        Thread postSubscriberThread = new Thread(PostSubscriberWithTracking);
                        postSubscriberThread.Start(new object[] { j, parameter });
                    }
                }
            }

            return latestResult;
        }

        /// <summary>
        /// Same as RunBatch, except that tasks get their tracking item so a cancellation can mark
        /// them Canceled, and all firings go through RunSingleWithTracking.
        /// </summary>
        private object RunBatchWithTracking(List<SubscriberDescriber> subscribersInBatch, object parameter, ref bool finished)
        {
            object latestResult;
            var runningResult = new RunningResultBox();
            RunSingleSubscriber runSingleSubscriber = RunSingleWithTracking;
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                List<SubscriberDescriber> normalExecutingSubscribers;
                if (publisherDescriber.SingleThread)
                {
                    normalExecutingSubscribers = subscribersInBatch;
                }
                else
                {
                    normalExecutingSubscribers = new List<SubscriberDescriber>();
                    foreach (var subscriber in subscribersInBatch)
                    {
                        if (runningResult.Finished && !subscriber.ForceExecuting)
                            break;

                        LocalTrackingItemInternal tracking;
                        switch (subscriber.ParallelRunning.Mode)
                        {
                            case SubscriberParallelRunningMode.CancellableMultithread:
                                // The indexer does not fail here because PrepareTrackingPool added
                                // every subscriber of these lists.
                                tracking = trackingSubscribers != null ? trackingSubscribers[subscriber.Id] : null;
                                var cancellableSubscriber = new CancellableMultithreadSubscriber(subscriber, tracking, runningResult, runSingleSubscriber);
                                runningResult.AddSubscriberTask(cancellableSubscriber.CreateTask(messageId, parameter, cancellationTokenSource));
                                break;
                            case SubscriberParallelRunningMode.Default:
                            case SubscriberParallelRunningMode.ForceInPublisherThread:
                                normalExecutingSubscribers.Add(subscriber);
                                break;
                            case SubscriberParallelRunningMode.PostMultithread:
                                throw new NotSupportedException(Properties.Resources.ExceptionText_Internal_PostSubsciberInNormalPool);
                            case SubscriberParallelRunningMode.SimpleMultithread:
                                tracking = trackingSubscribers != null ? trackingSubscribers[subscriber.Id] : null;
                                var multiThreadSubscriber = new MultiThreadSubscriber(subscriber, tracking, runningResult, runSingleSubscriber);
                                runningResult.AddSubscriberTask(multiThreadSubscriber.CreateTask(messageId, parameter, cancellationTokenSource));
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }

                if (normalExecutingSubscribers.Count > 0)
                {
                    foreach (var subscriber in normalExecutingSubscribers)
                    {
                        if (!runningResult.Finished)
                        {
                            bool localFinished = false;
                            object localResult = RunSingleWithTracking(subscriber, parameter, ref localFinished);
                            if (localFinished)
                            {
                                runningResult.SetResult(localResult);
                                cancellationTokenSource.Cancel();
                                finished = true;
                            }
                        }
                        else
                        {
                            if (subscriber.ForceExecuting)
                                RunSingleWithTracking(subscriber, parameter, ref finished);
                        }
                    }
                }

                //wait for the end
                runningResult.Wait();
                if (runningResult.Finished)
                {
                    finished = true;
                    latestResult = runningResult.Result;
                }
                else
                    latestResult = null;
            }
            return latestResult;
        }

        /// <summary>
        /// Same dispatch as RunSingle, but provider firings get a tracking provider built at call
        /// time from the current pool and package.
        /// </summary>
        private object RunSingleWithTrackingInternal(SubscriberDescriber subscriber, object parameter, ref bool finished, ref bool error)
        {
            switch (subscriber.Firer.FirerType)
            {
                case SubscriberFirerType.SubscriberFirerWithParameter:
                    subscriber.Firer.Fire(parameter, ref finished, ref error);
                    return null;
                case SubscriberFirerType.SubscriberFirerWithParameterProvider:
                    // The generated provider is based on the pool as it is now, so it reflects
                    // which subscribers have already run.
                    subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName, MessageInstanceTrackingProvider.TrackingProviderGenerator(subscriber, trackingSubscribers, trackingItemSort, publisherDescriber, trackingPackage)), ref finished, ref error);
                    return null;
                case SubscriberFirerType.SubscriberFirerWithParameterReturn:
                    return subscriber.Firer.Fire(parameter, ref finished, ref error);
                case SubscriberFirerType.SubscriberFirerWithParameterReturnProvider:
                    return subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName, MessageInstanceTrackingProvider.TrackingProviderGenerator(subscriber, trackingSubscribers, trackingItemSort, publisherDescriber, trackingPackage)), ref finished, ref error);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Wraps a subscriber firing with tracking records when a pool exists. The task wrappers
        /// also call it, with their own finished flag.
        /// </summary>
        private object RunSingleWithTracking(SubscriberDescriber subscriber, object parameter, ref bool finished)
        {
            bool error = false;
            object result;
            if (trackingSubscribers != null)
            {
                result = null;
                var tracking = trackingSubscribers[subscriber.Id];
                try
                {
                    // Parameter, Running status and entry time are recorded before the firing, so
                    // a concurrent tracking view sees the subscriber as running.
                    tracking.ApplyParameter(parameter);
                    tracking.ApplyRunningStatus(RunningStatus.Running);
                    tracking.ApplyEntryTime(DateTime.Now);
                    result = RunSingleWithTrackingInternal(subscriber, parameter, ref finished, ref error);
                    return result;
                }
                finally
                {
                    // The finally block records the exit, the return and the status even when the
                    // firer throws. The exception still propagates, with the result left null.
                    tracking.ApplyExitTime(DateTime.Now);
                    tracking.ApplyReturn(result);
                    // The status checks run in order: a finished subscriber counts as DoneAndFinished
                    // even if it also reported an error. If it neither finished nor failed, it
                    // simply passed the message on.
                    if (finished)
                        tracking.ApplyRunningStatus(RunningStatus.DoneAndFinished);
                    else if (error)
                    {
                        tracking.ApplyRunningStatus(RunningStatus.Error);
                        tracking.ApplyException(subscriber.Firer.Exception);
                    }
                    else
                        tracking.ApplyRunningStatus(RunningStatus.DoneButNotFinished);
                }
            }
            else
                return RunSingleWithTrackingInternal(subscriber, parameter, ref finished, ref error);
        }

        /// <summary>
        /// Tracked twin of PostSubscriber. Local flags again keep a post-subscriber from affecting
        /// the publication's outcome.
        /// </summary>
        private void PostSubscriberWithTrackingInternal(SubscriberDescriber subscriber, object parameter)
        {
            bool finished = true;
            bool error = false;
            switch (subscriber.Firer.FirerType)
            {
                case SubscriberFirerType.SubscriberFirerWithParameter:
                case SubscriberFirerType.SubscriberFirerWithParameterReturn:
                    subscriber.Firer.Fire(parameter, ref finished, ref error);
                    break;
                case SubscriberFirerType.SubscriberFirerWithParameterProvider:
                case SubscriberFirerType.SubscriberFirerWithParameterReturnProvider:
                    if (subscriber.ExecutingTrackingEnabled)
                    {
                        // Post-subscribers start on their own threads before the publisher path
                        // finishes, so a tracking-enabled provider subscriber polls every 50 ms
                        // until PublisherReturned is set. This keeps its tracking view from being
                        // built before the publisher's exit time and return are recorded. Dispose
                        // sets PublisherReturned if the publisher path throws.
                        while (!trackingPackage.PublisherReturned)
                            System.Threading.Thread.Sleep(50);
                    }
                    // trackingPackage is not null here, because this path is reached only through
                    // RunWithTracking after PrepareTrackingPool.
                    subscriber.Firer.FireWithProvider(parameter, new LocalModeInstanceServiceProvider(messageId, messageName, MessageInstanceTrackingProvider.TrackingProviderGenerator(subscriber, trackingSubscribers, trackingItemSort, publisherDescriber, trackingPackage)), ref finished, ref error);
                    break;
            }
        }

        /// <summary>
        /// Thread entry for a tracked post-subscriber. The argument array is built as [subscriber,
        /// parameter] in RunWithTracking.
        /// </summary>
        private void PostSubscriberWithTracking(object parameters)
        {
            var arguments = (object[])parameters;
            var subscriber = (SubscriberDescriber)arguments[0];
            var parameter = arguments[1];
            if (trackingSubscribers != null)
            {
                // Every post-subscriber has an item, because PrepareTrackingPool adds all of them
                // to the pool.
                var tracking = trackingSubscribers[subscriber.Id];
                try
                {
                    tracking.ApplyParameter(parameter);
                    tracking.ApplyRunningStatus(RunningStatus.Running);
                    tracking.ApplyEntryTime(DateTime.Now);
                    PostSubscriberWithTrackingInternal(subscriber, parameter);
                }
                finally
                {
                    tracking.ApplyExitTime(DateTime.Now);
                    // A post-subscriber is always marked DoneAndFinished, even when it threw or reported
                    // an error.
                    tracking.ApplyRunningStatus(RunningStatus.DoneAndFinished);
                }
            }
            else
                PostSubscriberWithTrackingInternal(subscriber, parameter);
        }
    }
}
