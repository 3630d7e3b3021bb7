/*
 * Hosts the plugin's lifecycle. The constructor configures Serilog, initializes the SailPlay
 * context and view session, and then runs the plugin with a shared subscriptions stack. Dispose
 * undoes this in reverse: it stops the plugin, disposes the stack, shuts down the view session and
 * flushes Serilog. Each teardown step catches its own exceptions, so one failure does not skip the
 * steps after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using SailPlayPlugin;
using Serilog;
using Plugin.LogEventSinks;
using Plugin.Extensions;
using Sentry;
using Sentry.Serilog;
using Serilog.Events;
using PluginContext = Resto.Front.Api.PluginContext;


namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Dispose pops and disposes this stack until it is empty, so entries are released
        /// last-in-first-out.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;


        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // A startup exception is logged rather than thrown, and every step after the failing
            // one is skipped.
            try
            {
                InitializeComponents();

                ViewSession.Initialize();

                SailPlayPlugin.Plugin.Run(
                    subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                // Writes straight to the terminal log because Serilog may not be configured yet if
                // the failure happened early.
                PluginContext.Log.Error(e.Message, e);
            }
        }
        public void Dispose()
        {
            // Stop runs before the subscriptions are disposed. An InvalidComObjectException is
            // ignored silently, while other exceptions are logged.
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException) { }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each Pop is wrapped on its own, so a failing Dispose does not leave the remaining
            // entries undisposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException) { }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // Runs last so that events logged during teardown are flushed. Afterwards Serilog
            // calls go nowhere, so the final message uses the terminal log directly.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }

        #region private methods

        private void InitializeComponents()
        {
            InitializeLogger();

            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options => {
                    // The SENTRY_DSN environment variable takes precedence over the constant.
                    options.Dsn = Environment.GetEnvironmentVariable("SENTRY_DSN") ?? Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    // Information and above are kept as breadcrumbs, but only Warning and above
                    // are sent as Sentry events.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    // Queries the host while the logger is being built. If this throws, logger
                    // creation fails and the constructor's catch handles it.
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions options)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();

            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();

            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        #endregion
    }
}
