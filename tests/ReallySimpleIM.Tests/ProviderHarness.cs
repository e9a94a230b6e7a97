namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// A started NetworkProvider on a port of its own, a peer that talks to it from another port,
    /// and a listener that hears what the provider broadcasts.
    /// </summary>
    internal sealed class ProviderHarness : IDisposable
    {
        /// <summary>
        /// Interlocked.Increment gives each harness its own port, so parallel tests never share
        /// one. The first harness gets 54601.
        /// </summary>
        private static Int32 lastPort = 54600;

        private readonly BlockingCollection<EventArgs> events = new BlockingCollection<EventArgs>();
        /// <summary>
        /// Port 0 lets the system choose. FromPeer matches events against the endpoint chosen here.
        /// </summary>
        private readonly UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly UdpClient listener = new UdpClient();
        private readonly UInt16 port = (UInt16)Interlocked.Increment(ref lastPort);

        internal readonly NetworkProvider Provider;

        internal ProviderHarness()
        {
            // ReuseAddress must be set before Bind so other sockets, such as the provider's, can
            // use the same port.
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Client.Bind(new IPEndPoint(IPAddress.Broadcast, port));
            // After 5 seconds without data, Receive throws SocketException instead of hanging the
            // test.
            listener.Client.ReceiveTimeout = peer.Client.ReceiveTimeout = 5000;

            Provider = new NetworkProvider(port);
            // Handlers are attached before Start so no event raised during Start is missed.
            Provider.UserStatusChanged += (sender, e) => events.Add(e);
            Provider.UserNameChanged += (sender, e) => events.Add(e);
            Provider.MessageReceived += (sender, e) => events.Add(e);
            Provider.Start();
        }

        /// <summary>Sends a datagram from the peer: the type's byte, then the UTF-8 text.</summary>
        internal void Send(MessageType type, String text)
        {
            Byte[] datagram = new[] { (Byte)type }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
            peer.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        /// <summary>The text of the next datagram of that type that the provider sent to the peer.</summary>
        internal String Received(MessageType type)
        {
            return Next(peer, type);
        }

        /// <summary>The text of the next datagram of that type that the provider broadcast.</summary>
        internal String Heard(MessageType type)
        {
            return Next(listener, type);
        }

        private static String Next(UdpClient client, MessageType type)
        {
            while (true) {
                IPEndPoint source = null;
                Byte[] datagram = client.Receive(ref source); // SocketException when nothing comes in time

                // Datagrams of other types are read and thrown away until one of the wanted type
                // arrives or the timeout hits.
                if (datagram[0] == (Byte)type)
                    return Encoding.UTF8.GetString(datagram, 1, datagram.Length - 1);
            }
        }

        /// <summary>The next event of that kind that the provider raised about the peer.</summary>
        internal T FromPeer<T>() where T : UserEventArgs
        {
            EventArgs e;
            // Each wait lasts up to 5 seconds. Events about other users or of other kinds are
            // taken and discarded, not put back.
            while (events.TryTake(out e, 5000))
                if (e is T && ((T)e).User.Address.Equals(peer.Client.LocalEndPoint))
                    return (T)e;

            throw new TimeoutException("No " + typeof(T).Name + " about the peer.");
        }

        public void Dispose()
        {
            Provider.Dispose();
            peer.Close();
            listener.Close();
        }
    }
}
