/*
 * Holds a logged-in user as returned by the backend, filled by FromHash from a decoded JSON
 * Hashtable; the sessionUID it carries is what later per-user highscore requests are sent with.
 * Every field, the scores included, is kept as text without parsing.
 */
using UnityEngine;
using System.Collections;

public class BackendUserVO
{
    public string sessionUID;
    public string facebookId;
    public string alias;
    public string firstname;
    public string lastname;
    public string employeeNr;
    public string email;
    public string country;
    public string status;
    public string location;
    public string scoreRaw;
    public string scorePercent;
    public string data;
    public string company;
    public string department;
    public string extra1;
    public string extra2;
    public string extra3;

    /// <summary>
    /// All eighteen keys must be present, since a missing one yields null and its ToString throws;
    /// inside the initializer the left-hand data names the field and the right-hand data the
    /// parameter, so the field receives the text of the "data" entry.
    /// </summary>
    public static BackendUserVO FromHash(System.Collections.Hashtable data)
    {
        return new BackendUserVO(){
            sessionUID = data["sessionUID"].ToString(),
            facebookId = data["facebookId"].ToString(),
            alias = data["alias"].ToString(),
            firstname = data["firstname"].ToString(),
            lastname = data["lastname"].ToString(),
            employeeNr = data["employeeNr"].ToString(),
            email = data["email"].ToString(),
            country = data["country"].ToString(),
            status = data["status"].ToString(),
            location = data["location"].ToString(),
            scoreRaw = data["scoreRaw"].ToString(),
            scorePercent = data["scorePercent"].ToString(),
            data = data["data"].ToString(),
            company = data["company"].ToString(),
            department = data["department"].ToString(),
            extra1 = data["extra1"].ToString(),
            extra2 = data["extra2"].ToString(),
            extra3 = data["extra3"].ToString()
        };
    }
}
