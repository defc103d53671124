/*
 * Opens share pages on Twitter and Facebook in the browser, filled from the strings below.
 * Instance holds whichever object awoke last.
 */
using UnityEngine;

public class ShareManager : MonoBehaviour
{
    string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";

    string TWEET_LANGUAGE = "en";

    string textToDisplay =
            "Join a thrilling runner game to catch the devil and escape the black hole!";

    string AppID = "FB app ID";
    string Link = "https://google.com";

    string[] Pictures =
    {
        "picture drive url here"
    };
    string Caption = "Escape the black hole NOW!";
    string Description =
        "Join a thrilling runner game to catch the devil and escape the black hole!";

    public static ShareManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public string Picture
    {
        // Random.Range with integers excludes the maximum, so the index is always valid. The array
        // needs at least one entry.
        get { return Pictures[Random.Range(0, Pictures.Length)]; }
    }

    public void ShareOnTwitter()
    {
        // Builds the tweet intent query from the escaped text and language.
        Application.OpenURL
            (TWITTER_ADDRESS +
            "?text=" + WWW.EscapeURL(textToDisplay) +
            "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
    }

    public void ShareOnFacebook()
    {
        Application.OpenURL("https://www.facebook.com/dialog/feed?app_id=" + AppID +
            "&link=" + Link +
            "&picture=" + Picture +
            "&caption=" + Caption +
            "&description=" + Description);
    }
}
