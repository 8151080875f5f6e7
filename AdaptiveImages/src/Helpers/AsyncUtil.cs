using System;
using System.Threading;
using System.Threading.Tasks;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.Logging;

namespace AdaptiveImages.Helpers;

/// <summary>
/// Helper for reading a value with a time limit.
/// </summary>
internal static class AsyncUtil
{
    private static Injected<ILoggerFactory> _loggerFactory;
    /// <summary>
    /// Resolved when the class is first used, so the service locator must be ready before any call.
    /// </summary>
    private static readonly ILogger _logger = _loggerFactory.Service.CreateLogger("AsyncUtil");

    /// <summary>
    /// Runs the given function on a background task and returns its result,
    /// or throws when it does not complete within the given time.
    /// </summary>
    /// <typeparam name="T">Type of the returned value</typeparam>
    /// <param name="propertyFunc">Function that produces the value</param>
    /// <param name="timeoutMilliseconds">Time to wait for the value, in milliseconds</param>
    /// <returns>The value returned by the function</returns>
    /// <exception cref="TimeoutException"></exception>
    public static async Task<T> GetPropertyWithTimeoutAsync<T>(Func<T> propertyFunc, int timeoutMilliseconds)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = cancellationTokenSource.Token;

        // Run the function in an async context.
        var propertyTask = Task.Run(propertyFunc, cancellationToken);

        // Returns as soon as the function or the delay finishes, whichever is first.
        if (await Task.WhenAny(propertyTask, Task.Delay(timeoutMilliseconds, cancellationToken)) != propertyTask)
        {
            // Cancel the task to cleanup resources if timeout occurred.
            cancellationTokenSource.Cancel();
            // Cancelling only stops the delay; a function that has already started keeps running
            // in the background and its result is dropped.
            throw new TimeoutException("Operation timed out before property value could be retrieved");
        }

        // Awaiting the finished task passes on any exception the function threw.
        return await propertyTask;
    }
}
