/*
 * A chat peer identified by the endpoint its datagrams came from, with a display name and status
 * that only the provider changes.
 */
namespace BelraTro.ReallySimpleIM {
    using System;
    using System.Globalization;
    using System.Net;

    public class User {
        private string name = String.Empty;

        internal User(IPEndPoint address) {
            if (address == null) 
                throw new ArgumentNullException("address");

            this.address = address;
        }

        private IPEndPoint address;
        internal IPEndPoint Address {
            get { 
                return address; 
            }
        }

        // These should not be able to fail if using an IPEndPoint to create the User
        public String Name {
            get {
                // Line breaks become spaces and ends are trimmed, so a stored " Ann\r\nB " reads
                // as "Ann  B".
                return name.Replace('\n', ' ').Replace('\r', ' ').Trim();
            }
            internal set {
                if (value == null)
                    throw new ArgumentNullException("value");

                // An empty value leaves the previous name in place; null throws.
                if (value != String.Empty)
                    name = value;
            }
        }

        public UserStatus Status { get; internal set; }

        /// <summary>
        /// With an empty name the leading space is trimmed away, leaving just the parenthesised
        /// endpoint.
        /// </summary>
        public override String ToString() {
            return String.Format(CultureInfo.CurrentCulture, "{0} ({1})",
                Name, Address).Trim();
        }
    }
}
