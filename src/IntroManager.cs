/*
 * Plays an intro movie and shows the splash, then loads build scene 1 additively and unloads build
 * scene 0 when that load completes. Meanwhile a bar follows the load progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroManager : MonoBehaviour
{
    public GameObject splash;
    public Image loadingBarFill;

    AsyncOperation asyncLoadOperation;

    IEnumerator Start()
    {
        Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        splash.SetActive(true);

        yield return new WaitForSeconds(0.25F);

        asyncLoadOperation = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        asyncLoadOperation.completed += AsyncOperation_completed;
    }

    void AsyncOperation_completed(AsyncOperation obj)
    {
        SceneManager.UnloadSceneAsync(0);
    }

    void Update()
    {
        if (asyncLoadOperation != null)
            loadingBarFill.fillAmount = Mathf.Lerp(loadingBarFill.fillAmount, asyncLoadOperation.progress, Time.deltaTime * 2F);
    }
}
