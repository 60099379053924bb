using System;
using System.Collections.Generic;
using System.Reflection;

namespace WELVINIA.Infrastructure.MVVM.Messaging
{
    /// <summary>
    /// Sends messages to the recipients registered for a message type and a token.
    /// A recipient is held weakly when the action is one of its own methods, so a closed view is not kept alive.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger defaultMessenger = new Messenger();

        private readonly List<Registration> registrations = new List<Registration>();

        public static Messenger Default
        {
            get { return defaultMessenger; }
        }

        /// <summary>
        /// Registers the action of the recipient for messages of type T sent with the token.
        /// </summary>
        public void Register<T>(object recipient, object token, Action<T> action)
        {
            lock (this.registrations)
            {
                this.registrations.Add(new Registration(typeof(T), token, recipient, action));
            }
        }

        /// <summary>
        /// Sends the message to the recipients registered for type T and the token.
        /// </summary>
        public void Send<T>(T message, object token)
        {
            List<Registration> targets = new List<Registration>();
            lock (this.registrations)
            {
                this.registrations.RemoveAll(r => !r.IsAlive);
                foreach (Registration registration in this.registrations)
                {
                    if (registration.MessageType == typeof(T) && object.Equals(registration.Token, token))
                    {
                        targets.Add(registration);
                    }
                }
            }

            foreach (Registration registration in targets)
            {
                registration.Invoke(message);
            }
        }

        private class Registration
        {
            private readonly WeakReference recipient;
            private readonly Delegate action;
            private readonly MethodInfo method;

            public Registration(Type messageType, object token, object recipient, Delegate action)
            {
                this.MessageType = messageType;
                this.Token = token;
                this.recipient = new WeakReference(recipient);
                if (action.Target != null && object.ReferenceEquals(action.Target, recipient))
                {
                    this.method = action.Method;
                }
                else
                {
                    this.action = action;
                }
            }

            public Type MessageType { get; private set; }

            public object Token { get; private set; }

            public bool IsAlive
            {
                get { return this.recipient.IsAlive; }
            }

            public void Invoke(object message)
            {
                object target = this.recipient.Target;
                if (target == null)
                {
                    return;
                }

                if (this.method != null)
                {
                    this.method.Invoke(target, new object[] { message });
                }
                else
                {
                    this.action.DynamicInvoke(message);
                }
            }
        }
    }
}
