/*
 * Turns a subscriber's handler and behavior collection into a descriptor the framework uses when
 * dispatching messages. The abstract base gives each instance a new Guid, which alone decides
 * equality and hashing, and matches message names through a MatchingHelper. Its constructor reads
 * the behaviors, keyed by BehaviorType, into settings such as force execution, sequence, exception
 * tolerance, type converters, parallel mode, result checking and tracking flags. The four generic
 * subclasses, one per handler shape, then build a SubscriberFirer from those settings, which are
 * already set because the base constructor runs first.
 */
using System;
using System.Collections.Generic;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.InteroperationBaseline.MessageNameMatching;
using PriroTia.Chorus.Interoperation.LocalMode;
using LocalSubscriberExecutingTrackingBehavior = PriroTia.Chorus.Interoperation.LocalMode.SubscriberExecutingTrackingBehavior;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    internal abstract class SubscriberDescriber
    {
        /// <summary>
        /// A new Guid is made in the constructor and cannot change, so each descriptor equals only
        /// itself.
        /// </summary>
        public Guid Id { get; private set; }
        private MatchingHelper messageNameMatchingHelper;
        /// <summary>
        /// Set only by the subclass constructors, after the base constructor has read the
        /// behaviors.
        /// </summary>
        public SubscriberFirer Firer { get; protected set; }
        public bool ForceExecuting { get; private set; }
        /// <summary>
        /// Stays 0 when no SequenceBehavior is given.
        /// </summary>
        public int Sequence { get; private set; }
        /// <summary>
        /// This and the two converter properties below stay null when their behavior is absent, and
        /// are passed to the firer as they are.
        /// </summary>
        public SubscriberExceptionToleranceBehavior ExceptionTolerance { get; private set; }
        public SubscriberReturnTypeConverterBehavior ReturnTypeConverter { get; private set; }
        public SubscriberParameterTypeConverterBehavior ParameterTypeConverter { get; private set; }
        /// <summary>
        /// Never null after construction: it takes the given behavior, a replacement for it, or the
        /// Default mode.
        /// </summary>
        public SubscriberParallelRunningBehavior ParallelRunning { get; private set; }
        public bool ExecutingTrackingEnabled { get; private set; }
        public bool ExecutingTrackingIncludePublisherBehaviors { get; private set; }
        /// <summary>
        /// Can only be true when a LocalMode tracking behavior is present.
        /// </summary>
        public bool ExecutingTrackingIncludeSubscribers { get; private set; }
        /// <summary>
        /// Set only when IncludeSubscribers is on; otherwise it stays false whatever the behavior
        /// says.
        /// </summary>
        public bool ExecutingTrackingIncludeSubscriberBehaviors { get; private set; }
        /// <summary>
        /// This and ExecutingTrackingIncludeEntityShadow are never both true, because one switch
        /// sets at most one of them.
        /// </summary>
        public bool ExecutingTrackingIncludeEntityDeepCopy { get; private set; }
        public bool ExecutingTrackingIncludeEntityShadow { get; private set; }
        /// <summary>
        /// True only for the PostMultithread parallel mode.
        /// </summary>
        public bool PostSubscriber { get; private set; }
        /// <summary>
        /// Never null: falls back to the default result check when no such behavior is given.
        /// </summary>
        public SubscriberDealingResultCheckHelperBehavior DealingResult { get; private set; }
        public Type ParameterType { get; private set; }
        public Type ReturnType { get; private set; }
        /// <summary>
        /// Stays null when the given collection is null or empty.
        /// </summary>
        public SubscriberBehaviorCollection Behaviors { get; private set; }

        /// <summary>
        /// Compares Id only, so a different instance with equal settings is still unequal;
        /// GetHashCode uses the same Id to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            SubscriberDescriber comparer = obj as SubscriberDescriber;
            if (comparer == null)
                return false;
            else
                return comparer.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return "SubscriberDescriber: " + messageNameMatchingHelper.ToString();
        }

        public bool NameMatch(string messageName)
        {
            return messageNameMatchingHelper.Match(messageName);
        }

        protected SubscriberDescriber(MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors, Type parameterType, Type returnType)
        {
            Id = Guid.NewGuid();
            this.messageNameMatchingHelper = messageNameMatchingHelper;
            ParameterType = parameterType;
            ReturnType = returnType;

            // A null or empty collection goes to the else branch, which sets only the parallel
            // mode and the result check.
            if (behaviors != null && behaviors.Count > 0)
            {
                Behaviors = behaviors;
                Dictionary<Type, SubscriberBehavior> behaviorSorted = new Dictionary<Type, SubscriberBehavior>();
                foreach (SubscriberBehavior behavior in behaviors)
                {
                    // Dictionary.Add throws ArgumentException when two behaviors share a
                    // BehaviorType, so a collection may hold at most one behavior of each kind.
                    behaviorSorted.Add(behavior.BehaviorType, behavior);
                }

                #region SubscriberForceExecutionBehavior
                // Only the presence of this behavior matters; its contents are not read.
                if (behaviorSorted.ContainsKey(typeof(SubscriberForceExecutionBehavior)))
                {
                    ForceExecuting = true;
                } 
                #endregion
                #region SequenceBehavior
                if (behaviorSorted.ContainsKey(typeof(SequenceBehavior)))
                {
                    // Only the behavior's Sequence number is kept, not the behavior itself.
                    Sequence = ((SequenceBehavior)behaviorSorted[typeof(SequenceBehavior)]).Sequence;
                }
                #endregion
                #region SubscriberExceptionToleranceBehavior
                if (behaviorSorted.ContainsKey(typeof(SubscriberExceptionToleranceBehavior)))
                {
                    ExceptionTolerance = (SubscriberExceptionToleranceBehavior)behaviorSorted[typeof(SubscriberExceptionToleranceBehavior)];
                }
                #endregion
                #region SubscriberReturnTypeConverterBehavior
                if (behaviorSorted.ContainsKey(typeof(SubscriberReturnTypeConverterBehavior)))
                {
                    ReturnTypeConverter = (SubscriberReturnTypeConverterBehavior)behaviorSorted[typeof(SubscriberReturnTypeConverterBehavior)];
                }
                #endregion
                #region SubscriberParameterTypeConverterBehavior
                if (behaviorSorted.ContainsKey(typeof(SubscriberParameterTypeConverterBehavior)))
                {
                    ParameterTypeConverter = (SubscriberParameterTypeConverterBehavior)behaviorSorted[typeof(SubscriberParameterTypeConverterBehavior)];
                }
                #endregion
                #region SubscriberParallelRunningBehavior
                if (behaviorSorted.ContainsKey(typeof(SubscriberParallelRunningBehavior)))
                {
                    ParallelRunning = (SubscriberParallelRunningBehavior)behaviorSorted[typeof(SubscriberParallelRunningBehavior)];
                    // CancellableMultithread is downgraded to SimpleMultithread when force execution
                    // is on.
                    if (ParallelRunning.Mode == SubscriberParallelRunningMode.CancellableMultithread)
                    {
                        // This check needs ForceExecuting already set, which is why the
                        // force-execution region runs before this one.
                        if (ForceExecuting)
                            ParallelRunning = new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.SimpleMultithread);
                    }
                    else if (ParallelRunning.Mode == SubscriberParallelRunningMode.PostMultithread)
                    {
                        // PostMultithread mode also turns force execution on, even without a
                        // force-execution behavior.
                        PostSubscriber = true;
                        ForceExecuting = true;
                    }
                }
                else
                {
                    // Default is the mode whenever behaviors are given but none sets
                    // parallel running.
                    ParallelRunning = new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.Default);
                }
                #endregion
                #region SubscriberDealingResultCheckHelperBehavior
                // A supplied result-check behavior replaces the default; without one the default
                // object is created.
                if (behaviorSorted.ContainsKey(typeof(SubscriberDealingResultCheckHelperBehavior)))
                {
                    DealingResult = (SubscriberDealingResultCheckHelperBehavior)behaviorSorted[typeof(SubscriberDealingResultCheckHelperBehavior)];
                }
                else
                {
                    DealingResult = new SubscriberDealingResultCheckHelperDefaultBehavior();
                }
                #endregion
                #region SubscriberExecutingTrackingBehavior/LocalSubscriberExecutingTrackingBehavior
                // The LocalMode tracking behavior is checked before the baseline one, so if both
                // are present only the LocalMode settings apply.
                if (behaviorSorted.ContainsKey(typeof(LocalSubscriberExecutingTrackingBehavior)))
                {
                    ExecutingTrackingEnabled = true;
                    LocalSubscriberExecutingTrackingBehavior localSubscriberTrackingBehavior = (LocalSubscriberExecutingTrackingBehavior)behaviorSorted[typeof(LocalSubscriberExecutingTrackingBehavior)];
                    ExecutingTrackingIncludePublisherBehaviors = localSubscriberTrackingBehavior.IncludePublisherBehaviors;
                    if (localSubscriberTrackingBehavior.IncludeSubscribers)
                    {
                        ExecutingTrackingIncludeSubscribers = true;
                        ExecutingTrackingIncludeSubscriberBehaviors = localSubscriberTrackingBehavior.IncludeSubscriberBehaviors;
                    }
                    // Any IncludeEntity value other than DeepCopy or Shadow leaves both entity
                    // flags false, so the tracking provider gets no parameter or return value.
                    switch (localSubscriberTrackingBehavior.IncludeEntity)
                    {
                        case EntityTrackingMode.DeepCopy:
                            ExecutingTrackingIncludeEntityDeepCopy = true;
                            break;
                        case EntityTrackingMode.Shadow:
                            ExecutingTrackingIncludeEntityShadow = true;
                            break;
                    }
                }
                else
                {
                    // The baseline tracking behavior turns tracking on but sets no include flags,
                    // so the provider then carries only times and types.
                    if (behaviorSorted.ContainsKey(typeof(PriroTia.Chorus.InteroperationBaseline.SubscriberExecutingTrackingBehavior)))
                    {
                        ExecutingTrackingEnabled = true;
                    }
                } 
                #endregion
            }
            else
            {
                // With no behaviors, tracking, force execution and the post-subscriber flag stay
                // false and all converters stay null.
                ParallelRunning = new SubscriberParallelRunningBehavior(SubscriberParallelRunningMode.Default);
                DealingResult = new SubscriberDealingResultCheckHelperDefaultBehavior();
            }
        }
    }

    /// <summary>
    /// Describes a handler that takes a parameter and returns nothing; ReturnType is left null.
    /// </summary>
    internal class SubscriberDescriberWithParameter<TParameter> : SubscriberDescriber
    {
        public SubscriberDescriberWithParameter(MatchingHelper messageNameMatchingHelper, Subscriber<TParameter> handler, SubscriberBehaviorCollection behaviors)
            : base(messageNameMatchingHelper, behaviors, typeof(TParameter), null)
        {
            Firer = new SubscriberFirerWithParameter<TParameter>(handler, ParameterTypeConverter, ExceptionTolerance, DealingResult);
        }
    }

    /// <summary>
    /// Describes a handler that takes a parameter and returns a value, so its firer also gets the
    /// return-type converter.
    /// </summary>
    internal class SubscriberDescriberWithParameterReturn<TParameter, TReturn> : SubscriberDescriber
    {
        public SubscriberDescriberWithParameterReturn(MatchingHelper messageNameMatchingHelper, Subscriber<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors)
            : base(messageNameMatchingHelper, behaviors, typeof(TParameter), typeof(TReturn))
        {
            Firer = new SubscriberFirerWithParameterReturn<TParameter, TReturn>(handler, ParameterTypeConverter, ReturnTypeConverter, ExceptionTolerance, DealingResult);
        }
    }

    /// <summary>
    /// Like the parameter-only describer, but its firer wraps a handler of the provider form.
    /// </summary>
    internal class SubscriberDescriberWithParameterProvider<TParameter> : SubscriberDescriber
    {
        public SubscriberDescriberWithParameterProvider(MatchingHelper messageNameMatchingHelper, SubscriberWithProvider<TParameter> handler, SubscriberBehaviorCollection behaviors)
            : base(messageNameMatchingHelper, behaviors, typeof(TParameter), null)
        {
            Firer = new SubscriberFirerWithParameterProvider<TParameter>(handler, ParameterTypeConverter, ExceptionTolerance, DealingResult);
        }
    }

    /// <summary>
    /// The provider-form handler with a return value, whose firer gets both type converters.
    /// </summary>
    internal class SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn> : SubscriberDescriber
    {
        public SubscriberDescriberWithParameterReturnProvider(MatchingHelper messageNameMatchingHelper, SubscriberWithProvider<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors)
            : base(messageNameMatchingHelper, behaviors, typeof(TParameter), typeof(TReturn))
        {
            Firer = new SubscriberFirerWithParameterReturnProvider<TParameter, TReturn>(handler, ParameterTypeConverter, ReturnTypeConverter, ExceptionTolerance, DealingResult);
        }
    }


}
