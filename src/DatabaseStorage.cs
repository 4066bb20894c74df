/*
 * Sends encrypted JSON queries to a backend URL from a coroutine and keeps a list of queries that
 * timed out so they can be replayed. PerformQuery first replays any cached queries, then posts its
 * own, polls until it finishes or the timeout passes, and routes the decrypted reply to onDone or
 * onError. Timed-out queries are stored already encrypted, and SaveCachedQueries and
 * LoadCachedQueries move the list to and from PlayerPrefs so it can outlive a restart.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class DatabaseStorage
{
    private List<string> _cachedQuerys = new List<string>();

    /// <summary>
    /// Performs a query to the backend
    /// </summary>
    /// <param name="saveOnFail">When the request fails, should the request be saved to perform later</param>
    public IEnumerator PerformQuery<T>(string root, IQuery<T> query, TemplateDelegate<T> onDone,ErrorDelegate<T> onError, float timeOut, bool saveOnFail = false)
    {
        if (_cachedQuerys.Count > 0)
        {
            // Stepping the replay coroutine by hand means the WaitForSeconds values it yields are
            // dropped, so each of its polling steps lasts one frame here instead of 0.1 s.
            var cachedenum = PerformCachedQuery(root, timeOut);
            while (cachedenum.MoveNext())
            {
                yield return null;
            }
        }

        // The timeout is measured in real time, unaffected by Time.timeScale; with timeOut 5 and
        // the 0.1 s wait below, the request is checked roughly fifty times.
        float timestamp = Time.realtimeSinceStartup;
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("raw", Backend.Instance._helloEncryption.Encrypt(query.GetRawJSON));
        WWW www = new WWW(root, wwwForm);

        var timedOut = true;
        while (Time.realtimeSinceStartup - timestamp < timeOut)
        {
            if (www.isDone)
            { 
                timedOut = false;
                if (string.IsNullOrEmpty(www.error))
                {
                    // Return Done action
                    string decryptedString = Backend.Instance._helloEncryption.Decrypt(www.text);
                    // If the decrypted text is not a JSON object, that text itself becomes the
                    // error message, reported as UnknownError.
                    Hashtable hash = JSON.JsonDecode(decryptedString) as Hashtable;             
                    if (hash != null)
                    {
                        // A reply's errorType is parsed as an ErrorId; only NoError passes the
                        // "data" entry to the query's ParseData, and any other code reaches
                        // onError with the server's message.
                        var errorType = (ErrorId)int.Parse(hash["errorType"].ToString());
                        var errorMessage = hash["errorMessage"].ToString();
                        if(errorType == ErrorId.NoError)
                        {
                            // No actual error
                            if (onDone != null)
                                onDone(query.ParseData(hash["data"]));
                                
                        }
                        else
                        {
                            if (onError != null)
                                onError(errorType, errorMessage, query);
                            
                        }
                    }
                    else
                    {
                        // Return abnormal json
                        if (onError != null)
                            onError(ErrorId.UnknownError, decryptedString, query);   
                    }
                }
                else
                {
                   // Return actual error
                    if (onError != null)
                        onError(ErrorId.UnknownError, www.error, query);
                }
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Only a timeout can save the query; transport errors and error replies are reported but
        // never cached, even with saveOnFail set.
        if (timedOut)
        {
            if (saveOnFail)
            {
                SaveFailedQuery(Backend.Instance._helloEncryption.Encrypt(query.GetRawJSON));
            }
            if (onError != null)
                onError(ErrorId.Timeout,"Connection timed out",query);
        }
    }

    /// <summary>
    /// Posts each cached query in turn with the same timeout; any request that finishes in time is
    /// dropped whatever its reply, and the list is replaced by the ones that timed out, keeping
    /// their order.
    /// </summary>
    private IEnumerator PerformCachedQuery(string root, float timeOut)
    {
        var failed = new List<string>();
        for (int i = 0; i < _cachedQuerys.Count; i++)
        {
            var query = _cachedQuerys [i];

            float timestamp = Time.realtimeSinceStartup;
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("raw", query);
            WWW www = new WWW(root, wwwForm);
                
            var timedOut = true;
            while (Time.realtimeSinceStartup - timestamp < timeOut)
            {
                if (www.isDone)
                {
                    timedOut = false;
                    // Move to next entry
                    Debug.Log("Cached query success");
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            if (timedOut)
            {
                // Query failed continue to next
                Debug.Log("Cached query TO");
                failed.Add(query);
            }
        }
        _cachedQuerys = failed;
    }

    public void SaveFailedQuery(string queryString)
    {
        _cachedQuerys.Add(queryString);
    }

    public void SaveCachedQueries()
    {
        PlayerPrefs.SetInt("DATABASE_NUM_CACHED_QUERIES", _cachedQuerys.Count);
        for (int i = 0; i < _cachedQuerys.Count; ++i)
        {
            PlayerPrefs.SetString("DATABASE_CACHED_QUERY_" + i, _cachedQuerys[i]);
        }
    }

    /// <summary>
    /// Entries are appended to the current list and blank ones are skipped; the stored count
    /// decides how many indexed keys are read, so keys left from an earlier, longer save are
    /// ignored.
    /// </summary>
    public void LoadCachedQueries()
    {
        var numQuery = PlayerPrefs.GetInt("DATABASE_NUM_CACHED_QUERIES", 0);
        for (int i = 0; i < numQuery; ++i)
        {
            var query = PlayerPrefs.GetString("DATABASE_CACHED_QUERY_" + i, string.Empty);
            if(!string.IsNullOrEmpty(query))
                _cachedQuerys.Add(query);
        }
    }
}
