/*
 * Describes one published message: its name, parameter and return types, and settings read once
 * from its behavior collection, such as type converters, execution-tracking options, a default
 * return and single-thread mode. The abstract base does that reading in its constructor. Two
 * generic subclasses, with and without a return type, each own an InternalExecutor that
 * GenerateExecuter builds from a sequencer's run handlers and this describer, so executor calls
 * reach the sequencer carrying it. Executor is null until GenerateExecuter runs and again after
 * Shutdown.
 */
using System;
using System.Collections.Generic;
using PriroTia.Chorus.Interoperation.LocalMode;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;
using LocalModeInterop = PriroTia.Chorus.Interoperation.LocalMode;
using CoreInterop = PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.PublisherManagement
{
    internal abstract class PublisherDescriber
    {
        public string MessageName { get; private set; }

        public PublisherReturnTypeConverterBehavior ReturnTypeConverter { get; private set; }
        public PublisherParameterTypeConverterBehavior ParameterTypeConverter { get; private set; }
        /// <summary>
        /// True when either tracking behavior is present; the Include flags below are set only from
        /// the local-mode tracking behavior.
        /// </summary>
        public bool ExecutingTrackingEnabled { get; private set; }
        public bool ExecutingTrackingIncludePublisherBehaviors { get; private set; }
        public bool ExecutingTrackingIncludeSubscribers { get; private set; }
        public bool ExecutingTrackingIncludeSubscriberBehaviors { get; private set; }
        public bool ExecutingTrackingIncludeEntityDeepCopy { get; private set; }
        public bool ExecutingTrackingIncludeEntityShadow { get; private set; }

        public Type ParameterType { get; private set; }
        public Type ReturnType { get; private set; }
        public PublisherBehaviorCollection Behaviors { get; private set; }
        public object DefaultReturn { get; private set; }
        public bool SingleThread { get; private set; }

        public abstract CoreInterop.Executor Executor { get; }
        internal abstract void GenerateExecuter(Sequencer sequencer);
        protected abstract void ShutdownExecutor();
        /// <summary>
        /// Set to a new Guid in the constructor; Equals and GetHashCode compare only this, so two
        /// describers with the same MessageName are still unequal.
        /// </summary>
        public Guid Id { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as PublisherDescriber;
            if (other == null) return false;
            return other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return "PublisherDescriber: " + MessageName;
        }

        protected PublisherDescriber(string messageName, PublisherBehaviorCollection behaviors, Type parameterType, Type returnType)
        {
            Id = Guid.NewGuid();
            MessageName = messageName;
            ParameterType = parameterType;
            ReturnType = returnType;

            // A null or empty collection leaves Behaviors null and every setting at its default of
            // false or null.
            if (behaviors != null && behaviors.Count > 0)
            {
                Behaviors = behaviors;

                // Keys each behavior by its BehaviorType property so settings can be found by
                // exact type; Dictionary.Add throws if two behaviors report the same BehaviorType.
                var dic = new Dictionary<Type, PublisherBehavior>();
                foreach (var item in behaviors)
                {
                    dic.Add(item.BehaviorType, item);
                }

                if (dic.ContainsKey(typeof(PublisherReturnTypeConverterBehavior)))
                {
                    ReturnTypeConverter = (PublisherReturnTypeConverterBehavior)dic[typeof(PublisherReturnTypeConverterBehavior)];
                }

                if (dic.ContainsKey(typeof(PublisherParameterTypeConverterBehavior)))
                {
                    ParameterTypeConverter = (PublisherParameterTypeConverterBehavior)dic[typeof(PublisherParameterTypeConverterBehavior)];
                }

                // The local-mode tracking behavior is checked first, so if both tracking behaviors
                // are present the baseline one is ignored.
                if (dic.ContainsKey(typeof(LocalModeInterop.PublisherExecutingTrackingBehavior)))
                {
                    ExecutingTrackingEnabled = true;
                    var tracking = (LocalModeInterop.PublisherExecutingTrackingBehavior)dic[typeof(LocalModeInterop.PublisherExecutingTrackingBehavior)];
                    ExecutingTrackingIncludePublisherBehaviors = tracking.IncludePublisherBehaviors;
                    // Subscriber-behavior tracking is read only when subscribers are tracked;
                    // IncludeSubscribers false with IncludeSubscriberBehaviors true leaves both
                    // flags false.
                    if (tracking.IncludeSubscribers)
                    {
                        ExecutingTrackingIncludeSubscribers = true;
                        ExecutingTrackingIncludeSubscriberBehaviors = tracking.IncludeSubscriberBehaviors;
                    }
                    // At most one entity flag is set; any other IncludeEntity value sets neither.
                    switch(tracking.IncludeEntity)
                    {
                        case EntityTrackingMode.DeepCopy:
                            ExecutingTrackingIncludeEntityDeepCopy=true;
                            break;
                        case EntityTrackingMode.Shadow:
                            ExecutingTrackingIncludeEntityShadow=true;
                            break;
                    }
                }
                else if (dic.ContainsKey(typeof(CoreInterop.PublisherExecutingTrackingBehavior)))
                {
                    // The baseline tracking behavior only turns tracking on; every Include flag
                    // stays false.
                    ExecutingTrackingEnabled = true;
                }

                if (dic.ContainsKey(typeof(PublisherDefaultReturnBehavior)))
                {
                    DefaultReturn = ((PublisherDefaultReturnBehavior)dic[typeof(PublisherDefaultReturnBehavior)]).DefaultReturn;
                }
                // Only the presence of this behavior matters; nothing is read from it.
                if (dic.ContainsKey(typeof(PublisherSingleThreadBehavior)))
                {
                    SingleThread = true;
                }
            }
        }

        /// <summary>
        /// The subclass shuts down its executor and drops the reference; calling again does nothing
        /// because the executor is then null.
        /// </summary>
        public void Shutdown()
        {
            ShutdownExecutor();
        }

    }

    internal class PublisherDescriberWithParameter<TParameter>: PublisherDescriber
    {
        InternalExecutor<TParameter> executor;

        /// <summary>
        /// Passes null as the return type, so ReturnType is null for this variant.
        /// </summary>
        public PublisherDescriberWithParameter(string messageName, PublisherBehaviorCollection behaviors)
            : base(messageName, behaviors, typeof(TParameter), null)
        { }

        /// <summary>
        /// Null before GenerateExecuter and after Shutdown; GenericExecutor returns the same object
        /// typed.
        /// </summary>
        public override CoreInterop.Executor Executor
        {
            get { return executor; }
        }

        public InternalExecutor<TParameter> GenericExecutor
        {
            get { return executor; }
        }

        protected override void ShutdownExecutor()
        {
            if (executor != null)
            {
                executor.Shutdown();
                executor = null;
            }
        }

        internal override void GenerateExecuter(Sequencer sequencer)
        {
            // Assigning replaces any earlier executor reference; the new executor captures the
            // sequencer's two handlers and this describer.
            executor = new InternalExecutor<TParameter>(sequencer.RunHandler, sequencer.RunWithProviderHandler, this);
        }
    }

    internal class PublisherDescriberWithParameterReturn<TParameter, TReturn>: PublisherDescriber
    {
        InternalExecutor<TParameter, TReturn> executor;

        public PublisherDescriberWithParameterReturn(string messageName, PublisherBehaviorCollection behaviors)
            :base(messageName, behaviors, typeof(TParameter), typeof(TReturn))
        {}

        public override CoreInterop.Executor Executor
        {
            get { return executor; }
        }

        public InternalExecutor<TParameter, TReturn> GenericExecutor
        {
            get { return executor; }
        }

        protected override void ShutdownExecutor()
        {
            if (executor != null)
            {
                executor.Shutdown();
                executor = null;
            }
        }

        internal override void GenerateExecuter(Sequencer sequencer)
        {
            // Same as the parameter-only form, except that TReturn lets Execute cast results to
            // the publisher's return type.
            executor = new InternalExecutor<TParameter, TReturn>(sequencer.RunHandler, sequencer.RunWithProviderHandler, this);
        }
    }
}
