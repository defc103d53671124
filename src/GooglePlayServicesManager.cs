using UnityEngine;

public class GooglePlayServicesManager : MonoBehaviour
{
    public static GooglePlayServicesManager Instance;

    public string leaderboardID;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Social.localUser.Authenticate((success) => Debug.Log("Authentication " + (success ? "succeeded" : "failed")));
    }

    public void ShowLeaderboard()
    {
        Social.ReportScore((long)SaveDataManager.Instance.saveData.HighScore, leaderboardID, (success) => { });
        Social.ShowLeaderboardUI();
    }
}
