using System.Collections.Generic;

namespace Microsoft.Shell
{
    /// <summary>
    /// Classes may implement this interface to process a new command line
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Called when a subsequent application instance is started.
        /// </summary>
        /// <param name="args">The command line of the subsequent instance.</param>
        /// <returns>True to signal the first instance to activate.</returns>
        /// <remarks>
        /// 	<para>The subsequent instance does not start as long as this callback is in process.</para>
        /// </remarks>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
