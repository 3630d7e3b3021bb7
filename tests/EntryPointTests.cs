/*
 * Runs the plug-in's EntryPoint against the stub host and a local stub Sentry server, and reads
 * the terminal log back from redirected console output. Each test gets a fresh port, DSN, console
 * writer and host from the constructor, and Dispose puts standard output back and closes the
 * server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Plugin;
using Resto.Front.Api;
using Serilog;
using Stubs;
using Xunit;

// One class: the plug-in, Serilog and Sentry hold static state, so these tests run one at a time.
public sealed class EntryPointTests : IDisposable
{
    private readonly TextWriter stdout = Console.Out;
    private readonly StringWriter terminalLog = new StringWriter();
    private readonly SentryServer sentry;

    public EntryPointTests()
    {
        // Port 0 makes the operating system choose a free port; the listener is stopped at once so
        // that SentryServer can bind the same port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        sentry = new SentryServer($"http://127.0.0.1:{port}/");
        // SENTRY_DSN is the environment variable the Sentry SDK reads for its DSN; its host and
        // port are the stub server's, so captured events land in sentry.Events.
        Environment.SetEnvironmentVariable("SENTRY_DSN", $"http://key@127.0.0.1:{port}/56");
        // Redirected before ConsoleLog is created, so every line the terminal log writes goes into
        // terminalLog.
        Console.SetOut(terminalLog);
        PluginContext.Log = new ConsoleLog();
        PluginContext.Operations = new HostOperations("Bar 7", "Cafe Test", "T-001");
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        sentry.Dispose();
    }

    /// <summary>
    /// Rebuilt from the whole log on each read; RemoveEmptyEntries drops the empty piece after the
    /// final newline, so "a\nb\n" gives two lines.
    /// </summary>
    private string[] Lines => terminalLog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void StartAndStopReportOnTheTerminalLog()
    {
        var plugin = new EntryPoint();
        // The terminal id is a new Guid for each HostOperations, so only the text on either side
        // of the parentheses is checked.
        Assert.Contains(Lines, line => line.StartsWith("Info Serving terminal Bar 7 (")
            && line.EndsWith(") of restaurant Cafe Test, department T-001"));
        Assert.Contains("Info Project iiko-sailplay 0.10.25 (dev) started", Lines);

        plugin.Dispose();
        // The last two lines show the project's stop message written before the EntryPoint's own.
        Assert.Equal(new[] { "Info Project stopped", "Info Plugin stopped." }, Lines[^2..]);
    }

    [Fact]
    public void SerilogEventsReachTheTerminalLogByLevel()
    {
        using (new EntryPoint())
        {
            // Counting first leaves the startup lines out, so only the lines from these five calls
            // are compared, in order.
            var before = Lines.Length;
            Log.Information("i");
            Log.Warning("w");
            Log.Error("e");
            Log.Error(new InvalidOperationException("x"), "ex");
            Log.Fatal(new InvalidOperationException("y"), "f");
            // Fatal also comes out as Error, as ILog has no fatal level, and the two-argument
            // Error adds the exception's full type name and message.
            Assert.Equal(
                new[] { "Info i", "Warn w", "Error e", "Error ex System.InvalidOperationException: x",
                    "Error f System.InvalidOperationException: y" },
                Lines.Skip(before));
        }
    }

    [Fact]
    public void StartupFailureIsLoggedAndSwallowed()
    {
        // Set before construction, so the host call fails while the EntryPoint starts; the
        // constructor must not throw.
        PluginContext.Operations = new FailingHost();
        var plugin = new EntryPoint();
        Assert.Contains("Error no host System.InvalidOperationException: no host", Lines);

        plugin.Dispose();
        Assert.Equal("Info Plugin stopped.", Lines.Last());
    }

    [Fact]
    public void WarningsAndErrorsReachSentryWithTagsAndBreadcrumbs()
    {
        using (new EntryPoint())
        {
            Log.Information("Till opened");
            Log.Warning("Paper low");
            Log.Error(new InvalidOperationException("Printer gone"), "Print failed");
        }

        // Read only after the using block has disposed the EntryPoint.
        var events = sentry.Events.Select(item => JsonDocument.Parse(item).RootElement).ToArray();
        // The Information entry does not become an event of its own; it is expected only as a
        // breadcrumb on the error event.
        Assert.Equal(
            new[] { "Paper low", "Print failed" },
            events.Select(item => item.GetProperty("logentry").GetProperty("message").GetString()));
        foreach (var item in events)
        {
            var tags = item.GetProperty("tags");
            Assert.Equal("Bar 7", tags.GetProperty("TerminalName").GetString());
            Assert.Equal("Cafe Test", tags.GetProperty("RestaurantName").GetString());
            Assert.Equal("T-001", tags.GetProperty("DepartmentCode").GetString());
            Assert.Equal(Consts.ProjectName, tags.GetProperty("ProjectName").GetString());
            Assert.Equal(Consts.ReleaseType, item.GetProperty("environment").GetString());
            Assert.Equal(Consts.ReleaseVersion, item.GetProperty("release").GetString());
        }
        // Index 1 is the "Print failed" event, by the order asserted above.
        var exception = events[1].GetProperty("exception").GetProperty("values")[0];
        Assert.Equal("System.InvalidOperationException", exception.GetProperty("type").GetString());
        Assert.Equal("Printer gone", exception.GetProperty("value").GetString());
        Assert.Contains(events[1].GetProperty("breadcrumbs").EnumerateArray(),
            crumb => crumb.GetProperty("message").GetString() == "Till opened");
    }

    private sealed class FailingHost : IOperationService
    {
        public Terminal GetHostTerminal() => throw new InvalidOperationException("no host");
        public Restaurant GetHostRestaurant() => throw new InvalidOperationException("no host");
    }
}
