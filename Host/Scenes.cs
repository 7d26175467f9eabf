using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace Host
{
    /// <summary>
    /// The engine's part that scene files would play: builds each scene's few root objects when
    /// the game loads it. Everything else comes from the game's own code and prefabs.
    /// </summary>
    public static class Scenes
    {
        public static void Build(string name)
        {
            GameObject uiRoot = new GameObject("UIRoot");
            uiRoot.AddComponent<Canvas>();
            uiRoot.tag = "UIRoot";
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            if (name == "HomeScene")
            {
                new GameObject("HomeSceneManager").AddComponent<HomeSceneManager>();
                return;
            }
            GameObject bgRoot = new GameObject("BGRoot");
            bgRoot.tag = "BGRoot";
            camera.AddComponent<CameraMove>();
            GameObject manager = new GameObject("FightSceneManager");
            manager.AddComponent<StageSaveHeap>();
            manager.AddComponent<FightSceneManager>();
        }
    }
}
