/*
 * Starts the example site on a free loopback port with Kestrel, so the site can send HTTP requests
 * to its own endpoints. Field initializers run before the constructor body, so _cacheSetting and
 * Log already exist when StartServer builds the host and calls ConfigureWebHost, which also reads
 * _port. Every message the site logs is formatted into Log under a lock, and the test cache folder
 * is deleted on dispose. SiteCollection makes xUnit share one instance across all tests of the
 * "Site" collection.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace AdaptiveImages.Tests;

/// <summary>
/// The example site, started once on a loopback port for every test of the collection, with its
/// own disk cache folder and a record of what it logs.
/// </summary>
public class SiteFixture : WebApplicationFactory<Program>
{
    private readonly int _port;

    public SiteFixture()
    {
        // Binding to port 0 lets the operating system pick a free port; the listener is stopped so
        // Kestrel can bind that port.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // UseKestrel must come before StartServer, because StartServer builds the host with the
        // port chosen here.
        UseKestrel(_port);
        StartServer();
        // The content root is only known once the host runs, so the absolute cache path is
        // resolved after start.
        CachePath = Path.Combine(Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath, _cacheSetting);
    }

    /// <summary>
    /// The disk cache setting is relative to the site's content root.
    /// </summary>
    private readonly string _cacheSetting = "App_Data/tests-" + Guid.NewGuid().ToString("N");

    public string CachePath { get; }

    /// <summary>
    /// The recording logger appends to this list, and readers must lock it too.
    /// </summary>
    public List<string> Log { get; } = new();

    /// <summary>
    /// With roles null no header is sent, so the request carries no roles at all.
    /// </summary>
    public HttpClient Client(string roles = null)
    {
        var client = CreateClient();
        if (roles != null)
            client.DefaultRequestHeaders.Add("X-Roles", roles);
        return client;
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("AdaptiveImages:DiskCachePath", _cacheSetting);
        // The call-home target is this same site, on the port picked in the constructor.
        builder.UseSetting("AdaptiveImages:CallHomeUrl", $"http://localhost:{_port}/licence-server/call-home");
        builder.ConfigureLogging(logging => logging.AddProvider(new RecordingLoggerProvider(Log)));
    }

    protected override void Dispose(bool disposing)
    {
        // The server is disposed first, so it has stopped writing to the cache folder before the
        // folder is deleted.
        base.Dispose(disposing);
        if (Directory.Exists(CachePath))
            Directory.Delete(CachePath, true);
    }

    /// <summary>
    /// One object is both the provider and the logger for every category; level, event id and
    /// category are ignored.
    /// </summary>
    private sealed class RecordingLoggerProvider(List<string> log) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Requests log from several threads, and SiteTests.Logged takes the same lock to read.
            lock (log)
                log.Add(formatter(state, exception));
        }

        public void Dispose()
        {
        }
    }
}

[CollectionDefinition(Name)]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
    public const string Name = "Site";
}
