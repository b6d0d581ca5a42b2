using System;

namespace PriroTia.Chorus.FrameworkBaseline
{
    /// <summary>
    /// Represents an abstract version.
    /// </summary>
    public abstract class Version
    {
        /// <summary>
        /// Gets a string representation of the version.
        /// </summary>
        public string VersionString { get; protected set; }
        /// <summary>
        /// Gets an int number that represents the build of the version (an opaque number).
        /// </summary>
        public int BuildNumber { get; protected set; }

        /// <summary>
        /// Prevent this instance being created directly.
        /// </summary>
        protected Version()
        { }
    }
}
