/*
 * Sends a ConsumeKey request pairing a key with a user mail; the fields are fixed at construction
 * and encoded on each GetRawJSON read.
 */
using System.Collections;

public class BackendKeyUpdate : IQuery<bool>
{
    private readonly string _key = string.Empty;
    private readonly string _userMail = string.Empty;

    public BackendKeyUpdate(string key, string userMail)
    {
        _key = key;
        _userMail = userMail;
    }
    
    public bool ParseData(object data)
    {
        // The reply is not read; any answer counts as true.
        return true;
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            Hashtable data = new Hashtable();
            
            request.Add("data", data);
            request.Add("method", "ConsumeKey");

            data.Add("key", _key);
            data.Add("user", _userMail);

            return JSON.JsonEncode(request);
        }
    }
}
