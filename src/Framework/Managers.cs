using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZendaRa;

/// <summary>
/// Music and tones over placeholder clips. CurrentMusic is what plays (null when silent);
/// Tones lists the tones played, last one last.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    public string CurrentMusic;
    public List<string> Tones = new List<string>();
    private string musicName;

    public bool MusicStatus
    {
        // A missing key reads as 1, so music and sound are on for a first run.
        get { return PlayerPrefs.GetInt("MusicStatus", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("MusicStatus", value ? 1 : 0);
            PlayerPrefs.Save();
            // Turning music back on resumes the last requested track, since musicName is kept
            // while muted.
            CurrentMusic = value ? musicName : null;
        }
    }

    public bool SoundStatus
    {
        get { return PlayerPrefs.GetInt("SoundStatus", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("SoundStatus", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        Instance = this;
    }

    public void PlayMusic(string musicName)
    {
        // The name is remembered even with music off, so that MusicStatus can restore it later.
        this.musicName = musicName;
        CurrentMusic = MusicStatus ? musicName : null;
    }

    public void StopMusic()
    {
        musicName = null;
        CurrentMusic = null;
    }

    public void PlayTone(string toneName)
    {
        // With sound off, a tone is dropped rather than queued, so Tones lists only tones that
        // would have been heard.
        if (SoundStatus)
        {
            Tones.Add(toneName);
        }
    }
}

public static class Yielders
{
    /// <summary>
    /// One WaitForSeconds per distinct duration is shared by every caller. Keys are exact floats,
    /// so durations that differ in the last bit get separate entries.
    /// </summary>
    private static Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds GetWaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        if (!waits.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waits[seconds] = wait;
        }
        return wait;
    }
}

public class DropPackManager
{
    public static DropPackManager Instance = new DropPackManager();
    private int totalGold;

    public int GetTotalGold()
    {
        return totalGold;
    }
}

namespace ZendaRa
{
    public enum LoadEvenetType
    {
        SUCCESS,
        COMPLETE,
        NETWORK_TIMEOUT
    }

    public enum EnterHomeSceneMode
    {
        none,
        HomeView_Stage,
        HomeView_character,
        HomeView_gun
    }

    /// <summary>
    /// Makes the kept framework object from its prefab (once) and raises loadEvent with COMPLETE
    /// on the first frame after a caller has set it.
    /// </summary>
    public class ZendaRaFramework : MonoBehaviour
    {
        private static ZendaRaFramework instance;
        public Action<LoadEvenetType> loadEvent;

        public static ZendaRaFramework Create(string prefabPath)
        {
            if (instance == null)
            {
                // The static instance stops a second call from cloning the prefab again, and
                // DontDestroyOnLoad keeps the clone alive across scene loads.
                GameObject go = Instantiate(Resources.Load(prefabPath) as GameObject);
                go.name = "Framework";
                DontDestroyOnLoad(go);
                instance = go.GetComponent<ZendaRaFramework>();
            }
            return instance;
        }

        void Update()
        {
            // Waiting for GameData.Instance means COMPLETE fires only after some GameData has
            // loaded the data tables.
            if (loadEvent != null && GameData.Instance != null)
            {
                Action<LoadEvenetType> handler = loadEvent;
                // Clearing before the call makes the event one-shot and lets the handler assign a
                // new loadEvent without it being wiped afterwards.
                loadEvent = null;
                handler(LoadEvenetType.COMPLETE);
            }
        }
    }

    /// <summary>
    /// Event bus by name; handlers take (sender, EventArgs).
    /// </summary>
    public class XJEventManager : Singleton<XJEventManager>
    {
        private Dictionary<string, EventHandler> listeners = new Dictionary<string, EventHandler>();

        public void AddListener(string eventName, EventHandler handler)
        {
            EventHandler current;
            // For a new name current stays null, and null plus a handler is just that handler.
            // Adding the same handler twice makes it run twice.
            listeners.TryGetValue(eventName, out current);
            listeners[eventName] = current + handler;
        }

        public void RemoveListener(string eventName, EventHandler handler)
        {
            EventHandler current;
            if (listeners.TryGetValue(eventName, out current))
            {
                // Removing the last handler leaves a null entry rather than deleting the key,
                // which is why PostNotification tests for null.
                listeners[eventName] = current - handler;
            }
        }

        public void PostNotification(string eventName, object sender, EventArgs e)
        {
            EventHandler current;
            if (listeners.TryGetValue(eventName, out current) && current != null)
            {
                // Handlers run synchronously in the order added, and an exception in one stops
                // those after it.
                current(sender, e);
            }
        }
    }

    public class SMSceneManager : Singleton<SMSceneManager>
    {
        public string CurrentScene
        {
            // Reports the active scene, and SceneManager.LoadScene switches on a later frame, so
            // right after LoadScreen this can still name the old scene.
            get { return SceneManager.GetActiveScene().name; }
        }

        public void LoadScreen(string screenName)
        {
            SceneManager.LoadScene(screenName);
        }
    }

    public enum PoolInflationType
    {
        INCREMENT,
        DOUBLE
    }

    public class PoolObject : MonoBehaviour
    {
    }

    /// <summary>
    /// Object pools by prefab path: idle objects wait inactive; ReturnObjectToPool puts one back.
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// pools holds only idle objects per prefab path. owners records every object any pool
        /// created, so ReturnObjectToPool can send it back to its path.
        /// </summary>
        private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();
        private Dictionary<GameObject, string> owners = new Dictionary<GameObject, string>();

        public void ClearPool()
        {
            foreach (List<GameObject> idle in pools.Values)
            {
                foreach (GameObject go in idle)
                {
                    if (go != null)
                    {
                        Destroy(go);
                    }
                }
            }
            pools.Clear();
            // With owners cleared, objects still in play are destroyed rather than pooled when
            // returned later.
            owners.Clear();
        }

        public void InitPool(string poolName, int size, PoolInflationType type, Type componentType, bool isUI)
        {
            for (int i = 0; i < size; i++)
            {
                // Pre-creates size inactive objects for the path, e.g. size 5 leaves five waiting.
                GameObject go = CreateObject(poolName);
                go.SetActive(false);
                GetIdle(poolName).Add(go);
            }
        }

        public GameObject GetObjectFromPool(string poolName, bool autoActive, int autoCreate, Type componentType, bool isUI)
        {
            List<GameObject> idle = GetIdle(poolName);
            // Destroyed Unity objects compare equal to null and are dropped here before one is
            // picked.
            idle.RemoveAll(go => go == null);
            GameObject obj;
            if (idle.Count == 0)
            {
                obj = CreateObject(poolName);
            }
            else
            {
                // Takes the most recently returned object, so each pool works as a stack. An empty
                // pool loads and instantiates a fresh object instead.
                obj = idle[idle.Count - 1];
                idle.RemoveAt(idle.Count - 1);
            }
            // Without autoActive the object is handed out in whatever active state it had,
            // inactive if it came from the idle list.
            if (autoActive)
            {
                obj.SetActive(true);
            }
            return obj;
        }

        public void ReturnObjectToPool(GameObject obj)
        {
            string poolName;
            if (owners.TryGetValue(obj, out poolName))
            {
                obj.SetActive(false);
                GetIdle(poolName).Add(obj);
            }
            else
            {
                // Objects no pool created are destroyed rather than adopted.
                Destroy(obj);
            }
        }

        private List<GameObject> GetIdle(string poolName)
        {
            List<GameObject> idle;
            if (!pools.TryGetValue(poolName, out idle))
            {
                idle = new List<GameObject>();
                pools[poolName] = idle;
            }
            return idle;
        }

        private GameObject CreateObject(string poolName)
        {
            GameObject go = Instantiate(Resources.Load(poolName) as GameObject);
            // Recording the owner at creation means objects made on demand also return to this
            // pool.
            owners[go] = poolName;
            return go;
        }
    }

    /// <summary>
    /// Pause stops game time; SetTimeScale sets the scale used while not paused. TimeStamp is
    /// Unix seconds.
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public static TimeManager Instance;
        /// <summary>
        /// The scale UnPause restores; it starts at 1.
        /// </summary>
        private float timeScale = 1;

        public bool IsPaused { get; private set; }

        public int TimeStamp
        {
            // Whole seconds since 1970 UTC, cast to int.
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        void Awake()
        {
            Instance = this;
        }

        public void Pause(bool pauseAudio = false)
        {
            IsPaused = true;
            Time.timeScale = 0;
        }

        public void UnPause(bool unPauseAudio = false)
        {
            IsPaused = false;
            // Restores the last SetTimeScale value, e.g. SetTimeScale(0.5) during a pause takes
            // effect only here.
            Time.timeScale = timeScale;
        }

        public void SetTimeScale(float timeScale)
        {
            this.timeScale = timeScale;
            if (!IsPaused)
            {
                // While paused only the stored scale changes, so game time stays stopped.
                Time.timeScale = timeScale;
            }
        }
    }

    public static class Debugx
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }

    public enum CameraMode
    {
        None,
        FollowTarget_Area
    }

    public class FollowTargetAreaConfig
    {
        public Rect worldArea;
    }

    /// <summary>
    /// In FollowTarget_Area mode the camera follows its target, its centre kept inside worldArea.
    /// </summary>
    public class CameraMove : MonoBehaviour
    {
        public FollowTargetAreaConfig followTarget_AreaConfig = new FollowTargetAreaConfig();
        public CameraMode cameraMode;
        public Transform target;

        public void SetCameraMode(CameraMode mode, Transform target)
        {
            cameraMode = mode;
            this.target = target;
        }

        public void MoveCameraToPosition2D(Vector2 position, float duration)
        {
            // Moves at once and keeps the camera's own z, so the depth does not change.
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }

        void LateUpdate()
        {
            if (cameraMode == CameraMode.FollowTarget_Area && target != null)
            {
                Rect area = followTarget_AreaConfig.worldArea;
                // Each axis is clamped to the rectangle: with worldArea x -10 and width 20, a
                // target at x 15 puts the camera at x 10.
                float x = Mathf.Clamp(target.position.x, area.x, area.x + area.width);
                float y = Mathf.Clamp(target.position.y, area.y, area.y + area.height);
                MoveCameraToPosition2D(new Vector2(x, y), 0);
            }
        }
    }

    public class ClaimTimerHelper
    {
        /// <summary>
        /// Each GetClaimTimer call returns a new object, but objects for one key read and write the
        /// same PlayerPrefs entries.
        /// </summary>
        public static ClaimTimerHelper Instance { get; } = new ClaimTimerHelper();

        public ClaimTimerObject GetClaimTimer(string key)
        {
            return new ClaimTimerObject(key);
        }
    }

    /// <summary>
    /// Daily claims kept in PlayerPrefs: ContinuePeriods counts consecutive claimed days from 0
    /// (-1 = none, or a day was missed); ready once a new day has come since the last claim.
    /// </summary>
    public class ClaimTimerObject
    {
        private string key;

        public ClaimTimerObject(string key)
        {
            this.key = key;
        }

        public int ContinuePeriods
        {
            get { return PlayerPrefs.GetInt(key + "_periods", -1); }
        }

        public bool IsReady
        {
            get { return PlayerPrefs.GetInt(key + "_day", -1) < Today; }
        }

        private static int Today
        {
            // Counts whole local calendar days, so a new day begins at local midnight, however few
            // hours have passed.
            get { return (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay); }
        }

        public void Refresh()
        {
            // A gap of more than one day ends the streak. A last claim on day 100 with today 102
            // gives a gap of 2 and resets it, while today 101 keeps it.
            if (ContinuePeriods >= 0 && Today - PlayerPrefs.GetInt(key + "_day", -1) > 1)
            {
                PlayerPrefs.SetInt(key + "_periods", -1);
            }
        }

        public void Claim()
        {
            // The first claim turns -1 into 0, the next day's claim makes 1, and so on. Storing
            // today keeps IsReady false until the next local day.
            PlayerPrefs.SetInt(key + "_periods", ContinuePeriods + 1);
            PlayerPrefs.SetInt(key + "_day", Today);
            PlayerPrefs.Save();
        }
    }
}

namespace ZendaRa.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mogo.Util
{
    internal static class NamespaceMarker
    {
    }
}
