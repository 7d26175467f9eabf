// Stand-in for the ad, in-app store and leaderboard services behind the game's PluginManager: they record what was asked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    public static class ServiceLog
    {
        public static List<string> Events = new List<string>();

        static ServiceLog()
        {
            Engine.OnReset += () => Events.Clear();
        }
    }

    public static class AdService
    {
        public static void ShowRewarded(Action<bool> onDone)
        {
            ServiceLog.Events.Add("ad: rewarded watched");
            if (onDone != null)
            {
                onDone(true);
            }
        }

        public static void ShowInterstitial(string position)
        {
            ServiceLog.Events.Add("ad: interstitial " + position);
        }
    }

    public static class StoreService
    {
        static bool payNext;

        static StoreService()
        {
            Engine.OnReset += () => payNext = false;
        }

        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            bool paid = payNext;
            payNext = false;
            ServiceLog.Events.Add("store: buy " + productId + " -> " + (paid ? "paid" : "unpaid"));
            if (onResult != null)
            {
                onResult(productId, paid);
            }
        }

        public static void PayNextPurchaseForTest()
        {
            payNext = true;
        }
    }

    public static class LeaderboardService
    {
        public static void SubmitScore(string boardId, long score)
        {
            ServiceLog.Events.Add("leaderboard: submit " + boardId + " " + score);
        }

        public static void Show()
        {
            ServiceLog.Events.Add("leaderboard: show");
        }
    }
}
