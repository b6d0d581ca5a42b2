namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Defines the status of the message handling.
    /// </summary>
    public enum RunningStatus : int
    {
        /// <summary>
        /// An error occurred and raised up to the publisher with the enabled full tracking pipeline.
        /// </summary>
        Error = 0,

        /// <summary>
        /// Finished calling all + subscribers.
        /// </summary>
        DoneAndFinished = 1,
        /// <summary>
        /// Finished calling all - subscribers (not sufficient to 1).
        /// </summary>
        DoneButNotFinished = 2,
        /// <summary>
        /// Subscriber is waiting for running.
        /// </summary>
        WaitingForRunning = 3,
        /// <summary>
        /// Subscriber is running.
        /// </summary>
        Running = 4,
        /// <summary>
        /// The running of the subscriber is skipped (under the single thread situation).
        /// </summary>
        Skipped = 5,
        /// <summary>
        /// The subscriber canceled the running.
        /// </summary>
        Canceled = 6,
        /// <summary>
        /// Killed by the publisher (exceed max number of unreported subscriber or exceed the waiting time) or the cancellation requested by the subscriber.
        /// </summary>
        Killed = 7,
        /// <summary>
        /// Posted for post-multithread running.
        /// </summary>
        Post = 8,
        /// <summary>
        /// This running is not tracked by this instance of Chorus Service.
        /// </summary>
        Unknown = 9,
    }
}
