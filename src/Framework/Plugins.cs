/*
 * Connects the game to ad, store and leaderboard services, localized texts and the framework's
 * sprite config. PluginManager forwards calls to Services and turns a successful purchase into an
 * "iap_event" notification on XJEventManager, so buyers learn results through the event bus rather
 * than a return value. LTLocalization loads each language's JSON table on first use and caches it.
 * ZendaRaData builds its sprite collections in Awake from the names listed in sprites.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace ZendaRa
{
    public enum AdsPosition
    {
        GameMiddle,
        GameEnd
    }

    public class IapEventArgs : EventArgs
    {
        public bool Success;
        public string iapProductId;
    }

    /// <summary>
    /// Ads, store and leaderboard over the service stand-ins. AdsDisable is kept in PlayerPrefs.
    /// </summary>
    public class PluginManager : MonoBehaviour
    {
        public static PluginManager Instance;

        public bool AdsDisable
        {
            // Ads count as enabled until SetDontShowAds stores 1.
            get { return PlayerPrefs.GetInt("AdsDisable", 0) == 1; }
        }

        void Awake()
        {
            Instance = this;
        }

        public void ShowRewardAds(Action onFinished)
        {
            Services.AdService.ShowRewarded(watched =>
            {
                // A skipped or failed rewarded ad calls nothing, so onFinished runs only after a
                // full watch. A null callback is allowed.
                if (watched && onFinished != null)
                {
                    onFinished();
                }
            });
        }

        public void RequestInterstitial(AdsPosition position)
        {
            if (!AdsDisable)
            {
                // The position travels as its enum name, e.g. "GameEnd".
                Services.AdService.ShowInterstitial(position.ToString());
            }
        }

        public void SubmitScore(int score)
        {
            Services.LeaderboardService.SubmitScore(GPGSIds.leaderboard_flappy_man_leaderboard, score);
        }

        public void ShowLeaderBoard()
        {
            Services.LeaderboardService.Show();
        }

        public void SetDontShowAds()
        {
            PlayerPrefs.SetInt("AdsDisable", 1);
            PlayerPrefs.Save();
        }

        public void BuyProduct(string productId)
        {
            Services.StoreService.Purchase(productId, (id, success) =>
            {
                // Failed purchases post nothing, so "iap_event" listeners only ever receive
                // Success set to true.
                if (success)
                {
                    // The id reported back by the store, not the requested productId, goes into
                    // the event.
                    Singleton<XJEventManager>.Instance.PostNotification("iap_event", this, new IapEventArgs { Success = true, iapProductId = id });
                }
            });
        }
    }

    public static class Utility
    {
        public const string StoreUrl = "https://play.google.com/store/apps/details?id=com.example.breakout";

        public static float DeviceAspect
        {
            // Width over height as a float, e.g. 1920 by 1080 gives about 1.78.
            get { return (float)Screen.width / Screen.height; }
        }

        public static void Share()
        {
            Application.OpenURL(StoreUrl);
        }

        public static void RateUs()
        {
            Application.OpenURL("market://details?id=com.example.breakout");
        }

        public static void SendEmail(string address)
        {
            Application.OpenURL("mailto:" + address);
        }
    }

    public enum LanguageType
    {
        CN,
        EN,
        /// <summary>
        /// Chinese shares CN's value, so both select the same text table.
        /// </summary>
        Chinese = CN
    }

    /// <summary>
    /// Texts by key from Resources/Texts/CN.json or EN.json; the language is kept in PlayerPrefs
    /// (EN when unset).
    /// </summary>
    public static class LTLocalization
    {
        private static Dictionary<LanguageType, Dictionary<string, string>> texts = new Dictionary<LanguageType, Dictionary<string, string>>();

        public static LanguageType LanguageType
        {
            // An unset language reads as EN; the language is stored as the enum's integer.
            get { return (LanguageType)PlayerPrefs.GetInt("LanguageType", (int)LanguageType.EN); }
            set { PlayerPrefs.SetInt("LanguageType", (int)value); }
        }

        public static string GetText(string key)
        {
            LanguageType language = LanguageType;
            Dictionary<string, string> table;
            if (!texts.TryGetValue(language, out table))
            {
                // Every language other than CN reads the EN file.
                TextAsset asset = Resources.Load<TextAsset>(language == LanguageType.CN ? "Texts/CN" : "Texts/EN");
                if (asset == null)
                {
                    // Without a text file the key itself comes back and nothing is cached, so the
                    // load is tried again on the next call.
                    return key;
                }
                table = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
                // Each language's table is read once and kept for the rest of the run.
                texts[language] = table;
            }
            string text;
            // A missing key falls back to the key itself, so untranslated text shows its key.
            return table.TryGetValue(key, out text) ? text : key;
        }
    }

    public class SpriteCollectionConfig
    {
        public Dictionary<string, Dictionary<string, Sprite>> uiSpriteCollectionDictionary = new Dictionary<string, Dictionary<string, Sprite>>();
    }

    public class PluginManagerConfig
    {
        public string developerEmail = "developer@example.com";
    }

    /// <summary>
    /// Framework config: the UI sprite collections, built from "collection/name" entries of
    /// sprites (blank placeholders named so), and the plugin config.
    /// </summary>
    public class ZendaRaData : MonoBehaviour
    {
        public static ZendaRaData Instance;
        public string[] sprites;
        public PluginManagerConfig pluginManagerConfig = new PluginManagerConfig();
        public SpriteCollectionConfig spriteCollectionConfig;

        void Awake()
        {
            Instance = this;
            spriteCollectionConfig = new SpriteCollectionConfig();
            Dictionary<string, Dictionary<string, Sprite>> collections = spriteCollectionConfig.uiSpriteCollectionDictionary;
            foreach (string path in sprites)
            {
                // An entry such as "ui/Play" goes into collection "ui" under the name "Play";
                // segments past the second are not used.
                string[] parts = path.Split('/');
                if (!collections.ContainsKey(parts[0]))
                {
                    collections[parts[0]] = new Dictionary<string, Sprite>();
                }
                Sprite sprite = Resources.Load<Sprite>(path);
                // The loaded sprite takes its full path as its name, e.g. "ui/Play".
                sprite.name = path;
                collections[parts[0]][parts[1]] = sprite;
            }
        }
    }
}
