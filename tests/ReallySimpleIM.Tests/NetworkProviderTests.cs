/*
 * Drives a started NetworkProvider through ProviderHarness, where a loopback peer sends typed
 * datagrams and a listener catches broadcasts. Each test pairs an incoming message with the event
 * the provider raises about the peer, then checks what the provider sends back, either unicast to
 * the peer or broadcast. The last test checks the guards on null text and start state.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;
    using BelraTro.ReallySimpleIM.Properties;
    using Xunit;

    public class NetworkProviderTests
    {
        [Fact]
        public void Presence_ListsThePeerOnlineAndAnswersWithOwnName()
        {
            using (ProviderHarness h = new ProviderHarness()) {
                h.Send(MessageType.Presence, "Peer");

                UserStatusChangedEventArgs e = h.FromPeer<UserStatusChangedEventArgs>();
                Assert.Equal(UserStatus.Online, e.NewStatus);
                Assert.Equal("Peer", e.User.Name);
                // A Presence is answered with a PresenceResponse that carries the provider's own
                // name and goes to the peer alone.
                Assert.Equal(h.Provider.UserName, h.Received(MessageType.PresenceResponse));
            }
        }

        [Fact]
        public void MessageToEveryone_IsReceivedAndBroadcast()
        {
            using (ProviderHarness h = new ProviderHarness()) {
                h.Send(MessageType.BroadcastTextMessage, "to all");

                MessageReceivedEventArgs e = h.FromPeer<MessageReceivedEventArgs>();
                Assert.Equal("to all", e.MessageText);
                Assert.False(e.Unicast);

                h.Provider.SendMessage("hello all");
                // Text sent without a user goes out as a broadcast.
                Assert.Equal("hello all", h.Heard(MessageType.BroadcastTextMessage));
            }
        }

        [Fact]
        public void PrivateMessage_IsReceivedAndSentToThatPeerAlone()
        {
            using (ProviderHarness h = new ProviderHarness()) {
                h.Send(MessageType.UnicastTextMessage, "to you");

                MessageReceivedEventArgs e = h.FromPeer<MessageReceivedEventArgs>();
                Assert.Equal("to you", e.MessageText);
                Assert.True(e.Unicast);

                // Passing the user from the event sends the reply to that peer's endpoint.
                h.Provider.SendMessage("hello you", e.User);
                Assert.Equal("hello you", h.Received(MessageType.UnicastTextMessage));
            }
        }

        [Fact]
        public void Rename_BroadcastsTheNewNameAndReportsThePeersNewName()
        {
            using (ProviderHarness h = new ProviderHarness()) {
                // Starting the provider has already broadcast a Presence with its name, and
                // renaming it broadcasts another.
                Assert.Equal(h.Provider.UserName, h.Heard(MessageType.Presence)); // on start
                h.Provider.UserName = "New Name";
                Assert.Equal("New Name", h.Heard(MessageType.Presence));

                // The first Presence makes the peer known as Old. The second, from the same
                // endpoint under a new name, raises UserNameChanged, and FromPeer skips the Online
                // event raised in between.
                h.Send(MessageType.Presence, "Old");
                h.Send(MessageType.Presence, "Renamed");

                UserNameChangedEventArgs e = h.FromPeer<UserNameChangedEventArgs>();
                Assert.Equal("Old", e.OldName);
                Assert.Equal("Renamed", e.NewName);
            }
        }

        [Fact]
        public void Leave_ReportsThePeerOfflineAndAnnouncesOwnAbsence()
        {
            using (ProviderHarness h = new ProviderHarness()) {
                h.Send(MessageType.Presence, "Peer");
                // Consumes the Online event, so the next event of this kind read is the Offline
                // one.
                h.FromPeer<UserStatusChangedEventArgs>();
                h.Send(MessageType.Absence, "Peer");

                Assert.Equal(UserStatus.Offline, h.FromPeer<UserStatusChangedEventArgs>().NewStatus);

                String name = h.Provider.UserName;
                // Disposing a started provider broadcasts an Absence with its name.
                h.Provider.Dispose();
                Assert.Equal(name, h.Heard(MessageType.Absence));
            }
        }

        [Fact]
        public void WrongUse_Throws()
        {
            NetworkProvider idle = new NetworkProvider(); // never started, so it binds nothing
            // A null text is refused before the start state is checked.
            Assert.Throws<ArgumentNullException>(() => idle.SendMessage(null));
            Assert.Equal(Resources.InstanceNotStarted, Assert.Throws<InvalidOperationException>(() => idle.SendMessage("early")).Message);
            idle.Dispose(); // no wrong use: it must not throw

            // Starting a provider that the harness has already started fails.
            using (ProviderHarness h = new ProviderHarness())
                Assert.Equal(Resources.InstanceAlreadyStarted, Assert.Throws<InvalidOperationException>(() => h.Provider.Start()).Message);
        }
    }
}
