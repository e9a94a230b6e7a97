/*
 * Declares byte-backed enums: a user's presence state with Unknown as the zero default, and the
 * internal message kinds, each pinned to an explicit byte value.
 */
using System.Net.Sockets;
using BelraTro.ReallySimpleIM.Properties;
using System.Diagnostics.CodeAnalysis;

namespace BelraTro.ReallySimpleIM
{
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
	[SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	public enum UserStatus : byte { Unknown = 0, Online, Offline }
	[SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	internal enum MessageType : byte { Presence = 0x70, Absence = 0x61, PresenceResponse = 0x72, UnicastTextMessage = 0x74, BroadcastTextMessage = 0x62, PresenceRequest = 0x71, RenameRequest = 0x6E }
#pragma warning restore 1591 // Missing XML comment for publicly visible type or member
}
