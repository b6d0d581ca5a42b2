using System;

namespace PriroTia.Chorus.Framework.LocalMode
{
    /// <summary>
    /// Contains version information of local mode interoperation framework.
    /// </summary>
    public class Version : PriroTia.Chorus.FrameworkBaseline.Version
    {
        /// <summary>
        /// Both the build number and the version string come from the running CLR, not from this
        /// assembly.
        /// </summary>
        internal Version()
        {
            BuildNumber = System.Environment.Version.Build;
            VersionString = "Local Framework " + System.Environment.Version.ToString();
        }
    }
}
