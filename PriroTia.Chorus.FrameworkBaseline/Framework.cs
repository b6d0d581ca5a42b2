using System;
using PriroTia.Chorus.InteroperationBaseline;
using PriroTia.Chorus.InteroperationBaseline.MessageNameMatching;

namespace PriroTia.Chorus.FrameworkBaseline
{
    /// <summary>
    /// Represents an abstract framework instance.
    /// </summary>
    public abstract class Framework
    {
        /// <summary>
        /// Shuts down the framework. All tickets will become useless after Shutdown.
        /// </summary>
        public abstract void Shutdown();

        #region RegisterPublisher, overloads without generics parameters
        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <returns>A dynamic ticket for the publisher.</returns>
        public abstract PublisherTicket<object, object> RegisterPublisher(string messageName);

        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <param name="behaviors">Behaviors of the publisher.</param>
        /// <returns>A dynamic ticket for the publisher.</returns>
        public abstract PublisherTicket<object, object> RegisterPublisher(string messageName, PublisherBehaviorCollection behaviors);
       #endregion

        #region RegisterPublisher, overloads with generics parameters
        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of publishing message.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of publishing message.</typeparam>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <returns>A strong typed ticket for the publisher.</returns>
        public abstract PublisherTicket<TParameter, TReturn> RegisterPublisher<TParameter, TReturn>(string messageName);

        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of publishing message.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of publishing message.</typeparam>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <param name="behaviors">Behaviors of the publisher.</param>
        /// <returns>A strong typed ticket for the publisher.</returns>
        public abstract PublisherTicket<TParameter, TReturn> RegisterPublisher<TParameter, TReturn>(string messageName, PublisherBehaviorCollection behaviors);
        #endregion

        #region RegisterVoidPublisher, overloads without generics parameters
        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <returns>A dynamic ticket for the publisher.</returns>
        public abstract PublisherTicket<object> RegisterVoidPublisher(string messageName);

        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <param name="behaviors">Behaviors of the publisher.</param>
        /// <returns>A dynamic ticket for the publisher.</returns>
        public abstract PublisherTicket<object> RegisterVoidPublisher(string messageName, PublisherBehaviorCollection behaviors);
        #endregion

        #region RegisterVoidPublisher, overloads with generics parameters
        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of publishing message.</typeparam>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <returns>A strong typed ticket for the publisher.</returns>
        public abstract PublisherTicket<TParameter> RegisterVoidPublisher<TParameter>(string messageName);

        /// <summary>
        /// Registers a publisher to expose.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of publishing message.</typeparam>
        /// <param name="messageName">The name of the message that published by this publisher.</param>
        /// <param name="behaviors">Behaviors of the publisher.</param>
        /// <returns>A strong typed ticket for the publisher.</returns>
        public abstract PublisherTicket<TParameter> RegisterVoidPublisher<TParameter>(string messageName, PublisherBehaviorCollection behaviors);
        #endregion

        /// <summary>
        /// Unregister a publisher with the ticket.
        /// </summary>
        /// <param name="publisherTicket">The ticket for the publisher.</param>
        public abstract void UnregisterPublisher(PublisherTicket publisherTicket);

        /// <summary>
        /// Unregister a publisher with the Id of the publisher.
        /// </summary>
        /// <param name="publisherId">The Id of the publisher. See <see cref="PublisherTicket.Id"/>.</param>
        public abstract void UnregisterPublisher(Guid publisherId);


        #region RegisterSubscriber, overloads without generics parameters
        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(Subscriber<object, object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber(SubscriberWithProvider<object, object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);
        #endregion

        #region RegisterSubscriber, overloads with generics parameters
        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(Subscriber<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <typeparam name="TReturn">The type of return value (including ref message) of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterSubscriber<TParameter, TReturn>(SubscriberWithProvider<TParameter, TReturn> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);
        #endregion

        #region RegisterVoidSubscriber, overloads without generics parameters
        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(Subscriber<object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A dynamic ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber(SubscriberWithProvider<object> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);
        #endregion

        #region RegisterVoidSubscriber, overloads with generics parameters
        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, MatchingHelper messageNameMatchingHelper);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">The handler to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(Subscriber<TParameter> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);


        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageName">The name of the message that is subscribed by this subscriber.</param>
        /// <param name="messageNameMatching">Method of matching to the name of message.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, string messageName, PrefabricatedMatchingMethod messageNameMatching, SubscriberBehaviorCollection behaviors);

        /// <summary>
        /// Register a subscriber on this framework.
        /// </summary>
        /// <typeparam name="TParameter">The type of parameter of messages that this subscriber subscribed.</typeparam>
        /// <param name="handler">Handler with provider to process the subscription.</param>
        /// <param name="messageNameMatchingHelper">Special method on determining a matching message name.</param>
        /// <param name="behaviors">Behaviors of the subscriber.</param>
        /// <returns>A strong typed ticket for the subscriber.</returns>
        public abstract SubscriberTicket RegisterVoidSubscriber<TParameter>(SubscriberWithProvider<TParameter> handler, MatchingHelper messageNameMatchingHelper, SubscriberBehaviorCollection behaviors);
        #endregion

        /// <summary>
        /// Unregisters a subscriber with the ticket.
        /// </summary>
        /// <param name="subscriberTicket">The ticket for the subscriber.</param>
        public abstract void UnregisterSubscriber(SubscriberTicket subscriberTicket);

        /// <summary>
        /// Unregister a subscriber with the Id of the subscriber.
        /// </summary>
        /// <param name="subscriberId">The Id of the subscriber. See <see cref="SubscriberTicket.Id"/>.</param>
        public abstract void UnregisterSubscriber(Guid subscriberId);

        /// <summary>
        /// Gets the version of this framework.
        /// </summary>
        public Version Version { get; protected set; }

        /// <summary>
        /// Prevent this instance being created directly.
        /// </summary>
        protected Framework()
        {
        }

    }
}
