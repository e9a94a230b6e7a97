/*
 * Indexes users by their endpoint so the provider can find a sender's User from each datagram's
 * source.
 */
namespace BelraTro.ReallySimpleIM {
    using System;
    using System.Collections.ObjectModel;
    using System.Net;

    internal class UserDictionary : KeyedCollection<IPEndPoint, User> {
        protected override IPEndPoint GetKeyForItem(User item) {
            return item.Address;
        }

        internal Boolean TryGetValue(IPEndPoint key, out User item) {
            // KeyedCollection creates its lookup dictionary lazily, so before any Add this reports
            // not found instead of dereferencing null.
            if (Dictionary != null) {
                return Dictionary.TryGetValue(key, out item);
            }
            else {
                item = null;
                return false;
            }
        }
    }
}
