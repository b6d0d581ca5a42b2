/*
 * Provides an in-process implementation of the framework's publish/subscribe registration, keeping
 * every registered subscriber and publisher in memory. Each register overload wraps the handler or
 * message name in a describer, adds it to the matching collection, indexes it in a dictionary
 * under the describer's Id and returns a ticket carrying that same Id, so either the ticket or the
 * bare Guid can later undo the registration. Subscriber overloads differ only in the describer
 * class and in which message-name matching helper they build, and the non-generic ones forward
 * with object type arguments. The constructor must build the sequencer collection before the
 * publisher collection, and Shutdown clears all five stores only the first time it runs.
 */
using System;
using System.Collections.Generic;
using PriroTia.Chorus.FrameworkBaseline;
using PriroTia.Chorus.InteroperationBaseline.MessageNameMatching;
using PriroTia.Chorus.Framework.LocalMode.SequencerManagement;
using PriroTia.Chorus.Framework.LocalMode.PublisherManagement;
using PriroTia.Chorus.Framework.LocalMode.SubscriberManagement;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.Framework.LocalMode.Properties;

namespace PriroTia.Chorus.Framework.LocalMode
{
    /// <summary>
    /// Keeps two stores per role, a collection object and an Id-keyed dictionary. Within this class
    /// the dictionaries are read only by the Unregister methods, which use them to find the
    /// describer that must be removed from the collection.
    /// </summary>
    public class LocalModeFramework : FrameworkBaseline.Framework
    {
        /// <summary>
        /// Keyed by the describer Id, which is also the ticket Id, so UnregisterPublisher can turn
        /// a Guid back into the describer it must remove from publisherCollection.
        /// </summary>
        InternalDictionary<PublisherDescriber> publisherDictionary = new InternalDictionary<PublisherDescriber>();
        /// <summary>
        /// Plays the same role for subscribers. Every RegisterSubscriber and RegisterVoidSubscriber
        /// overload that builds a describer adds it here right after adding it to
        /// subscriberCollection.
        /// </summary>
        InternalDictionary<SubscriberDescriber> subscriberDictionary = new InternalDictionary<SubscriberDescriber>();

        /// <summary>
        /// Because this field is static, a single AllMatching instance is shared by all
        /// LocalModeFramework instances. It is handed to every subscriber registered without a
        /// message name or matching helper, instead of a new helper being built per call.
        /// </summary>
        private static MatchingHelper messageNameAllMatchingHelper = new AllMatching();

        /// <summary>
        /// Guards only the read-and-set of IsShutdown in Shutdown; none of the register or
        /// unregister methods lock on it.
        /// </summary>
        object lockOfSystem = new object();

        /// <summary>
        /// Taken from sequencerCollection in the constructor and passed into PublisherCollection;
        /// this class does not read the field again after construction.
        /// </summary>
        private SequencerManagement.SequenceMatchHandler sequenceMatch;

        /// <summary>
        /// Construction order matters. sequencerCollection is created first because its
        /// GetSequenceMatchHandler result is needed to build publisherCollection, so moving the
        /// handler lookup above the sequencer line would call a method on a null property.
        /// </summary>
        public LocalModeFramework()
            : base()
        {
            // Version gets a default-constructed Version here, and nothing else in this class
            // changes it.
            Version = new Version();
            // The framework starts live; only Shutdown flips this flag.
            IsShutdown = false;
            // No other assignment exists, and the setter is private, so ProgramInstanceId stays
            // Guid.Empty for the object's whole life.
            ProgramInstanceId = Guid.Empty;
            // Each collection receives this framework instance as its owner argument.
            sequencerCollection = new SequencerCollection(this);
            sequenceMatch = sequencerCollection.GetSequenceMatchHandler();
            publisherCollection = new PublisherCollection(this, sequenceMatch);
            subscriberCollection = new SubscriberCollection(this);
        }

        internal Guid ProgramInstanceId { get; private set; }

        /// <summary>
        /// These collections are internal with private setters: other LocalMode types can reach
        /// them through the framework, but only the constructor assigns them.
        /// </summary>
        internal PublisherCollection publisherCollection { get; private set; }

        internal SubscriberCollection subscriberCollection { get; private set; }

        internal SequencerCollection sequencerCollection { get; private set; }

        /// <summary>
        /// Generic form with a caller-supplied MatchingHelper, which is used unchanged.
        /// Registration runs in a fixed order: build the describer, build the ticket from the
        /// describer's Id, ParameterType and ReturnType plus the same behaviors and handler, add
        /// the describer to subscriberCollection, then index it in subscriberDictionary under
        /// ticket.Id. Every other subscriber overload below repeats these steps and differs only in
        /// the describer class, the matching helper and whether behaviors is null.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            // A SubscriberWithProvider handler always gets the Provider describer variant, while
            // plain Subscriber handlers get SubscriberDescriberWithParameterReturn instead.
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                messageNameMatchingHelper, handler,
                 behaviors);
            // The ticket copies its Id and types from the describer rather than from TParameter
            // and TReturn directly, so the Id the caller later passes to UnregisterSubscriber is
            // exactly the dictionary key.
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            // The collection is updated before the dictionary, so if adding to
            // subscriberCollection throws, the dictionary line never runs and no Id entry is left
            // behind.
            subscriberCollection.Add(describer);
            // ticket.Id equals describer.Id here, since the ticket was built from it a line
            // earlier.
            subscriberDictionary.Add(ticket.Id, describer);
            // The returned ticket is the caller's handle for this registration; passing it to
            // UnregisterSubscriber(SubscriberTicket) undoes it through the same Id.
            return ticket;
        }

        /// <summary>
        /// Uses regular-expression or wildcard matching, chosen by messageNameMatching. If the
        /// value is unsupported, GetMessageNameCommonMatchingHelper throws while the describer's
        /// arguments are still being evaluated, so nothing is added to either store.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// A bare message name means exact-name matching: the helper is a new PrecisionMatching
        /// holding messageName.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// With no name and no helper, the subscriber is given the shared static AllMatching
        /// helper.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                messageNameAllMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Plain Subscriber counterpart of the overloads above: the describer is
        /// SubscriberDescriberWithParameterReturn and the ticket is typed on
        /// Subscriber&lt;TParameter, TReturn&gt;.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                messageNameMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// As with the provider version, an unsupported PrefabricatedMatchingMethod throws
        /// NotSupportedException before subscriberCollection or subscriberDictionary is touched.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Exact-name matching for a plain Subscriber handler, with a PrecisionMatching built from
        /// messageName.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                messageNameAllMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// The overloads from here down to the non-generic forwarders take no behaviors argument.
        /// They pass null both to the describer and to the ticket, so the two always see the same
        /// behaviors value.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                messageNameMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Example: a handler registered with "order.*" and Wildcard gets a WildcardMatching whose
        /// MyMessageName is "order.*".
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Both behaviors and name are absent here, so the describer gets the shared AllMatching
        /// helper and null behaviors.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler)
        {
            var describer = new SubscriberDescriberWithParameterReturnProvider<TParameter, TReturn>(
                messageNameAllMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                messageNameMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Example: a handler registered with the pattern "^order\d+$" and RegularExpression gets a
        /// RegularExpressionMatching whose MyMessageName is that pattern.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler)
        {
            var describer = new SubscriberDescriberWithParameterReturn<TParameter, TReturn>(
                messageNameAllMatchingHelper, handler, null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter, TReturn>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// The non-generic overloads fix both type arguments to object and forward the remaining
        /// parameters unchanged, so the registration steps and the matching-helper choice are
        /// identical to the generic forms. The explicit type arguments make each call bind to a
        /// generic overload rather than calling itself.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageNameMatchingHelper, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageName, messageNameMatching, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageName, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, behaviors);
        }

        /// <summary>
        /// Same forwarding for plain Subscriber&lt;object, object&gt; handlers, which therefore end
        /// up with the non-Provider describer.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageNameMatchingHelper, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageName, messageNameMatching, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, messageName, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, SubscriberBehaviorCollection behaviors)
        {
            return RegisterSubscriber<object, object>(handler, behaviors);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, MatchingHelper messageNameMatchingHelper)
        {
            return RegisterSubscriber<object, object>(handler, messageNameMatchingHelper);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            return RegisterSubscriber<object, object>(handler, messageName, messageNameMatching);
        }

        /// <summary>
        /// Example: RegisterSubscriber(handler, "x") becomes RegisterSubscriber&lt;object,
        /// object&gt;(handler, "x"), which builds a PrecisionMatching for "x" and null behaviors.
        /// </summary>
        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName)
        {
            return RegisterSubscriber<object, object>(handler, messageName);
        }

        public override SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler)
        {
            return RegisterSubscriber<object, object>(handler);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, MatchingHelper messageNameMatchingHelper)
        {
            return RegisterSubscriber<object, object>(handler, messageNameMatchingHelper);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            return RegisterSubscriber<object, object>(handler, messageName, messageNameMatching);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName)
        {
            return RegisterSubscriber<object, object>(handler, messageName);
        }

        public override SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler)
        {
            return RegisterSubscriber<object, object>(handler);
        }

        /// <summary>
        /// Void subscribers follow the same steps with the single-parameter describer classes. The
        /// ticket still receives describer.ReturnType, whatever value that describer reports for a
        /// handler without a return type.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                messageNameMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// The wildcard or regular-expression helper comes from the same switch as for
        /// return-valued subscribers, so the same values are accepted or rejected.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                messageNameAllMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Plain Subscriber&lt;TParameter&gt; handlers use SubscriberDescriberWithParameter, the
        /// non-Provider variant.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                messageNameMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, SubscriberBehaviorCollection behaviors)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                messageNameAllMatchingHelper, handler,
                 behaviors);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, behaviors, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Null behaviors go to both the describer and the ticket, as in the return-valued
        /// overloads without behaviors.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, MatchingHelper messageNameMatchingHelper)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                messageNameMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Uses the shared AllMatching helper and null behaviors, so the subscriber is built from
        /// no message name at all.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler)
        {
            var describer = new SubscriberDescriberWithParameterProvider<TParameter>(
                messageNameAllMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<SubscriberWithProvider<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, MatchingHelper messageNameMatchingHelper)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                messageNameMatchingHelper, handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                GetMessageNameCommonMatchingHelper(messageName, messageNameMatching), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                GetMessageNamePrecisionMatchingHelper(messageName), handler,
                 null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        public override SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler)
        {
            var describer = new SubscriberDescriberWithParameter<TParameter>(
                messageNameAllMatchingHelper, handler, null);
            var ticket = new SubscriberManagement.SubscriberTicket<Subscriber<TParameter>>(describer.Id, describer.ParameterType, describer.ReturnType, null, handler);
            subscriberCollection.Add(describer);
            subscriberDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// The non-generic void overloads forward with TParameter fixed to object. The explicit
        /// type argument binds each call to a generic RegisterVoidSubscriber.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageNameMatchingHelper, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, messageNameMatching, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageNameMatchingHelper, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, messageNameMatching, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, SubscriberBehaviorCollection behaviors)
        {
            return RegisterVoidSubscriber<object>(handler, behaviors);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, MatchingHelper messageNameMatchingHelper)
        {
            return RegisterVoidSubscriber<object>(handler, messageNameMatchingHelper);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, messageNameMatching);
        }

        /// <summary>
        /// Example: RegisterVoidSubscriber(handler, "x") becomes
        /// RegisterVoidSubscriber&lt;object&gt;(handler, "x"), which yields a PrecisionMatching for
        /// "x" and a SubscriberDescriberWithParameterProvider&lt;object&gt;.
        /// </summary>
        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName)
        {
            return RegisterVoidSubscriber<object>(handler, messageName);
        }

        public override SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler)
        {
            return RegisterVoidSubscriber<object>(handler);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, MatchingHelper messageNameMatchingHelper)
        {
            return RegisterVoidSubscriber<object>(handler, messageNameMatchingHelper);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            return RegisterVoidSubscriber<object>(handler, messageName, messageNameMatching);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName)
        {
            return RegisterVoidSubscriber<object>(handler, messageName);
        }

        public override SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler)
        {
            return RegisterVoidSubscriber<object>(handler);
        }

        /// <summary>
        /// Looks up the describer for subscriberId through MatchAndDelete. A null result means the
        /// Id is not in subscriberDictionary, for example after Shutdown has cleared it, and raises
        /// KeyNotFoundException with the resource message before subscriberCollection is touched.
        /// </summary>
        public override void UnregisterSubscriber(Guid subscriberId)
        {
            var subscriber = subscriberDictionary.MatchAndDelete(subscriberId);
            if (subscriber == null)
                throw new KeyNotFoundException(Resources.ExceptionText_CannotUnregisterSubscriber_NotFound);

            // Removal from subscriberCollection uses the describer returned by the lookup, so it
            // runs only when the Id was found.
            subscriberCollection.Remove(subscriber);
        }

        /// <summary>
        /// A null ticket is ignored without error, unlike an unknown Id, which throws through the
        /// Guid overload.
        /// </summary>
        public override void UnregisterSubscriber(SubscriberTicket subscriberTicket)
        {
            if (subscriberTicket == null)
                return;
            UnregisterSubscriber(subscriberTicket.Id);
        }

        /// <summary>
        /// Each call creates a new PrecisionMatching, with messageName assigned as given.
        /// </summary>
        private static MatchingHelper GetMessageNamePrecisionMatchingHelper(string messageName)
        {
            return new PrecisionMatching
            {
                MyMessageName = messageName
            };
        }

        /// <summary>
        /// Maps a PrefabricatedMatchingMethod to a new helper carrying messageName. Only
        /// RegularExpression and Wildcard are handled; every other value reaches the default branch
        /// and throws NotSupportedException.
        /// </summary>
        private static MatchingHelper GetMessageNameCommonMatchingHelper(string messageName, PrefabricatedMatchingMethod messageNameMatching)
        {
            switch (messageNameMatching)
            {
                case PrefabricatedMatchingMethod.RegularExpression:
                    return new RegularExpressionMatching
                    {
                        MyMessageName = messageName
                    };
                case PrefabricatedMatchingMethod.Wildcard:
                    return new WildcardMatching
                    {
                        MyMessageName = messageName
                    };
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Publisher registration adds to publisherCollection before the ticket exists, then
        /// indexes the describer by Id. The ticket carries describer.GenericExecutor, which is what the
        /// caller uses to publish.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<TParameter, TReturn> RegisterPublisher<TParameter, TReturn>(string messageName, PublisherBehaviorCollection behaviors)
        {
            // Publisher describers take the raw messageName; no matching helper is built for
            // publishers.
            var describer = new PublisherDescriberWithParameterReturn<TParameter, TReturn>(messageName, behaviors);
            // publisherCollection was constructed with the sequencer match handler, so each
            // publisher is added to a collection created with access to sequencerCollection's
            // handler.
            publisherCollection.Add(describer);
            // The ticket is built from describer.Id, so the ticket Id and the dictionary key always
            // agree.
            var ticket = new PublisherManagement.PublisherTicket<TParameter, TReturn>(describer.Id, behaviors, describer.GenericExecutor);
            publisherDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Same steps as the overload above, with null behaviors passed to both the describer and
        /// the ticket.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<TParameter, TReturn> RegisterPublisher<TParameter, TReturn>(string messageName)
        {
            var describer = new PublisherDescriberWithParameterReturn<TParameter, TReturn>(messageName, null);
            publisherCollection.Add(describer);
            var ticket = new PublisherManagement.PublisherTicket<TParameter, TReturn>(describer.Id, null, describer.GenericExecutor);
            publisherDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Object-typed forwarders whose explicit type arguments bind them to the generic
        /// RegisterPublisher.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<object, object> RegisterPublisher(string messageName, PublisherBehaviorCollection behaviors)
        {
            return RegisterPublisher<object, object>(messageName, behaviors);
        }

        public override InteroperationBaseline.PublisherTicket<object, object> RegisterPublisher(string messageName)
        {
            return RegisterPublisher<object, object>(messageName);
        }

        /// <summary>
        /// Void publishers use PublisherDescriberWithParameter and a single-type-argument ticket,
        /// with the same order of steps as RegisterPublisher.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<TParameter> RegisterVoidPublisher<TParameter>(string messageName, PublisherBehaviorCollection behaviors)
        {
            var describer = new PublisherDescriberWithParameter<TParameter>(messageName, behaviors);
            publisherCollection.Add(describer);
            var ticket = new PublisherManagement.PublisherTicket<TParameter>(describer.Id, behaviors, describer.GenericExecutor);
            publisherDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Null behaviors are passed to both the describer and the ticket.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<TParameter> RegisterVoidPublisher<TParameter>(string messageName)
        {
            var describer = new PublisherDescriberWithParameter<TParameter>(messageName, null);
            publisherCollection.Add(describer);
            var ticket = new PublisherManagement.PublisherTicket<TParameter>(describer.Id, null, describer.GenericExecutor);
            publisherDictionary.Add(ticket.Id, describer);
            return ticket;
        }

        /// <summary>
        /// Forwards with TParameter fixed to object.
        /// </summary>
        public override InteroperationBaseline.PublisherTicket<object> RegisterVoidPublisher(string messageName, PublisherBehaviorCollection behaviors)
        {
            return RegisterVoidPublisher<object>(messageName, behaviors);
        }

        public override InteroperationBaseline.PublisherTicket<object> RegisterVoidPublisher(string messageName)
        {
            return RegisterVoidPublisher<object>(messageName);
        }

        /// <summary>
        /// Mirrors UnregisterSubscriber for publishers: a lookup miss in publisherDictionary throws
        /// KeyNotFoundException and leaves publisherCollection unchanged, while a hit removes the
        /// returned describer from publisherCollection.
        /// </summary>
        public override void UnregisterPublisher(Guid publisherId)
        {
            var publisher = publisherDictionary.MatchAndDelete(publisherId);
            if (publisher == null)
                throw new KeyNotFoundException(Resources.ExceptionText_CannotUnregisterPublisher_NotFound);

            publisherCollection.Remove(publisher);
        }

        /// <summary>
        /// A null ticket returns silently; otherwise only the ticket's Id is used.
        /// </summary>
        public override void UnregisterPublisher(InteroperationBaseline.PublisherTicket publisherTicket)
        {
            if (publisherTicket == null)
                return;
            UnregisterPublisher(publisherTicket.Id);
        }

        /// <summary>
        /// Runs its clean-up at most once. The first caller sets IsShutdown inside the lock and
        /// goes on, and any concurrent or later caller sees true and returns immediately.
        /// </summary>
        public override void Shutdown()
        {
            lock (lockOfSystem)
            {
                if (IsShutdown)
                    return;

                IsShutdown = true;
            }

            // Clearing happens outside the lock, after the flag is set, so a second Shutdown
            // returns without waiting for it. Sequencers are cleared first, then publishers, then
            // subscribers, and each collection before its dictionary.
            sequencerCollection.Clear();
            publisherCollection.Clear();
            publisherDictionary.Clear();
            subscriberCollection.Clear();
            subscriberDictionary.Clear();
        }

        /// <summary>
        /// Public read, private write: it is false from the constructor, set to true only by
        /// Shutdown, and never reset in this class.
        /// </summary>
        public bool IsShutdown { get; private set; }
    }
}
