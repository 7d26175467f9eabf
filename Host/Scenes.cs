/*
 * Creates the root objects each scene needs when the engine asks for it by name. Every scene gets
 * a UI canvas root and a tagged main camera. HomeScene then adds only its home manager. Every
 * other scene also gets a background root, camera following and a fight manager object, and the
 * test fight scene additionally gets a fixed point config, a loader, a kit start and two on-screen
 * move buttons.
 */
using UnityEngine;
using UnityEngine.UI;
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
            // The name UIRoot is the prefix Session.Short strips from printed paths, so renaming
            // it changes every UI line of the screen text.
            GameObject uiRoot = new GameObject("UIRoot");
            uiRoot.AddComponent<Canvas>();
            uiRoot.AddComponent<CanvasScaler>();
            uiRoot.AddComponent<ScreenAdaptation>();
            uiRoot.tag = "UIRoot";
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            if (name == "HomeScene")
            {
                new GameObject("HomeSceneManager").AddComponent<HomeSceneManager>();
                // Returning here keeps the home scene free of the background root, camera movement
                // and fight manager built below.
                return;
            }
            GameObject bgRoot = new GameObject("BGRoot");
            bgRoot.tag = "BGRoot";
            camera.AddComponent<CameraMove>();
            GameObject manager = new GameObject("FightSceneManager");
            // AddComponent runs Awake at once, so StageSaveHeap already exists on this object when
            // FightSceneManager wakes.
            manager.AddComponent<StageSaveHeap>();
            manager.AddComponent<FightSceneManager>();
            if (name == "FightScene_Test")
            {
                // The player starts at x -3, y -1.96, may move between x -20 and 20, and may fly
                // up to y 5.
                manager.GetComponent<FightSceneManager>().PointConfig = new PointConfig { MainPlayerPosition = new Vector3(-3, -1.96f, 0), MoveRangeX_Min = -20, MoveRangeX_Max = 20, FlyRangeY_Max = 5 };
                manager.AddComponent<CharacterLoader>();
                manager.AddComponent<KitStart>();
                GameObject control = new GameObject("Control");
                control.AddComponent<Canvas>();
                // Passing false keeps each button's local values, so the buttons sit relative to
                // the Control canvas rather than keeping a world position.
                new GameObject("LeftButton").AddComponent<LeftButtonControl>().transform.SetParent(control.transform, false);
                new GameObject("RightButton").AddComponent<RightButtonControl>().transform.SetParent(control.transform, false);
            }
        }
    }
}
