/*
 * Base event data carrying the User an event concerns; the user is set once by the constructor.
 */
namespace BelraTro.ReallySimpleIM
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class UserEventArgs : EventArgs
    {
        private User user;

        
        internal UserEventArgs(User user)
        {
            this.user = user;
        }

        public User User {
            get {
                return user;
            }
        }
    }
}
