/*
 * Builds a UserLoginOrCreate request. The constructor checks that the field matching the chosen
 * login type is filled, then fills one data Hashtable with the type number and each non-empty
 * field. GetRawJSON wraps that same table in a new request each time it is read. ParseData turns
 * the reply table into a BackendUserVO.
 */
using System;
using System.Collections;
using UnityEngine;

public class BackendUserCreateOrLogin : IQuery<BackendUserVO>
{
    /// <summary>
    /// Filled once in the constructor and shared by every GetRawJSON read.
    /// </summary>
    private Hashtable data = new Hashtable();
    
    public BackendUserCreateOrLogin(Backend.LoginType type, string firstName = "", string lastName = "", 
                                    string country = "", string password = "", string email = "", 
                                    string alias = "", string facebookId = "", string employeeNr = "", string company = "", 
                                    string department = "", string extra1 = "", string extra2 = "", 
                                    string extra3 = "")
    {
        // Only the field tied to the type is required: Alias with an empty alias throws, while an
        // empty email is then allowed.
        switch (type)
        {
            case Backend.LoginType.Email:
                if (String.IsNullOrEmpty(email))
                {
                    throw new UnityException("You must type an 'email' when using LoginType.EMAIL");
                }
                break;
            case Backend.LoginType.Alias:
                if (String.IsNullOrEmpty(alias))
                {
                    throw new UnityException("You must type an 'alias' when using LoginType.ALIAS");
                }
                break;
            case Backend.LoginType.Facebook:
                if (String.IsNullOrEmpty(facebookId))
                {
                    throw new UnityException("You must type an 'facebook id' when using LoginType.FACEBOOK");
                }
                break;
            case Backend.LoginType.Employee:
                if (String.IsNullOrEmpty(employeeNr))
                {
                    throw new UnityException("You must type an 'employee id' when using LoginType.EMPLOYEE");
                }
                break;
            default:
                // Reached by casting an int outside 1 to 4 to LoginType, for example
                // (Backend.LoginType)0.
                throw new UnityException("You must use type from class 'BackendLoginType'");
        }

        // The type goes out as its number, so Facebook sends 3.
        data.Add("type", (int) type);

        TryAdd("firstname", firstName);
        TryAdd("lastname", lastName);
        TryAdd("country", country);
        TryAdd("password", password);
        TryAdd("email", email);
        TryAdd("alias", alias);
        TryAdd("facebookId", facebookId);
        TryAdd("employeeNr", employeeNr);
        TryAdd("company", company);
        TryAdd("department", department);
        TryAdd("extra1", extra1);
        TryAdd("extra2", extra2);
        TryAdd("extra3", extra3);
    }

    /// <summary>
    /// Skips null and empty values, so with type Alias and only alias "neo" set, data holds just
    /// type 2 and alias.
    /// </summary>
    private void TryAdd(string key, string val)
    {
        if (!String.IsNullOrEmpty(val))
        {
            data.Add(key, val);
        }
    }
    
    public BackendUserVO ParseData(object data)
    {
        // Here data is the parameter, which hides the field of the same name.
        return BackendUserVO.FromHash(data as Hashtable);
    }

    public string GetRawJSON
    {
        get
        {
            Hashtable request = new Hashtable();

            request.Add("method", "UserLoginOrCreate");
            request.Add("data", data);

            return JSON.JsonEncode(request);
        }
    }
}
