/*
 * Declares the TinyMessenger contracts for messages, subscriptions, delivery proxies and the hub,
 * plus TinyIoC enumerations for reflection flags, type codes and container policies. Each
 * Subscribe overload returns a token, and Unsubscribe takes that token together with the message
 * type. The overloads combine an optional filter, a choice between strong and weak references, and
 * an optional proxy. Publish and the two PublishAsync forms send a message to the matching
 * subscriptions.
 */
#pragma warning disable 1591 // Xml Documentation

using System;

namespace TinyMessenger
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }
}

namespace TinyMessenger
{
    public interface ITinyMessageProxy
    {
        /// <summary>
        /// Receives the message together with its target subscription, so an implementation chooses
        /// how that subscription's delivery is invoked.
        /// </summary>
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
	}
}

namespace TinyMessenger
{
    public interface ITinyMessengerHub
    {
        /// <summary>
        /// Every overload restricts TMessage to reference types that implement ITinyMessage.
        /// </summary>
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction)
            where TMessage : class, ITinyMessage;
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences)
            where TMessage : class, ITinyMessage;
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter)
            where TMessage : class, ITinyMessage;
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences)
            where TMessage : class, ITinyMessage;
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage;

        void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken)
            where TMessage : class, ITinyMessage;

        void Publish<TMessage>(TMessage message)
            where TMessage : class, ITinyMessage;
        void PublishAsync<TMessage>(TMessage message)
            where TMessage : class, ITinyMessage;
        void PublishAsync<TMessage>(TMessage message, AsyncCallback callback)
            where TMessage : class, ITinyMessage;
    }
}

namespace TinyMessenger
{
    public interface ITinyMessageSubscription
    {
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        /// <summary>
        /// Lets a subscription decline a message before Deliver is called.
        /// </summary>
        bool ShouldAttemptDelivery(ITinyMessage message);
        void Deliver(ITinyMessage message);
	}
}

namespace TinyIoC
{
    /// <summary>
    /// A flags enum, so members combine by bit: Field | Property gives 0x14.
    /// </summary>
    [Flags]
    public enum MemberTypes
    {
        Constructor = 0x01,
        Event = 0x02,
        Field = 0x04,
        Method = 0x08,
        Property = 0x10,
    }
}

namespace TinyIoC
{
    /// <summary>
    /// The numbers match System.TypeCode, so casting between the two keeps each meaning; 17 is
    /// unused, as it is in the framework enum.
    /// </summary>
    public enum TypeCode
    {
        Boolean = 3,
        Byte = 6,
        Char = 4,
        DBNull = 2,
        DateTime = 16,
        Decimal = 15,
        Double = 14,
        Empty = 0,
        Int16 = 7,
        Int32 = 9,
        Int64 = 11,
        Object = 1,
        SByte = 5,
        Single = 13,
        String = 18,
        UInt16 = 8,
        UInt32 = 10,
        UInt64 = 12
    }
}

namespace TinyIoC
{
    /// <summary>
    /// The bits match System.Reflection.BindingFlags: Public | Instance gives 0x14.
    /// </summary>
    [Flags]
    public enum BindingFlags
    {
        Instance = 0x04,
        Static = 0x08,
        Public = 0x10,
        NonPublic = 0x20,
        FlattenHierarchy = 0x40
    }
}

namespace TinyIoC
{
    /// <summary>
    /// Policy for registering a second implementation of the same type: keep one, keep all, or
    /// fail.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        RegisterSingle = 0,
        RegisterMultiple = 1,
        Fail = 2
    }
}

namespace TinyIoC
{
    /// <summary>
    /// Policy for resolving a type that has no registration.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        AttemptResolve = 0,
        Fail = 1,
        GenericsOnly = 2
    }
}

namespace TinyIoC
{
    /// <summary>
    /// Policy for a named resolution that finds no match: try the unnamed registration, or fail.
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution = 0,
        Fail = 1
    }
}
