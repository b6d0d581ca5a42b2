/*
 * Adapts the sequencer's two untyped run delegates to the typed Executor types, with one class for
 * publishers that return a value and one for those that don't. Each executor holds both delegates
 * and its publisher describer. It passes the describer on every call, so the sequencer receives
 * which publisher is running, and casts the object results back to the generic types. Shutdown
 * nulls all three fields, after which every call returns default or null without reaching the
 * delegates.
 */
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using LocalModeInterop = PriroTia.Chorus.Interoperation.LocalMode;
using CoreInterop = PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal class InternalExecutor<TParameter, TReturn> : LocalModeInterop.Executor<TParameter, TReturn>
    {
        /// <summary>
        /// Both delegates come from the sequencer's RunHandler and RunWithProviderHandler when the
        /// describer's GenerateExecuter builds this executor.
        /// </summary>
        private RunWithoutInstanceServiceProvider run;
        private RunWithInstanceServiceProvider runWithProvider;
        private PublisherDescriberWithParameterReturn<TParameter, TReturn> publisherDescriber;

        internal InternalExecutor(RunWithoutInstanceServiceProvider run, RunWithInstanceServiceProvider runWithProvider, PublisherDescriberWithParameterReturn<TParameter, TReturn> publisherDescriber)
        {
            this.run = run;
            this.runWithProvider = runWithProvider;
            this.publisherDescriber = publisherDescriber;
        }

        internal void Shutdown()
        {
            run = null;
            runWithProvider = null;
            publisherDescriber = null;
        }

        public override TReturn Execute(TParameter parameter)
        {
            // After Shutdown run is null, so this returns default(TReturn), for example 0 when
            // TReturn is int.
            if (run == null) return default(TReturn);
            return (TReturn) run(parameter, publisherDescriber);
        }

        public override CoreInterop.ReturnWithInstanceServiceProvider<TReturn> ExecuteWithProvider(TParameter parameter)
        {
            // Only run is tested, but the constructor and Shutdown set and clear run and
            // runWithProvider together.
            if (run == null) return null;
            var result = runWithProvider(parameter, publisherDescriber);
            // Rewraps the untyped result as the typed local-mode return, casting the provider to
            // LocalModeInstanceServiceProvider and the value to TReturn.
            return new LocalModeInterop.ReturnWithInstanceServiceProvider<TReturn>((LocalModeInstanceServiceProvider)result.InstanceServiceProvider, (TReturn)result.InstanceReturn);
        }

    }

    /// <summary>
    /// Variant for publishers with no return value; Execute ignores whatever run returns.
    /// </summary>
    internal class InternalExecutor<TParameter> : LocalModeInterop.Executor<TParameter>
    {
        private RunWithoutInstanceServiceProvider run;
        private RunWithInstanceServiceProvider runWithProvider;
        private PublisherDescriberWithParameter<TParameter> publisherDescriber;

        internal InternalExecutor(RunWithoutInstanceServiceProvider run, RunWithInstanceServiceProvider runWithProvider, PublisherDescriberWithParameter<TParameter> publisherDescriber)
        {
            this.run = run;
            this.runWithProvider = runWithProvider;
            this.publisherDescriber = publisherDescriber;
        }

        internal void Shutdown()
        {
            run = null;
            runWithProvider = null;
            publisherDescriber = null;
        }

        public override void Execute(TParameter parameter)
        {
            if (run == null) return;
            run(parameter, publisherDescriber);
        }

        public override CoreInterop.ReturnWithInstanceServiceProvider ExecuteWithProvider(TParameter parameter)
        {
            if (run == null) return null;
            var result = runWithProvider(parameter, publisherDescriber);
            // Only the instance service provider is carried over; the result's InstanceReturn is
            // not used.
            return new LocalModeInterop.ReturnWithInstanceServiceProvider((LocalModeInstanceServiceProvider)result.InstanceServiceProvider);
        }
    }
}
