// Stand-in for the DevExpress MVVM library: the messenger, handing on to CommunityToolkit.Mvvm's WeakReferenceMessenger.
using CommunityToolkit.Mvvm.Messaging;

namespace DevExpress.Mvvm
{
    // Delivers a message to the recipients registered for its type with an equal token (object.Equals).
    // Recipients are held weakly; a second registration of a recipient, type and token replaces the first.
    public class Messenger
    {
        private readonly WeakReferenceMessenger inner = new WeakReferenceMessenger();

        public static Messenger Default { get; } = new Messenger();

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            var key = new Token(token);
            inner.Unregister<Envelope<TMessage>, Token>(recipient, key);
            inner.Register<object, Envelope<TMessage>, Token>(recipient, key, (r, m) => action(m.Value));
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            inner.Send(new Envelope<TMessage>(message), new Token(token));
        }

        private sealed record Envelope<TMessage>(TMessage Value);

        private readonly record struct Token(object Value);
    }
}
