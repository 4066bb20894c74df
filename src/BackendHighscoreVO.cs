/*
 * Holds one highscore entry from the backend and builds it from decoded JSON: FromHash copies each
 * key of a Hashtable into a field, parsing the numeric ones, ListFromHash applies it to every
 * element of an ArrayList in order, and ToString renders an entry for logs such as the test GUI's
 * feedback area. Parsing is all-or-nothing, so one bad row makes the whole list call throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackendHighscoreVO
{
    public int position;
    public string uid;
    public string firstname;
    public string lastname;
    public int score;
    public string date;
    public string email;
    public int value1;
    public int value2;
    public int value3;
    public int value4;
    public int value5;
    public int value6;
    public int value7;
    public int value8;
    public int value9;
    public string facebookID;

    /// <summary>
    /// Every value goes through ToString first, so a boxed number and its text both work, e.g. 42
    /// or "42" give position 42; a missing key yields null and throws a NullReferenceException, and
    /// text such as "4.5" makes int.Parse throw a FormatException.
    /// </summary>
    public static BackendHighscoreVO FromHash(System.Collections.Hashtable data)
    {
        return new BackendHighscoreVO()
        {
            position = int.Parse(data["position"].ToString()),
            uid = data["uid"].ToString(),
            firstname = data["firstname"].ToString(),
            lastname = data["lastname"].ToString(),
            score = int.Parse(data["score"].ToString()),
            date = data["date"].ToString(),
            email = data["email"].ToString(),
            value1 = int.Parse(data["value1"].ToString()),
            value2 = int.Parse(data["value2"].ToString()),
            value3 = int.Parse(data["value3"].ToString()),
            value4 = int.Parse(data["value4"].ToString()),
            value5 = int.Parse(data["value5"].ToString()),
            value6 = int.Parse(data["value6"].ToString()),
            value7 = int.Parse(data["value7"].ToString()),
            value8 = int.Parse(data["value8"].ToString()),
            value9 = int.Parse(data["value9"].ToString()),
            facebookID = data["facebook_id"].ToString(),
        };
    }

    public static List<BackendHighscoreVO> ListFromHash(System.Collections.ArrayList data)
    {
        List<BackendHighscoreVO> hsList = new List<BackendHighscoreVO>();
        for (int i = 0; i < data.Count; i++)
        {
            // An element that is not a Hashtable becomes null here and then throws inside
            // FromHash; an empty ArrayList gives an empty list.
            hsList.Add(FromHash(data[i] as Hashtable));
        }
        return hsList;
    }

    public override string ToString()
    {
        return string.Format("[BackendHighscoreVO] position: {0} uid: {1} firstName: {2}" +
            "lastName: {3} score: {4} date: {5} email: {6} value1: {7} value2: {8}" +
            "value3: {9} value4: {10} value5: {11} value6: {12} value7: {13} value8: {14} " +
            "value9: {15} facebook_id: {16}", 
            position, uid, firstname, lastname, score, date, email, value1, value2, 
            value3, value4, value5, value6, value7, value8, value9, facebookID);
    }
}
