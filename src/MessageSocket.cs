namespace BelraTro.ReallySimpleIM {
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Net.Sockets;

    // All of this code effectively runs in a single thread

    internal sealed class MessageSocket : IDisposable {
        /// <summary>
        /// Invoked on the receive thread while syncRoot is held.
        /// </summary>
        internal delegate void OnMessageReceived(Message message, IPEndPoint source);

        private UInt16 port;
        private UdpClient socket;
        private bool started = false;

        private bool disposed = false; // DisposableDesign

        private Object syncRoot;
        private OnMessageReceived receiveCallback;

        internal MessageSocket(UInt16 port, Object syncRoot, OnMessageReceived receiveCallback) {
            // Port 0 would bind an arbitrary port, but peers broadcast to this same port number,
            // so it must be fixed.
            if (port == 0 || port == IPEndPoint.MaxPort)
                throw new ArgumentOutOfRangeException("port");

            if (syncRoot == null)
                throw new ArgumentNullException("syncRoot");

            if (receiveCallback == null)
                throw new ArgumentNullException("receiveCallback");
        
            this.port = port;
            this.syncRoot = syncRoot;
            this.receiveCallback = receiveCallback;
        }

        /// <summary>
        /// Starts the listener.
        /// </summary>
        internal void Start() {
            // Frankly not sure we need this lock, but it matches the thread <-> instance pattern
            lock (syncRoot) {
                if (disposed)
                    throw new ObjectDisposedException(this.ToString());

                if (started) // Because BeginReceive would check full exception path
                    throw new InvalidOperationException(Properties.Resources.InstanceAlreadyStarted);

                started = true;

                socket = CreateSocket(new IPEndPoint(IPAddress.Any, port));

                socket.BeginReceive(ProcessReceive, null);
            }
        }

        /// <summary>
        /// Creates UdpClient socket for the NetworkProvider on the given endpoint.
        /// </summary>
        /// <param name="endpoint">The IP and port</param>
        /// <returns>A UDP client socket configured for the NetworkProvider.</returns>
        private static UdpClient CreateSocket(IPEndPoint endpoint) {
            UdpClient temporarySocket = new UdpClient(endpoint);

            // Needed because SendMessage without an endpoint targets IPAddress.Broadcast, and the
            // socket refuses that otherwise.
            temporarySocket.Client.EnableBroadcast = true;
            temporarySocket.MulticastLoopback = true;

            if (endpoint.AddressFamily == AddressFamily.InterNetworkV6)
                temporarySocket.JoinMulticastGroup(IPAddress.Parse("FF02::1"));
            // Else it's an InterNetwork address; nobody on a Vista net yet.

            return temporarySocket;
        }

        /// <summary>
        /// Exactly one receive is pending at a time. Each completion re-arms the next one in
        /// finally, all serialized on syncRoot with the public calls.
        /// </summary>
        private void ProcessReceive(IAsyncResult ar) {
            lock(syncRoot) {
                // After Dispose the socket is closed. Returning here without re-arming ends the
                // receive loop.
                if (disposed) return;

                try {
                    IPEndPoint source = null;

                    Byte[] messageBytes = socket.EndReceive(ar, ref source);

                    Message message;
                    // Unparseable datagrams are dropped, but finally still re-arms the receive.
                    if (!Message.TryParse(messageBytes, out message))
                        return;

                    Debug.WriteLine(String.Format("i {0} - {1}", source, message.Type));

                    receiveCallback(message, source);
                }
                catch (SocketException) {
                    // e.g. a connection reset after a datagram to a closed peer port; keep receiving
                }
                finally {
                    // Re-arms even after a parse failure or SocketException. It is skipped once
                    // disposed because the socket is closed.
                    if (!disposed)
                        socket.BeginReceive(ProcessReceive, null);
                }
            }
        }

        internal void SendMessage(Message message) {
            // Broadcast goes to the port this instance is bound to, so every peer must use the
            // same port.
            SendMessage(message, new IPEndPoint(IPAddress.Broadcast, port));
        }

        internal void SendMessage(Message message, IPEndPoint remoteEndpoint) {
            Byte[] datagram = message.ToBytes();

            SendMessage(datagram, remoteEndpoint);
        }

        private void SendMessage(Byte[] message, IPEndPoint remoteEndpoint) {
            lock(syncRoot) {
                if (disposed)
                    throw new ObjectDisposedException(this.ToString());

                if (!started)
                    throw new InvalidOperationException(Properties.Resources.InstanceNotStarted);

                // Sent under the lock so Dispose cannot close the socket mid-send.
                socket.Send(message, message.Length, remoteEndpoint);
            }
            // Byte 0 is always the type byte written by ToBytes.
            Debug.WriteLine(String.Format("o {0} - {1}", remoteEndpoint, (MessageType)message[0]));
        } // End method SendMessage


        public void Dispose() {
            // Caller must wait for objects to finish processing. This is not our object, but a contract for its use.

            lock(syncRoot) {
                // Setting the flag under the lock makes any in-flight or later callback see it.
                if (disposed) return;

                disposed = true; // DisposableDesign
            }

            // The socket is null if Start was never called.
            if (socket != null)
                socket.Close();
        }
    } // End MessageSocket class
}
