// Plain stand-in for the CMS API (not the real product): CMS loggers that write to Microsoft.Extensions.Logging.
using System.Diagnostics;
using System.Runtime.CompilerServices;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.Logging;

namespace EPiServer.Logging;

public static class LogManager
{
    /// <summary>A logger named after the calling class.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ILogger GetLogger() => GetLogger(new StackFrame(1, false).GetMethod()?.DeclaringType ?? typeof(LogManager));

    public static ILogger GetLogger(Type type) => new ExtensionsLogger(type?.FullName ?? "Cms");

    /// <summary>
    /// Writes through the ILoggerFactory of the service locator, looked up at each call (a logger
    /// made in a static field before the host has started still logs later); without one, nothing is written.
    /// </summary>
    private sealed class ExtensionsLogger : ILogger
    {
        private readonly string _category;

        public ExtensionsLogger(string category)
        {
            _category = category;
        }

        public void Debug(string message) => Target()?.LogDebug(message);

        public void Information(string message) => Target()?.LogInformation(message);

        public void Warning(string message) => Target()?.LogWarning(message);

        public void Error(string message, Exception exception) => Target()?.LogError(exception, message);

        private Microsoft.Extensions.Logging.ILogger Target() =>
            ServiceLocator.Current.TryGetExistingInstance(out ILoggerFactory factory) ? factory.CreateLogger(_category) : null;
    }
}
