/*
 * Runs one peer of a simple text messaging network: a MessageSocket hands each parsed datagram to
 * ProcessReceivedMessage, which keeps one User per source endpoint in userDictionary, updates its
 * status and name, and raises the public events. Outgoing text, Presence and Absence messages
 * leave through the same socket, as broadcasts unless a user's endpoint is given. The socket, the
 * availability watcher and this class share one syncRoot, so receive callbacks, watcher callbacks
 * and public calls run one at a time, and event handlers run while that lock is held. Start must
 * run once before any send; Dispose announces Absence and closes both helpers.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;

    public sealed class NetworkProvider : IDisposable
    {
        /// <summary>
        /// The socket binds this port and broadcasts are sent to it, so peers only see each other
        /// when they use the same port.
        /// </summary>
        public static readonly UInt16 DefaultPort = 54533;

        private UInt16 port = DefaultPort;

        private bool started = false;

        private bool disposed = false; // DisposableDesign

        private object syncRoot = new object();
        private UserDictionary userDictionary = new UserDictionary();
        private MessageSocket socket;

        private NetworkAvailabilityWatcher networkWatcher;
        /// <summary>
        /// The account name plus the machine name lower-cased then title-cased, so a machine named
        /// MYBOX yields "... on Mybox".
        /// </summary>
        private String userName = String.Format(CultureInfo.CurrentCulture, "{0} on {1}",
                                        Environment.UserName,
                                        CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Environment.MachineName.ToLower(CultureInfo.CurrentCulture)));


        public NetworkProvider() : this(DefaultPort)
        {
        }

        public NetworkProvider(UInt16 port) {
            this.port = port;
            // MessageSocket throws ArgumentOutOfRangeException for port 0 or 65535, so those ports
            // fail here; handing it syncRoot makes its receive lock the same monitor, which
            // ProcessReceivedMessage re-enters on the receive thread.
            socket = new MessageSocket(port, syncRoot, ProcessReceivedMessage);
            networkWatcher = new NetworkAvailabilityWatcher(syncRoot, 
                                    ProcessNetworkAvailabilityChange, 
                                    ProcessBeforeOffline);
        }


        // Immediately after object creation, the provider should be started or disposed.
        // Otherwise, EventHandlers won't have been hooked to UserStatusChanged, MessageReceived,
        // NetworkChange::NetworkAvailabilityChanged, etc.
        public void Start() {
            lock (syncRoot) {
                if (disposed)
                    throw new ObjectDisposedException(this.ToString());

                if (started)
                    throw new InvalidOperationException(Properties.Resources.InstanceAlreadyStarted);

                started = true;

                // MessageSocket.SendMessage throws InvalidOperationException until its Start has
                // run, so the socket is started before the watcher whose callbacks send Presence
                // or Absence.
                socket.Start();
                networkWatcher.Start();
            }
        }

        /// <summary>
        /// Broadcasts Absence with the current name; a SocketException is swallowed so a failed
        /// send does not reach the watcher that called this.
        /// </summary>
        private void ProcessBeforeOffline() {
            lock (syncRoot) {
                if (disposed) return;

                try {
                    socket.SendMessage(new Message(MessageType.Absence, userName));
                } catch (SocketException) {
                }
            }
        }

        /// <summary>
        /// Every datagram first resolves or creates its sender's User, so even ignored message
        /// types add the endpoint to userDictionary.
        /// </summary>
        private void ProcessReceivedMessage(Message incomingMessage, IPEndPoint sourceIPEndpoint) {
            lock (syncRoot) {
                if (disposed) return;

                User sourceUser = UserFromEndpoint(sourceIPEndpoint);
                switch (incomingMessage.Type) {

                    case MessageType.UnicastTextMessage:
                        // Passing the user's own name means a text message never renames the
                        // sender; it only marks an unseen or offline sender online before the
                        // message event.
                        UserOnline(sourceUser, sourceUser.Name);
                        OnMessageReceived(sourceUser, incomingMessage.Content, true /* Unicast */);
                        break;

                    case MessageType.BroadcastTextMessage:
                        UserOnline(sourceUser, sourceUser.Name);
                        OnMessageReceived(sourceUser, incomingMessage.Content, false /* Unicast */);
                        break;

                    case MessageType.Presence:
                        // The reply goes straight to the asking endpoint rather than as a
                        // broadcast, so only the newcomer learns our name this way.
                        socket.SendMessage(new Message(MessageType.PresenceResponse, userName), sourceIPEndpoint);
                        UserOnline(sourceUser, incomingMessage.Content);
                        // For a first-seen sender with Unknown status, UserOnline already stored
                        // the name, so this raises no rename; for an offline sender it raises
                        // UserNameChanged if the name differs.
                        UserUpdateName(sourceUser, incomingMessage.Content);
                        break;

                    case MessageType.PresenceResponse:
                        UserOnline(sourceUser, incomingMessage.Content);
                        UserUpdateName(sourceUser, incomingMessage.Content);
                        break;

                    // The name is applied before going offline so the status event carries the
                    // name the peer sent with its Absence.
                    case MessageType.Absence:
                        // It would be more efficient/faster if we didn't echo
                        // the names, but that's not the way the cookie crumbles
                        UserUpdateName(sourceUser, incomingMessage.Content);
                        UserOffline(sourceUser);
                        break;

                    // Requests of these kinds get no reply or state change here.
                    case MessageType.PresenceRequest:
                    case MessageType.RenameRequest:
                    default:
                        break;
                }
            }
        }

        private User UserFromEndpoint(IPEndPoint sourceIPEndpoint) {
            User user;
            // The key is the full endpoint, address and port, so one host sending from two ports
            // becomes two users.
            if (!userDictionary.TryGetValue(sourceIPEndpoint, out user)) {
                user = new User(sourceIPEndpoint);

                userDictionary.Add(user);
            }

            return user;
        }

        /// <summary>
        /// Already-online users raise nothing; the incoming name is only taken when the status is
        /// Unknown, otherwise UserUpdateName handles renames.
        /// </summary>
        private void UserOnline(User sourceUser, String name) {
            if (sourceUser.Status == UserStatus.Online)
                return;

            if (sourceUser.Status == UserStatus.Unknown)
                sourceUser.Name = name;

            UserStatus oldStatus = sourceUser.Status;
            sourceUser.Status = UserStatus.Online;
            OnUserStatusChanged(sourceUser, oldStatus, sourceUser.Status);
        }

        private void UserUpdateName(User sourceUser, String newName) {
            String oldName = sourceUser.Name;

            // Compares against the cleaned Name getter, so content with line breaks or outer
            // spaces differs from the stored value and raises an event even when the visible name
            // looks the same.
            if (oldName == newName)
                return;

            sourceUser.Name = newName;
            OnUserNameChanged(sourceUser, oldName, sourceUser.Name);
        }

        private void UserOffline(User sourceUser) {
            UserStatus oldStatus = sourceUser.Status;
            sourceUser.Status = UserStatus.Offline;

            // A repeated Absence from an already-offline user raises no event.
            if (oldStatus != sourceUser.Status) {
                // Reached only when the Absence carried an empty name and the user had no earlier
                // status; a placeholder name is put on the user before handlers see the event.
                if (sourceUser.Name == String.Empty && oldStatus == UserStatus.Unknown) {
                    // This is a workaround for a mismatch between what
                    // human writers expect and what a program actually does:
                    // All conditional enveloping assumes it's writing to a watching,
                    // listening audience. Clearly, this is not the case for IM, thus
                    // this workaround.
                    sourceUser.Name = "A voice crying out into the void";
                    OnUserStatusChanged(sourceUser, oldStatus, sourceUser.Status);
                    sourceUser.Name = String.Empty;
                }
                else {
                    OnUserStatusChanged(sourceUser, oldStatus, sourceUser.Status);
                }
            }
        }

        /// <summary>
        /// Coming online broadcasts Presence so each peer replies with PresenceResponse and
        /// repopulates userDictionary; the event is raised for both directions.
        /// </summary>
        private void ProcessNetworkAvailabilityChange(Boolean online) {
            lock (syncRoot) {
                if (disposed) return;

                if (online)
                    socket.SendMessage(new Message(MessageType.Presence, userName));

                OnNetworkAvailabilityChanged(online);
            }
        }

        /// <summary>
        /// Sent to the broadcast address on the provider's port; the null check runs before the
        /// lock so it throws even after Dispose.
        /// </summary>
        public void SendMessage(String message) {
            if (message == null)
                throw new ArgumentNullException("message");

            lock(syncRoot) {
                ThrowIfDisposedOrNotStarted();

                socket.SendMessage(new Message(MessageType.BroadcastTextMessage, message));
            }
        }

        public void SendMessage(String message, User remoteUser) {
            if (message == null)
                throw new ArgumentNullException("message");

            if (remoteUser == null)
                throw new ArgumentNullException("remoteUser");

            lock(syncRoot) {
                ThrowIfDisposedOrNotStarted();

                // remoteUser.Address is the endpoint that user's datagrams came from, so the reply
                // reaches the port it sent from.
                socket.SendMessage(new Message(MessageType.UnicastTextMessage, message), remoteUser.Address);
            }
        }

        /// <summary>
        /// Callers hold syncRoot while calling this, so Dispose cannot run between these checks and
        /// the send.
        /// </summary>
        private void ThrowIfDisposedOrNotStarted() {
            if (disposed)
                throw new ObjectDisposedException(this.ToString());

            if (!started)
                throw new InvalidOperationException(Properties.Resources.InstanceNotStarted);
        }

        // Implicitly thread safe
        public String UserName {
            get {
                lock(syncRoot) {
                    if (disposed)
                        throw new ObjectDisposedException(this.ToString());

                    return userName;
                }
            }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");

                lock(syncRoot) {
                    if (disposed)
                        throw new ObjectDisposedException(this.ToString());

                    userName = value;

                    // A rename while started is announced as a fresh Presence broadcast; peers
                    // apply it through their UserUpdateName and each also answers with a
                    // PresenceResponse.
                    if (started)
                        socket.SendMessage(new Message(MessageType.Presence, userName));
                } // End lock
            }
        }

        // Implicitly thread safe
        public Boolean NetworkAvailable {
            get {
                lock(syncRoot) {
                    if (disposed)
                        throw new ObjectDisposedException(this.ToString());

                    // Reads the watcher's flag under the shared lock so it cannot change mid-call
                    // from a watcher callback.
                    return networkWatcher.NetworkAvailable;
                }
            }
        }

        #region Events

        /// <summary>
        /// The Synchronized attribute locks the add and remove accessors on this instance, a
        /// different lock from syncRoot, which the raising methods hold.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler<UserStatusChangedEventArgs> UserStatusChanged;

        private void OnUserStatusChanged(User user, UserStatus oldStatus, UserStatus newStatus) {
            // Every caller checks disposed under syncRoot before raising, so this holds in normal
            // use.
            Debug.Assert(!disposed);

            if (UserStatusChanged != null)
                UserStatusChanged(this, new UserStatusChangedEventArgs(user, oldStatus, newStatus));
        }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler<UserNameChangedEventArgs> UserNameChanged;

        private void OnUserNameChanged(User user, String oldName, String newName) {
            Debug.Assert(!disposed);

            if (UserNameChanged != null)
                UserNameChanged(this, new UserNameChangedEventArgs(user, oldName, newName));
        }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        private void OnMessageReceived(User source, String message, Boolean unicast) {
            Debug.Assert(!disposed);

            if (MessageReceived != null)
                MessageReceived(this, new MessageReceivedEventArgs(source, message, unicast));
        }

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler<NetworkAvailabilityChangedEventArgs> NetworkAvailabilityChanged;

        private void OnNetworkAvailabilityChanged(Boolean available) {
            Debug.Assert(!disposed);

            if (NetworkAvailabilityChanged != null)
                NetworkAvailabilityChanged(this, new NetworkAvailabilityChangedEventArgs(available));
        }

        #endregion

        // The other other half of DisposableDesign
        public void Dispose() {
            // disposed is set first, under the lock, so receive and watcher callbacks waiting on
            // syncRoot return without raising events.
            lock(syncRoot) {
                if (disposed) return;
                disposed = true;

                // The Absence goes out before socket.Dispose because MessageSocket refuses sends
                // once disposed; it is skipped when never started or the network is down.
                if (started && networkWatcher.NetworkAvailable) {
                    try {
                        socket.SendMessage(new Message(MessageType.Absence, userName));
                    }
                    catch (SocketException ex) {
                        Debug.WriteLine(String.Format("Dispose Absence message send fail: {0}", ex));
                    }
                }

                networkWatcher.Dispose();
                socket.Dispose();
            } // End lock
        } // End method Dispose
    }
}
