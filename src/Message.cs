namespace BelraTro.ReallySimpleIM {
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Text;

    /// <summary>
    /// Contains information about, and performs the 
    /// encoding and decoding of, multicast messages.
    /// </summary>
    internal class Message {
        internal MessageType Type { get; private set; }
        internal String Content { get; private set; }

        internal Message(MessageType type, String content) {
            Debug.Assert(Enum.IsDefined(typeof(MessageType), type), "Created unknown MessageType");

            if (content == null)
                throw new ArgumentNullException("content");

            Type = type;
            Content = content;
        }

        internal Message(MessageType type) : this(type, String.Empty) { }

        /// <summary>
        /// Converts an array of messageBytes to a Message, if possible.
        /// </summary>
        /// <param name="messageBytes">Bytes to convert</param>
        /// <param name="message">The message created, if the method succeeds.</param>
        /// <returns>True if the array was successfully converted; false otherwise.</returns>
        internal static Boolean TryParse(Byte[] messageBytes, out Message message) {
            message = null;

            // An empty datagram has no type byte, so it is rejected instead of throwing.
            if (messageBytes.Length < 1)
                return false;

            // Unknown type bytes are rejected, so the cast below never yields an undefined
            // MessageType.
            if (!Enum.IsDefined(typeof(MessageType), messageBytes[0]))
                return false;

            MessageType type = (MessageType)messageBytes[0];
            // Content runs from after the type byte up to the first NUL, so padding is dropped:
            // type, 'h', 'i', 0, 'x' parses as "hi".
            String content = Encoding.UTF8.GetString(messageBytes, 1, messageBytes.Length - 1).Split('\0')[0];

            message = new Message(type, content);
            return true;
        }

        internal Byte[] ToBytes() {
            // Wire layout is one type byte followed by UTF-8 content with no terminator, so "hi"
            // becomes 3 bytes.
            Byte[] bytes = new Byte[Encoding.UTF8.GetByteCount(Content) + 1];
            bytes[0] = (Byte)Type;
            Encoding.UTF8.GetBytes(Content, 0, Content.Length, bytes, 1);

            return bytes;
        }

    }
}
