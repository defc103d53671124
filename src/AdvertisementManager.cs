using System;
using UnityEngine.Advertisements;

public static class AdvertisementManager
{
    // An interstitial shows on every third press of Play and every third return to the menu.
    public static void OnPressPlay()
    {
        if (++SaveDataManager.Instance.saveData.timesPressedPlay % 3 == 0)
            Advertisement.Show("video", new ShowOptions());
    }

    public static void OnGoToMenu()
    {
        if (++SaveDataManager.Instance.saveData.timesWentToMenu % 3 == 0)
            Advertisement.Show("video", new ShowOptions());
    }

    public static void PlayRewardedVideo(Action<bool> onFinish)
    {
        Advertisement.Show("rewardedVideo", new ShowOptions
        {
            resultCallback = (result) => onFinish(result == ShowResult.Finished)
        });
    }
}
