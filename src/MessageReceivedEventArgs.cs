namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Provides arguments for the <see cref="BelraTro.ReallySimpleIM.NetworkProvider.MessageReceived" /> event.
    /// </summary>
    public class MessageReceivedEventArgs : UserEventArgs
    {
        private Boolean unicast;
        private String messageText;

        /// <summary>
        /// Values are stored as given. The provider passes Message.Content, which is never null.
        /// </summary>
        internal MessageReceivedEventArgs(User source, String message, Boolean unicast) : base(source)
        {
            messageText = message;
            this.unicast = unicast;
        }

        /// <summary>
        /// Gets a value indicating whether the message was meant
        /// specifically for this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Unicast")]
        public Boolean Unicast {
            // True for a UnicastTextMessage sent to this endpoint, false for a
            // BroadcastTextMessage.
            get {
                return unicast;
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public String MessageText {
            get {
                return messageText;
            }
        }
    }
}
