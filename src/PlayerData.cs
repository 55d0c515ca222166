 
/// <summary>
/// Static store over Unity PlayerPrefs for high scores, the lost-game count, saved login strings
/// and the last watched news id. It keeps separate high-score keys for offline and logged-in play
/// and picks one through PlayFabManager.Instance.IsLoggedIn.
/// </summary>
public class PlayerData
{
    /// <summary>
    /// hsKey holds the offline high score and hslKey the logged-in one. lostKey is a local counter,
    /// separate from the "Lost" user data kept on PlayFab.
    /// </summary>
    public const string hsKey = "hs";
    public const string hslKey = "hsl";
    public const string lostKey = "lg";

    public static bool IsLoggedIn = false;

    public static string Name { get; private set; }
    public static bool hasVIPLicence { get; private set; }
    public static int Points { get; private set; }

    /// <summary>
    /// Keeps only the maximum: with 40 stored, a score of 35 leaves 40 and a score of 50 stores 50.
    /// A missing key is seeded with 0 before the comparison.
    /// </summary>
    public static void SetNewScore(int score)
    {
        if(!PlayFabManager.Instance.IsLoggedIn)
        {
            if (!UnityEngine.PlayerPrefs.HasKey(hsKey))
            {
                UnityEngine.PlayerPrefs.SetInt(hsKey, 0);
            }
            if (UnityEngine.PlayerPrefs.GetInt(hsKey) < score)
            {
                UnityEngine.PlayerPrefs.SetInt(hsKey, score);
            }
        }
        else if(PlayFabManager.Instance.IsLoggedIn)
        {
            if (!UnityEngine.PlayerPrefs.HasKey(hslKey))
            {
                UnityEngine.PlayerPrefs.SetInt(hslKey, 0);
            }
            if (UnityEngine.PlayerPrefs.GetInt(hslKey) < score)
            {
                UnityEngine.PlayerPrefs.SetInt(hslKey, score);
            }
        } 
    }

    /// <summary>
    /// Increments the local lost counter, seeding it with 0 first so the first loss stores 1.
    /// </summary>
    public static void SetLostGame()
    {
        if (!UnityEngine.PlayerPrefs.HasKey(lostKey))
        {
            UnityEngine.PlayerPrefs.SetInt(lostKey, 0);
        }

        int gamesLost = UnityEngine.PlayerPrefs.GetInt(lostKey);
        UnityEngine.PlayerPrefs.SetInt(lostKey, gamesLost + 1);
    }

    /// <summary>
    /// Overwrites both stored strings with the given values, which Email and Pass then read back.
    /// </summary>
    public static void SetLoginData(string email, string pass)
    {
        if (!UnityEngine.PlayerPrefs.HasKey("mail") && !UnityEngine.PlayerPrefs.HasKey("pas"))
        {
            UnityEngine.PlayerPrefs.SetString("mail", " ");
            UnityEngine.PlayerPrefs.SetString("pas", " ");
        }

        UnityEngine.PlayerPrefs.SetString("mail", email);
        UnityEngine.PlayerPrefs.SetString("pas", pass);
    }

    public static string Email
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetString("mail");
        }
    }

    public static string Pass
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetString("pas");
        }
    }

    /// <summary>
    /// getHighScoreLocal reads the offline key, while getHighScore reads the logged-in key that
    /// PlayFabManager uploads as a statistic.
    /// </summary>
    public static int getHighScoreLocal
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetInt(hsKey);
        }
    }

    public static int getHighScore
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetInt(hslKey);
        }
    }

    public static int getLostGames
    {
        get
        {
            return UnityEngine.PlayerPrefs.GetInt(lostKey);
        }
    }

    /// <summary>
    /// The news counts as watched only when the stored id equals the given id exactly;
    /// SetWatchedNewsID writes that id.
    /// </summary>
    public static bool HasAlreadyWatchedNews(string ID)
    {
        return UnityEngine.PlayerPrefs.GetString("news_") == ID;
    }
    
    
    public static void SetWatchedNewsID(string id)
    {
         UnityEngine.PlayerPrefs.SetString("news_", id);
    }

    /// <summary>
    /// Seeds "0" only when the key is absent, so a watched id that is already stored survives later
    /// calls.
    /// </summary>
    public static void SetUpNewsPrefs()
    {
        if(!UnityEngine.PlayerPrefs.HasKey("news_"))
        {
            UnityEngine.PlayerPrefs.SetString("news_", "0");
        }
    }

    public static void LoginPlayer(string email, string password)
    {
        
    }

    public static void RegisterPlayer(string email, string password, string username)
    {
        
    }
}
