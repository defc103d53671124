/*
 * Holds the player's saved progress and settings. Setting Score pushes it to the score UI and
 * raises HighScore when it is beaten, which pushes that value too. Setting Sound mutes or unmutes
 * all audio through the listener volume.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class SaveData
{
    public float Score
    {
        get { return score; }
        set
        {
            score = value;
            // Any exception from the UI update is swallowed, so the high-score check below still
            // runs.
            try
            {
                GameUIManager.Instance.UpdateScoreText(score);
            }
            catch { }

            if (score > HighScore)
                HighScore = score;
        }
    }

    /// <summary>
    /// The current score is left out of serialization, while highScore below is included.
    /// </summary>
    [NonSerialized]
    float score;

    [SerializeField]
    float highScore;
    public float HighScore
    {
        get { return highScore; }
        private set {
            highScore = value;

            try
            {
                GameUIManager.Instance.UpdateHighScoreText(value);
            }
            catch {
            }
        }
    }

    public bool Sound
    {
        get { return sound; }
        set
        {
            sound = value;
            AudioListener.volume = value ? 1 : 0;
        }
    }


    public List<int> powerupsPurchased = new List<int>();

    public bool showTutorial;
    public int timesPressedPlay;
    public int timesWentToMenu;
    public int timesWatchedVideoToContinueToday;
    public long lastCheckedFileTime;

    public bool sound = true;

    public SaveData()
    {
        Score = 0;
        HighScore = 0;

        Sound = true;

        powerupsPurchased = new List<int>();
        showTutorial = true;
    }

    public void ResetTemporaryData()
    {
        Score = 0;
    }
}
