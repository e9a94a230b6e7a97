/*
 * Carries a user's previous and new name alongside the user held by the base arguments, both fixed
 * at construction and read-only afterwards.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;

    /// <summary>
    /// Provides arguments for the <see cref="BelraTro.ReallySimpleIM.NetworkProvider.UserNameChanged" /> event.
    /// </summary>
    public class UserNameChangedEventArgs : UserEventArgs
    {
        private String oldName;
        private String newName;

        /// <summary>
        /// Internal, so only this assembly raises it; names are stored as given, unchecked, and may
        /// be null.
        /// </summary>
        internal UserNameChangedEventArgs(User user, String oldName, String newName) : base(user)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        public String OldName {
            get {
                return oldName;
            }
        }

        public String NewName {
            get {
                return newName;
            }
        }
    }
}
