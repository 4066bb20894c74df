/// <summary>
/// Satisfies IGALogger with an empty constructor and four methods that do nothing, so logging calls
/// through it are discarded.
/// </summary>
public class GAEmptyLogger : IGALogger
{

    public GAEmptyLogger()
    {
    }

    public void log(string data) { }

    public void logStartRequest(string url) { }

    public void logSuccessfulRequest(string url) { }

    public void logFailedRequest(string url, string error) { }
}
