using System;
using System.Collections.Generic;
using Serilog;

namespace SailPlayPlugin
{
    public static class Plugin
    {
        /// <summary>
        /// Starts the project; subscriptions it makes go on the stack for EntryPoint to release.
        /// </summary>
        public static void Run(
            Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information(
                "Project {ProjectName:l} {ReleaseVersion:l} ({ReleaseType:l}) started",
                projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            Log.Information("Project stopped");
        }
    }
}
