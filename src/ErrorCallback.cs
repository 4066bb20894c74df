/// <summary>
/// Error codes an ErrorDelegate callback receives with a message and the query.
/// </summary>
public enum ErrorId
{
    NoError = 0,
    Timeout = 1,
    UnknownError = 2
}

public delegate void ErrorDelegate<T>(ErrorId errorId, string errorMessage, IQuery<T> query);
