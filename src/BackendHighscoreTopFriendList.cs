/*
 * Builds the HighscoreGetFriendsToplist request. A session id and a user count are always sent;
 * country, level, platform and the date range are sent only when set. GetRawJSON rebuilds the JSON
 * on each read from the readonly fields. ParseData hands the reply, cast to ArrayList, to
 * BackendHighscoreVO.ListFromHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BackendHighscoreTopFriendList : IQuery<List<BackendHighscoreVO>>
{
    private readonly string _sessionId;
    private readonly int _numUsers;
    private readonly string _country;
    private readonly int _level;
    private readonly string _platform;
    private readonly string _dateFrom;
    private readonly string _dateTo;

    /// <summary>
    /// numUsers defaults to 10; empty strings and level -1 are the markers for leaving a filter
    /// out.
    /// </summary>
    public BackendHighscoreTopFriendList(string sessionId, int numUsers = 10, string country = "", 
                                         int level = -1, string platform = "", 
                                         string dateFrom = "", string dateTo = "")
    {
        _sessionId = sessionId;
        _numUsers = numUsers;
        _country = country;
        _level = level;
        _platform = platform;
        _dateFrom = dateFrom;
        _dateTo = dateTo;
    }
    
    public List<BackendHighscoreVO> ParseData(object data)
    {
        // If the reply is not an ArrayList, the as cast passes null on instead of throwing.
        return BackendHighscoreVO.ListFromHash(data as ArrayList);
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            Hashtable data = new Hashtable();
            
            request.Add("data", data);
            request.Add("method", "HighscoreGetFriendsToplist");
            data.Add("sessionId", _sessionId);
            data.Add("numOfUsers", _numUsers);
            
            if (!String.IsNullOrEmpty(_country))
            {
                data.Add("country", _country);
            }
            // Only -1 is skipped: level 3 adds a level key of 3, and level 0 adds one of 0.
            if (_level != -1)
            {
                data.Add("level", _level);
            }
            if (!String.IsNullOrEmpty(_platform))
            {
                data.Add("platform", _platform);
            }
            if (!String.IsNullOrEmpty(_dateFrom))
            {
                data.Add("dateFrom", _dateFrom);
            }
            if (!String.IsNullOrEmpty(_dateTo))
            {
                data.Add("dateTo", _dateTo);
            }

            return JSON.JsonEncode(request);
        }
    }
}
