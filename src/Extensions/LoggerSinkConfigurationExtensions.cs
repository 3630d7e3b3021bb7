/*
 * Adds IikoSink() to Serilog's WriteTo, so that events reach the terminal log through IikoSink,
 * which renders them with the optional format provider.
 */
using Serilog.Configuration;
using Serilog;
using Serilog.Events;
using System;
using Plugin.LogEventSinks;

namespace Plugin.Extensions
{
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(
            this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
