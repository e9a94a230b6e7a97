/*
 * Carries the new availability flag for the NetworkAvailabilityChanged event, set once by the
 * internal constructor.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;

    public class NetworkAvailabilityChangedEventArgs : EventArgs
    {
        internal NetworkAvailabilityChangedEventArgs(Boolean networkAvailable)
        {
            NetworkAvailable = networkAvailable;
        }

        public Boolean NetworkAvailable { get; private set; }
    }
}
