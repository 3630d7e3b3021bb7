/*
 * Compile-time constants used by the entry point for the license attribute, log enrichment, Sentry
 * tags and the arguments passed to the plugin run.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        /// <summary>
        /// Used only when the SENTRY_DSN environment variable is unset.
        /// </summary>
        public const string SentryDsn = "https://PUBLIC_KEY@sentry.company.example/56";
        public const string ElkUrl = "https://elk.company.example";
        public const string ReleaseVersion = "0.10.25";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
