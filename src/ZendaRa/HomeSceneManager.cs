/*
 * Boots the home scene. Start, and LoadEventSuccess on a SUCCESS result, run Init. Init prepares
 * the UI manager, clears the resource pool, pushes the chapter selection screen, then posts
 * "RESOURCES_LOAD_OVER". The "homebg" music plays while the manager is enabled and stops when it
 * is disabled. A network timeout result leaves everything unchanged.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace ZendaRa
{
    public class HomeSceneManager : MonoBehaviour
    {
        public static HomeSceneManager Instance;
        public static EnterHomeSceneMode enterHomeSceneMode;
        public bool isRefresh;
        public static bool isChooseDifficulty = false;
        void Awake()
        {
            Instance = this;
        }

        private void LoadEventSuccess(LoadEvenetType loadEvent)
        {
            if (loadEvent == LoadEvenetType.SUCCESS)
            {
                Init();
            }
            else if (LoadEvenetType.NETWORK_TIMEOUT == loadEvent)
            {
            }
        }

        void OnDestroy()
        {
            Instance = null;
        }

        // Use this for initialization
        void Start()
        {
            Init();
        }

        public void Init()
        { 
            // UIManager is initialized before any context is pushed.
            Singleton<UIManager>.Instance.Init();
            ResourceManager.Instance.ClearPool();
            Singleton<ContextManager>.Instance.Push(new ChooseChapterContext());
            // Posted after the first screen is pushed, so listeners run once that screen is on the
            // stack.
            Singleton<XJEventManager>.Instance.PostNotification("RESOURCES_LOAD_OVER", this, EventArgs.Empty);
        }

        void OnEnable()
        {
            AudioManager.Instance.PlayMusic("homebg");

        }

        void OnDisable()
        {
            AudioManager.Instance.StopMusic();
        }
    }
}
