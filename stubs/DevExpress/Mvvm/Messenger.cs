// Stand-in for the DevExpress MVVM library: the messenger, handing on to CommunityToolkit.Mvvm's WeakReferenceMessenger.
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Delivers a message to every recipient registered for its type with an equal token. Recipients
    /// are held weakly: a recipient that is no longer referenced elsewhere stops receiving and is
    /// collected, though it never unregistered. The handler lives as long as its recipient.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger defaultMessenger = new Messenger();

        private readonly WeakReferenceMessenger inner = new WeakReferenceMessenger();

        public static Messenger Default
        {
            get { return defaultMessenger; }
        }

        /// <summary>
        /// Registers the action for messages of type TMessage sent with a token equal to this one
        /// (object.Equals). A second registration of the same recipient, type and token replaces the
        /// first.
        /// </summary>
        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException(nameof(recipient));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var key = new Token(token);
            lock (inner)
            {
                if (inner.IsRegistered<Envelope<TMessage>, Token>(recipient, key))
                {
                    inner.Unregister<Envelope<TMessage>, Token>(recipient, key);
                }
                // The handler is kept by the messenger in a table keyed weakly by the recipient, so
                // an action whose target is the recipient does not keep it alive.
                inner.Register<object, Envelope<TMessage>, Token>(recipient, key, (r, m) => action(m.Value));
            }
        }

        /// <summary>
        /// Sends the message, on the calling thread, to the recipients registered for TMessage with
        /// an equal token.
        /// </summary>
        public void Send<TMessage>(TMessage message, object token)
        {
            inner.Send(new Envelope<TMessage>(message), new Token(token));
        }

        private sealed class Envelope<TMessage>
        {
            public Envelope(TMessage value)
            {
                Value = value;
            }

            public TMessage Value { get; }
        }

        private readonly struct Token : IEquatable<Token>
        {
            private readonly object value;

            public Token(object value)
            {
                this.value = value;
            }

            public bool Equals(Token other)
            {
                return Equals(value, other.value);
            }

            public override bool Equals(object obj)
            {
                return obj is Token other && Equals(other);
            }

            public override int GetHashCode()
            {
                return value == null ? 0 : value.GetHashCode();
            }
        }
    }
}
