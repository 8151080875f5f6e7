// Plain stand-in for the CMS API (not the real product): the CMS logger interface.
namespace EPiServer.Logging;

public interface ILogger
{
    void Debug(string message);

    void Information(string message);

    void Warning(string message);

    void Error(string message, Exception exception);
}
