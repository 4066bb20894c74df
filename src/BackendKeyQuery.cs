/*
 * Sends a KeyExists request with one key and reads the reply table. It returns "USED" when the
 * user field reads USED, and otherwise the uid field as a string.
 */
using System.Collections;

public class BackendKeyQuery : IQuery<string>
{
    private readonly string _key = string.Empty;

    public BackendKeyQuery(string key)
    {
        _key = key;
    }
    
    public string ParseData(object data)
    {
        Hashtable hash = data as Hashtable;
        
        // Check if the key has already been used
        if (hash["user"].ToString() == "USED")
        {
            return "USED";
        }
        
        // For example, a reply with user "x" and uid 42 gives "42".
        return hash["uid"].ToString();
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            Hashtable data = new Hashtable();
            
            request.Add("data", data);
            request.Add("method", "KeyExists");

            data.Add("key", _key);
            
            return JSON.JsonEncode(request);
        }
    }
}
