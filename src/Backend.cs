using UnityEngine;

/// <summary>
/// Class containing public functions for doing any requests to the backend API
/// </summary>
public class Backend : MonoBehaviour 
{
    /// <summary>
    /// key and iv are read once in Awake, so changing them later has no effect on the encryption
    /// object. RootURL and Timeout are read on every Request.
    /// </summary>
    public class DatabaseSettings
    {
        public readonly string key = "YOUR_ENCRYPTION_KEY";
        public readonly string iv = "YOUR_ENCRYPTION_IV";
        public readonly string RootURL = "https://backend.example/public/game/api/encryptedGateway.php";
        public float Timeout = 10;

        /// <summary>
        /// The settings text asset Resources/DatabaseSettings, a JSON object with key, iv and
        /// RootURL, replaces the literals above when it is shipped.
        /// </summary>
        public DatabaseSettings()
        {
            var asset = Resources.Load("DatabaseSettings", typeof(TextAsset)) as TextAsset;
            var settings = asset == null ? null : JSON.JsonDecode(asset.text) as System.Collections.Hashtable;
            if (settings == null)
                return;
            key = settings["key"].ToString();
            iv = settings["iv"].ToString();
            RootURL = settings["RootURL"].ToString();
        }
    }
    
    /// <summary>
    /// Different login types
    /// </summary>
    public enum LoginType
    { 
        /// <summary>
        /// The numeric values are sent as the "type" field by BackendUserCreateOrLogin, so
        /// renumbering changes what the server receives.
        /// </summary>
        Email = 1,
        Alias = 2,
        Facebook = 3,
        Employee = 4
    }

    // Singleton instance
    private static Backend _instance;

    // Reference to encryption object, so sent data can be encrypted
    // so it's a bit safer sending back and forth
    public HelloEncryption _helloEncryption;

    // Settings for the database connection
    public DatabaseSettings _databaseSettings = new DatabaseSettings();

    // Reference to database storage, which contains stuff needed to easily call requests from
    // the backend
    private DatabaseStorage _databaseStorage;
    
    // Current login type
    public static LoginType CurrentLoginType = LoginType.Email;
    
    // Public accessor for the singleton
    public static Backend Instance
    {
        // Created on first access. AddComponent runs Awake before it returns, so storage and
        // encryption are ready when Instance is first used. DontDestroyOnLoad keeps the object and
        // its query cache across scene loads.
        get
        {
            // Check if singleton exists
            if (_instance == null)
            {
                // No instance exist, create one

                // Create a game object
	            GameObject newGameObject = new GameObject("BACKEND");

                // Add object to the dont destory on load
	            DontDestroyOnLoad(newGameObject);
				
                // Finally add a component of this type to the game object, which is what
                // makes this x thing be a singleton
                _instance = newGameObject.AddComponent<Backend>();
            }
			
            // Return the one instance that exists 
            return _instance;
        }
    }

    /// <summary>
    /// Unity function, called when the object is created, we use it to actually create
    /// reference the modules in it
    /// </summary>
    private void Awake()
    {
        // Create database storage
        _databaseStorage = new DatabaseStorage();
        
        // Load all query attempts that failed
        _databaseStorage.LoadCachedQueries();
        
        // Create reference to encryption object
        _helloEncryption = new HelloEncryption(_databaseSettings.key, _databaseSettings.iv);
    }

    /// <summary>
    /// Failed queries are written to storage only here, at quit. The null check covers a quit
    /// before Awake has run.
    /// </summary>
    private void OnApplicationQuit()
    {
        // Save any queries that failed to perform
        if (_databaseStorage != null)
            _databaseStorage.SaveCachedQueries();
    }

    /// <summary>
    /// Performs any query, requires code that creates one of the existing Query types<br>
    /// to perform a request to the server to get data from it or save data to it
    /// </summary>
    /// <typeparam name="T">
    /// The returning data format
    /// </typeparam>
    /// <param name="query">
    /// The query to perform
    /// </param>
    /// <param name="onDone">
    /// Method called when server replies back with something
    /// </param>
    /// <param name="onError">
    /// Method called if something went wrong
    /// </param>
    public void Request<T>(IQuery<T> query, TemplateDelegate<T> onDone, ErrorDelegate<T> onError, bool saveOnFail = false)
    {
        // Perform the query
        StartCoroutine(_databaseStorage.PerformQuery(_databaseSettings.RootURL, query,
            onDone, onError, _databaseSettings.Timeout, saveOnFail));
    }

    /// <summary>
    /// Saves a query for later
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="query"></param>
    public void SaveQueryForLater<T>(IQuery<T> query)
    {
        // Only the raw JSON string is kept; the query object and its callbacks are not.
        _databaseStorage.SaveFailedQuery(query.GetRawJSON);
    }

    /// <summary>
    /// Performs any query we failed to perform earlier, if we failed do perform
    /// any of these earlier they will be saved to the HD and to this fuction can be
    /// called from time to time to update the leaderboard when it's reasonable to assume
    /// that the player has connected to the Internet again
    /// </summary>
    public void PerformCached()
    {
        // NullRequest carries no JSON and no callbacks, and saveOnFail is false. This call exists
        // only to make PerformQuery send the queries cached earlier.
        StartCoroutine(_databaseStorage.PerformQuery<bool>(_databaseSettings.RootURL, new NullRequest(), 
            null, null, _databaseSettings.Timeout, false));
    }
}
