/*
 * Event data for a status transition, holding the user plus the status before and after;
 * NetworkProvider raises it only when the two differ.
 */
namespace BelraTro.ReallySimpleIM
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Provides arguments for the <see cref="BelraTro.ReallySimpleIM.NetworkProvider.UserStatusChanged" /> event.
    /// </summary>
    public class UserStatusChangedEventArgs : UserEventArgs
    {
        private UserStatus oldStatus;
        private UserStatus newStatus;

        internal UserStatusChangedEventArgs(User user, UserStatus oldStatus, UserStatus newStatus) : base(user)
        {
            this.oldStatus = oldStatus;
            this.newStatus = newStatus;
        }

        public UserStatus OldStatus {
            get {
                return oldStatus;
            }
        }

        public UserStatus NewStatus {
            get {
                return newStatus;
            }
        }
    }
}
