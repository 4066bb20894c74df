/*
 * Sends a UserUpdateFriendList request with a session id and a friends list; ParseData ignores the
 * reply and returns true.
 */
using System.Collections;

public class BackendUserUpdateFriendList : IQuery<bool>
{
    private readonly string _sessionId;
    private readonly ArrayList _friends;

    public BackendUserUpdateFriendList(string sessionId, ArrayList friends)
    {
        _sessionId = sessionId;
        // Only the reference is kept, so later changes the caller makes to the list show up in
        // what GetRawJSON encodes.
        _friends = friends;
    }
    
    public bool ParseData(object data)
    {
        return true;
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            
            request.Add("method", "UserUpdateFriendList");
            Hashtable data = new Hashtable();
            request.Add("data", data);
            data.Add("sessionId", _sessionId);            
            data.Add("friends", _friends);

            return JSON.JsonEncode(request);
        }
    }
}
