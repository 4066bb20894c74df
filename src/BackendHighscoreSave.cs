/*
 * Builds the HighscoreSave request, which submits one score with its session, optional descriptive
 * fields and nine integer values. Unlike the list queries, it sends every field, defaults
 * included. ParseData ignores the reply and returns true, so the typed result carries no outcome.
 */
using System.Collections;

public class BackendHighscoreSave : IQuery<bool>
{
    private readonly string _sessionId;
    private readonly int _score;
    private readonly string _country;
    private readonly string _data;
    private readonly int _level;
    private readonly string _platform;
    private readonly int _value1;
    private readonly int _value2;
    private readonly int _value3;
    private readonly int _value4;
    private readonly int _value5;
    private readonly int _value6;
    private readonly int _value7;
    private readonly int _value8;
    private readonly int _value9;

    /// <summary>
    /// level defaults to 1, not -1, and there is no omit marker. A call with only sessionId and
    /// score still sends level 1, empty strings for country, data and platform, and zeros for
    /// value1 to value9.
    /// </summary>
    public BackendHighscoreSave(string sessionId, int score, string country = "", string data = "", int level = 1,
                                string platform = "", int value1 = 0, int value2 = 0, int value3 = 0, int value4 = 0,
                                int value5 = 0, int value6 = 0, int value7 = 0, int value8 = 0, int value9 = 0)
    {
        _sessionId = sessionId;
        _country = country;
        _score = score;
        _data = data;
        _level = level;
        _platform = platform;
        _value1 = value1;
        _value2 = value2;
        _value3 = value3;
        _value4 = value4;
        _value5 = value5;
        _value6 = value6;
        _value7 = value7;
        _value8 = value8;
        _value9 = value9;
    }

    public bool ParseData(object data)
    {
        // The data argument is never read, so any reply, even null, yields true.
        return true;
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();
            request.Add("method", "HighscoreSave");
            Hashtable data = new Hashtable();
            // Adding data before filling it works, as the request keeps a reference to this same
            // Hashtable.
            request.Add("data", data);

            data.Add("sessionId", _sessionId);
            data.Add("country", _country);
            data.Add("score", _score);
            data.Add("data", _data);
            data.Add("level", _level);
            data.Add("platform", _platform);
            data.Add("value1", _value1);
            data.Add("value2", _value2);
            data.Add("value3", _value3);
            data.Add("value4", _value4);
            data.Add("value5", _value5);
            data.Add("value6", _value6);
            data.Add("value7", _value7);
            data.Add("value8", _value8);
            data.Add("value9", _value9);

            return JSON.JsonEncode(request);
        }
    }
}
