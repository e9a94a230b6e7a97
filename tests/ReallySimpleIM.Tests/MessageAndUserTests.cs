/*
 * Checks how Message parses datagrams and how a User cleans the names assigned to it.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Linq;
    using System.Net;
    using Xunit;

    public class MessageAndUserTests
    {
        [Fact]
        public void TryParse_RefusesEmptyAndUnknownAndKeepsTextUpToNul()
        {
            Message message;
            // An empty datagram and a datagram starting with 'z' both fail to parse.
            Assert.False(Message.TryParse(new Byte[0], out message));
            Assert.False(Message.TryParse(new Byte[] { (Byte)'z', (Byte)'x' }, out message));

            Byte[] datagram = new Message(MessageType.BroadcastTextMessage, "Grüße, 世界").ToBytes();
            // Bytes from a NUL onward are dropped, and the non-ASCII text survives the round trip.
            Assert.True(Message.TryParse(datagram.Concat(new Byte[] { 0, (Byte)'x' }).ToArray(), out message));
            Assert.Equal(MessageType.BroadcastTextMessage, message.Type);
            Assert.Equal("Grüße, 世界", message.Content);
        }

        [Fact]
        public void UserName_FoldsLineBreaksAndIgnoresEmpty()
        {
            User user = new User(new IPEndPoint(IPAddress.Loopback, 1));
            user.Name = "Two\nLines ";
            // This empty assignment is ignored, so the name stays "Two Lines", with its line break
            // turned into a space and the trailing space trimmed.
            user.Name = String.Empty;

            Assert.Equal("Two Lines", user.Name);
        }
    }
}
