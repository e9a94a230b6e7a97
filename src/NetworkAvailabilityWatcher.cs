/*
 * Tracks whether the machine has a usable IPv4 network and reports changes through a callback.
 * Start subscribes to address, availability and power events, then evaluates once. Each event
 * re-checks the interfaces under the shared lock and calls the availability callback only when the
 * state changes or is unknown. On suspend while online, it calls the before-offline callback
 * first, reports offline and marks the state unknown, so resume reports again. Dispose
 * unsubscribes, and later events do nothing.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using Microsoft.Win32;
using BelraTro.ReallySimpleIM.Properties;

namespace BelraTro.ReallySimpleIM
{
	sealed class NetworkAvailabilityWatcher : IDisposable
	{
		internal delegate void OnAvailabilityChanged(bool nowOnline);
		internal delegate void OnBeforeOffline();

		readonly object syncRoot;
		/// <summary>
		/// Null means unknown: before Start, after a suspend and after Dispose; it forces the next
		/// evaluation to report.
		/// </summary>
		bool? online;
		bool started, disposed;
		OnAvailabilityChanged availabilityCallback;
		OnBeforeOffline beforeOfflineCallback;

		internal NetworkAvailabilityWatcher(object syncRoot, OnAvailabilityChanged availabilityCallback, OnBeforeOffline beforeOfflineCallback)
		{
			if (syncRoot == null) throw new ArgumentNullException("syncRoot");
			if (availabilityCallback == null) throw new ArgumentNullException("availabilityCallback");
			if (beforeOfflineCallback == null) throw new ArgumentNullException("beforeOfflineCallback");
			this.syncRoot = syncRoot;
			this.availabilityCallback = availabilityCallback;
			this.beforeOfflineCallback = beforeOfflineCallback;
		}

		internal void Start()
		{
			lock (syncRoot) {
				if (disposed) throw new ObjectDisposedException(ToString());
				if (started) throw new InvalidOperationException(Resources.InstanceAlreadyStarted);
				started = true;
				NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
				NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
				// Because online is still null, this first evaluation always reports the initial
				// state.
				ProcessNetworkChange();
				SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
			}
		}

		void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			ProcessNetworkChange();
		}

		void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
		{
			ProcessNetworkChange();
		}

		void ProcessNetworkChange()
		{
			lock (syncRoot) {
				if (disposed) return;
				bool newValue = NetworkReallyAvailable();
				// If the state is true before and after an address change, nothing is reported;
				// any flip, or an unknown previous state, fires the callback.
				if (online != newValue || online == null) {
					online = newValue;
					availabilityCallback(newValue);
				}
			}
		}

		// compare http://support.microsoft.com/kb/836834 and http://support.microsoft.com/kb/249847 and http://www.codeproject.com/dotnet/connection_check_2.asp
		static bool NetworkReallyAvailable()
		{
			// An interface qualifies if it is up, not loopback, supports multicast, can send, and
			// has a preferred IPv4 unicast address; the first match returns true.
			foreach (NetworkInterface net in NetworkInterface.GetAllNetworkInterfaces()) {
				if (net.OperationalStatus != OperationalStatus.Up) continue;
				if (net.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				if (!net.SupportsMulticast) continue;
				if (net.IsReceiveOnly) continue;
				foreach (UnicastIPAddressInformation ip in net.GetIPProperties().UnicastAddresses) {
					// If the platform does not implement this state, the preferred-address check
					// is skipped rather than rejecting the address.
					try { if (ip.DuplicateAddressDetectionState != DuplicateAddressDetectionState.Preferred) continue; }
					catch (NotImplementedException) { } // not on Mono
					// IPv6 works*, use below to filter that out
					//    * http://www.microsoft.com/technet/community/columns/cableguy/cg0707.mspx
					//    * and http://www.microsoft.com/communities/newsgroups/en-us/default.aspx?query=broadcast+ipv6+protocol+unreachable
					if (ip.Address.AddressFamily != AddressFamily.InterNetwork) continue;
					try { Debug.WriteLine(string.Format("Network available by interface ID {0} '{1}' a {2} on {3} with {4} seconds left prefered and {5} seconds valid.", net.Id, net.Name, net.NetworkInterfaceType, ip.Address, ip.AddressPreferredLifetime, ip.AddressValidLifetime)); }
					catch (NotImplementedException) { } // not on Mono
					return true;
				}
			}
			Debug.WriteLine("Network not available");
			return false;
		}

		void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			lock (syncRoot) {
				if (disposed) return;
				// Callbacks run while syncRoot is held, so they must not block on another thread
				// that needs this lock.
				if (e.Mode == PowerModes.Suspend && NetworkAvailable) { // consider the computer to go offline before sleep is called
					beforeOfflineCallback();
					// Resetting to null makes the resume evaluation report even when availability
					// is unchanged from before the suspend.
					online = null;
					availabilityCallback(false);
				} else ProcessNetworkChange(); // consider the computer to go back online after it has resumed
			}
		}

		public bool NetworkAvailable
		{
			get {
				lock (syncRoot) {
					if (disposed) throw new ObjectDisposedException(ToString());
					// An unknown state reads as offline.
					return online ?? false;
				}
			}
		}

		public void Dispose()
		{
			lock (syncRoot) {
				// Disposing before Start only sets the flag, so a later Start throws
				// ObjectDisposedException.
				if (!started) { disposed = true; return; } // nothing to release
				if (disposed) return;
				disposed = true;
				online = null;
				SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
				NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
				NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
			}
		}
	}
}
