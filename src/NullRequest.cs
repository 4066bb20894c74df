/// <summary>
/// Mostly used internally, can be used to perform requests to the backend, but that request will not be send.<br>
/// Mostly used as a return type inorder to check if the data that got saved on the device got removed when<br>
/// performing requests that failed earlier
/// </summary>
public class NullRequest : IQuery<bool>
{
    public NullRequest()
    {
        
    }
    
    /// <summary>
    /// Always true, since this query has no reply data to read.
    /// </summary>
    public bool ParseData(object data)
    {
        return true;
    }

    public string GetRawJSON
    {
        get
        {
            // Do not bother performing a request, return nothing
            return string.Empty;
        }
    }
}
