using System.Net.Http;
using AdaptiveImages.Configuration;
using AdaptiveImages.Helpers;
using EPiServer.Logging;
using EPiServer.ServiceLocation;

namespace AdaptiveImages.Licensing;

/// <summary>
/// Reports the module's name and version to the configured address at start, and logs the answer.
/// </summary>
internal static class CallHomeClient
{
    private static readonly ILogger _logger = LogManager.GetLogger(typeof(CallHomeClient));

    /// <summary>
    /// Returns at once; the call runs in the background and its result is only logged. Without a
    /// configured address no call is made.
    /// </summary>
    internal static Task Call()
    {
        var url = ServiceLocator.Current.GetInstance<IAddonSettings>().CallHomeUrl;
        if (string.IsNullOrWhiteSpace(url))
            return Task.CompletedTask;

        return Task.Run(async () =>
        {
            try
            {
                using var client = new HttpClient();
                using var response = await client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["module"] = VersionUtil.ModuleName,
                    ["version"] = VersionUtil.Version
                }));
                var answer = await response.Content.ReadAsStringAsync();
                _logger.Information($"Call home to {url} answered {(int)response.StatusCode}: {answer}");
            }
            catch (Exception ex)
            {
                _logger.Error($"Call home to {url} failed", ex);
            }
        });
    }
}
