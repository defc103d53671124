// Stand-ins for the outside services the game calls: the library's licence check, the curved-world shader
// asset, the ad service, the app store and the leaderboard sign-in service behind Social. None of them is
// rebuilt; each does the plain part the game's own code needs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GarbeLor
{
    /// <summary>
    /// Stand-in for the GarbeLor library's licence verification. The maker's licence service can't be had
    /// here, so it always refuses, and nothing in the program sets isChecked.
    /// </summary>
    public static class VerificationManager
    {
        public static bool isChecked;
        public static bool CheckVerification() => false;
    }
}

/// <summary>Stand-in for the curved-world shader controller asset: hands m_curvature to a shader global each frame.</summary>
public class BendControllerRadial : MonoBehaviour
{
    public float m_curvature;
    void Update() => Shader.SetGlobalFloat("_Curvature", m_curvature);
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Stand-in for the ad service: prints the ad it would show and reports it watched to the end.</summary>
    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[Ad] " + placementId + " shown and watched to the end");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>Stand-in for the app store's billing: it answers unpaid. Only a test's own code sets paidForTests.</summary>
    public static class AppStore
    {
        public static bool paidForTests;

        public static void Buy(string productId, Action<bool> onResult)
        {
            Debug.Log("[Store] " + productId + (paidForTests ? ": paid" : ": not paid"));
            onResult(paidForTests);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for the leaderboard sign-in service: signs the local user in, keeps reported scores, prints a board.</summary>
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) => callback(authenticated = true);
        }

        static readonly Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated)
                (boards.TryGetValue(board, out var scores) ? scores : boards[board] = new List<long>()).Add(score);
            callback(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            foreach (var board in boards)
                Debug.Log("[Leaderboard " + board.Key + "] " + string.Join(", ", board.Value.OrderByDescending(s => s).Select((s, i) => (i + 1) + ". " + s)));
        }
    }
}
