namespace BelraTro.ReallySimpleIM.Properties {
    using System;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("BelraTro.ReallySimpleIM.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Looks up a localized string similar to The instance has already been started.
        /// </summary>
        internal static String InstanceAlreadyStarted {
            get {
                return resourceManager.GetString("InstanceAlreadyStarted");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The instance has not been started.
        /// </summary>
        internal static String InstanceNotStarted {
            get {
                return resourceManager.GetString("InstanceNotStarted");
            }
        }
    }
}
