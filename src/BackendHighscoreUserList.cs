/*
 * Builds the HighscoreGetUserlist request, which sends a session id, counts of users to take
 * before and after, and optional filters. The constructor fixes the values, and GetRawJSON encodes
 * them as a method name and a data table. ParseData hands the reply, cast to ArrayList, to
 * BackendHighscoreVO.ListFromHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BackendHighscoreUserList : IQuery<List<BackendHighscoreVO>>
{
    private readonly string _sessionId;
    private readonly int _numUsersBefore;
    private readonly int _numUsersAfter;
    private readonly string _country;
    private readonly int _level;
    private readonly string _platform;
    private readonly string _dateFrom;
    private readonly string _dateTo;

    /// <summary>
    /// With the defaults, numOfUsersBefore and numOfUsersAfter are both 5 and no filter key is
    /// sent.
    /// </summary>
    public BackendHighscoreUserList(string sessionId, int numUsersBefore = 5, int numUsersAfter = 5,
                                    string country = "", int level = -1, string platform = "", 
                                    string dateFrom = "", string dateTo = "")
    {
        _sessionId = sessionId;
        _numUsersBefore = numUsersBefore;
        _numUsersAfter = numUsersAfter;
        _country = country;
        _level = level;
        _platform = platform;
        _dateFrom = dateFrom;
        _dateTo = dateTo;
    }
    
    public List<BackendHighscoreVO> ParseData(object data)
    {
        // The as cast turns a reply that is not an ArrayList into null instead of an exception.
        return BackendHighscoreVO.ListFromHash(data as ArrayList);
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            Hashtable data = new Hashtable();
            
            // The request holds a reference to data, so keys added below still appear when it is
            // encoded.
            request.Add("data", data);
            request.Add("method", "HighscoreGetUserlist");
            data.Add("sessionId", _sessionId);
            data.Add("numOfUsersBefore", _numUsersBefore);
            data.Add("numOfUsersAfter", _numUsersAfter);
            
            if (!String.IsNullOrEmpty(_country))
            {
                data.Add("country", _country);
            }
            // Level -1 means no level filter; any other value, 0 included, is sent.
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
