using Serilog.Core;
using Serilog.Events;
using System;
using Resto.Front.Api;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;
        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // A null format provider leaves rendering to the current culture.
            var message = logEvent.RenderMessage(_formatProvider);

            // Only Error and Fatal events carry the exception to the terminal log.
            if (logEvent.Level >= LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(message, logEvent.Exception);
                return;
            }

            if (logEvent.Level >= LogEventLevel.Error)
            {
                PluginContext.Log.Error(message);
                return;
            }

            if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
                return;
            }

            // Every level not matched above, including Debug and Verbose, is logged as a
            // warning.
            PluginContext.Log.Warn(message);
        }
    }
}
