/*
 * Runs one game session for a text-driven host. The constructor prepares the save folder and
 * resets the engine with the game's resource folder and Scenes.Build as its scene factory. Boot
 * loads the first scene, and Execute turns each command line into simulated input followed by one
 * engine step. Objects are addressed by a hierarchy path suffix through Find, and ScreenText
 * renders live objects, audio, service events, opened URLs and profile progress as plain lines a
 * test can compare. Construct first, then Boot, then Execute, because the engine state and scene
 * builder are set only in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace Host
{
    /// <summary>
    /// One run of the game: boots the framework, loads the first scene and carries out the
    /// host's commands frame by frame. Tests drive the game through this class too.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Set only by the quit command, so the host loop can poll it to stop reading commands.
        /// </summary>
        public bool Ended { get; private set; }

        public Session(string saveFolder)
        {
            // CreateDirectory does nothing when the folder already exists, so a session can reuse
            // an earlier save folder.
            System.IO.Directory.CreateDirectory(saveFolder);
            Engine.Reset(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"), saveFolder);
            // Every scene load from here on goes through Scenes.Build, which creates that scene's
            // root objects.
            Engine.SceneBuilder = Scenes.Build;
        }

        /// <summary>Boots the framework, then loads the scene (FightScene_Test creates the framework itself).</summary>
        public void Boot(string scene)
        {
            // The test fight scene loads at once. Every other scene waits for the framework's
            // COMPLETE event, which ZendaRaFramework raises only once GameData exists.
            if (scene == "FightScene_Test")
            {
                SceneManager.LoadScene(scene);
            }
            else
            {
                ZendaRaFramework.Create("Prefab/Framework").loadEvent = e =>
                {
                    if (e == LoadEvenetType.COMPLETE)
                    {
                        SceneManager.LoadScene(scene);
                    }
                };
            }
            // A tenth of a second of engine time gives the frames in which the load event can fire
            // and the scene load can finish before commands run.
            Engine.Run(0.1f);
        }

        public string Execute(string line)
        {
            // The split count of 2 keeps everything after the command word together, e.g. "slide
            // Panel/Volume 0.5" gives "slide" and "Panel/Volume 0.5". Extra spaces may stay at the
            // front of that remainder, hence the Trim below.
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank or all-space line is a no-op and prints nothing.
                return "";
            }
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "click":
                case "enter":
                case "exit":
                case "up":
                    // The four pointer commands share this lookup and differ only in which engine
                    // event they send to the found object.
                    GameObject ui = Find(arg);
                    if (ui == null)
                    {
                        // Returning before Step means a failed lookup advances no time.
                        return "no active object " + arg + "\n";
                    }
                    if (words[0] == "click") Engine.Click(ui);
                    else if (words[0] == "enter") Engine.PointerEnter(ui);
                    else if (words[0] == "exit") Engine.PointerExit(ui);
                    else Engine.PointerUpOn(ui);
                    // Each input is followed by exactly one frame, so the game's handlers run
                    // before the next command or screen dump.
                    Engine.Step();
                    break;
                case "hold":
                    // Hold and tap press at the screen centre rather than on an object, e.g. 400,
                    // 300 on an 800 by 600 screen.
                    Engine.PointerDown(new Vector2(Screen.width / 2f, Screen.height / 2f));
                    Engine.Step();
                    break;
                case "release":
                    Engine.PointerUp();
                    Engine.Step();
                    break;
                case "tap":
                    Engine.PointerDown(new Vector2(Screen.width / 2f, Screen.height / 2f));
                    Engine.Step();
                    Engine.PointerUp();
                    Engine.Step();
                    break;
                case "key":
                    // Enum.Parse is case-sensitive here and throws on a name that is not a KeyCode
                    // member.
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                    Engine.Step();
                    break;
                case "gui":
                    Engine.PressGUI(arg);
                    Engine.Step();
                    break;
                case "slide":
                    // The value is the text after the last space, so the path may itself contain
                    // spaces: "Panel/My Slider 0.5" finds "Panel/My Slider" and sets 0.5.
                    int space = arg.LastIndexOf(' ');
                    // An argument with no space has no value part and is reported as a missing
                    // object.
                    GameObject slider = space < 0 ? null : Find(arg.Substring(0, space));
                    if (slider == null)
                    {
                        return "no active object " + arg + "\n";
                    }
                    // InvariantCulture makes "0.5" parse the same under any system locale.
                    slider.GetComponent<Slider>().value = float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture);
                    Engine.Step();
                    break;
                case "seed":
                    // Seeding fixes Unity's random sequence so later runs repeat it; no frame is
                    // stepped.
                    UnityEngine.Random.InitState(int.Parse(arg));
                    break;
                case "wait":
                    // The argument is seconds of engine time, so "wait 1.5" plays about one and a
                    // half seconds.
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    return ScreenText();
                case "quit":
                    Ended = true;
                    // Quit only flags the session; the engine keeps its state.
                    return "";
                default:
                    // Unknown commands return a message line, whereas unparsable numbers for seed,
                    // wait or slide throw.
                    return "unknown command " + words[0] + "\n";
            }
            return "";
        }

        /// <summary>The newest active object whose path ends with the given path.</summary>
        public static GameObject Find(string path)
        {
            // Matching is on whole path segments. "Button" matches "UIRoot/Panel/Button" but not
            // "UIRoot/Panel/OkButton", because the suffix test includes the leading slash.
            // Destroyed and inactive objects are skipped, and the last match in AllObjects wins.
            return Engine.AllObjects.LastOrDefault(o => o != null && o.activeInHierarchy
                && (PathOf(o.transform) == path || PathOf(o.transform).EndsWith("/" + path)));
        }

        static string PathOf(Transform t)
        {
            // Recurses up to the root, so an object n levels deep costs n string joins, and Find
            // builds the path twice per object.
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        static string Short(Transform t)
        {
            string path = PathOf(t);
            // Strips the seven characters of "UIRoot/" so UI lines print relative to the canvas
            // root. Objects outside it keep their full path.
            return path.StartsWith("UIRoot/") ? path.Substring(7) : path;
        }

        static string Number(float value)
        {
            // At most two decimals with no trailing zeros, and always a dot: 0.5 prints "0.5", 1
            // prints "1", 0.333 prints "0.33".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>The screen as text.</summary>
        public string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            // Taken once so every section below lists the same live objects in AllObjects order.
            List<GameObject> live = Engine.AllObjects.Where(o => o != null && o.activeInHierarchy).ToList();
            sb.Append("scene: ").Append(SceneManager.GetActiveScene().name)
                .Append("  time scale: ").Append(Number(Time.timeScale)).Append('\n');
            // Views are joined in object order with " > ", so the rightmost is the latest view in
            // AllObjects.
            sb.Append("views: ").Append(string.Join(" > ", live.Where(o => o.GetComponent<BaseView>() != null)
                .Select(o => o.name))).Append('\n');
            foreach (GameObject o in live)
            {
                Text text = o.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    sb.Append("  text ").Append(Short(o.transform)).Append(": \"").Append(text.text).Append("\"\n");
                }
                Image image = o.GetComponent<Image>();
                // Only partly filled images print, so a full bar adds no line and a bar at 0.25
                // prints "fill ...: 0.25".
                if (image != null && image.enabled && image.fillAmount < 1f)
                {
                    sb.Append("  fill ").Append(Short(o.transform)).Append(": ").Append(Number(image.fillAmount)).Append('\n');
                }
                if (image != null && image.enabled && image.color.a < 1f)
                {
                    sb.Append("  alpha ").Append(Short(o.transform)).Append(": ").Append(Number(image.color.a)).Append('\n');
                }
                // Positions print only for these three named images sitting directly under a
                // FightView, so tests can follow their x movement.
                if (image != null && (o.name == "tip" || o.name == "dog" || o.name == "UI_Fire") && o.transform.parent != null && o.transform.parent.GetComponent<FightView>() != null)
                {
                    sb.Append("  ").Append(Short(o.transform)).Append(" at x ").Append(Number(o.transform.localPosition.x)).Append('\n');
                }
                Button button = o.GetComponent<Button>();
                // Only buttons that are disabled or not interactable print; usable buttons add no
                // line.
                if (button != null && (!button.interactable || !button.enabled))
                {
                    sb.Append("  off ").Append(Short(o.transform)).Append('\n');
                }
                // An object with any of these actor components prints one line. The line gives its
                // world position, the Spine animation name of the first child that has one, and
                // the x scale of each child DOTween animation.
                if (o.GetComponent<PlayerNew>() != null || o.GetComponent<MonsterNew>() != null
                    || o.GetComponent<MonsterDog>() != null || o.GetComponent<MonsterTeam>() != null
                    || o.GetComponent<Character>() != null || o.GetComponent<LightMove>() != null)
                {
                    SkeletonAnimation animation = o.GetComponentInChildren<SkeletonAnimation>();
                    sb.Append("actor ").Append(o.name).Append(" (").Append(Number(o.transform.position.x))
                        .Append(", ").Append(Number(o.transform.position.y)).Append(")")
                        .Append(animation != null ? " anim=" + animation.AnimationName : "")
                        .Append(string.Concat(o.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>().Select(t => " " + t.name + "=" + Number(t.transform.localScale.x))))
                        .Append('\n');
                }
            }
            foreach (string drawn in Engine.GuiDrawn)
            {
                sb.Append("  gui ").Append(drawn).Append('\n');
            }
            if (AudioManager.Instance != null)
            {
                // Only the last five tones are shown. With eight tones, Skip(3) leaves the fourth
                // to eighth; with fewer than five, Math.Max keeps the skip at zero.
                sb.Append("music: ").Append(AudioManager.Instance.CurrentMusic ?? "none")
                    .Append("  sounds: ").Append(string.Join(", ", AudioManager.Instance.Tones.Skip(Math.Max(0, AudioManager.Instance.Tones.Count - 5))))
                    .Append('\n');
            }
            foreach (string e in Services.ServiceLog.Events)
            {
                sb.Append("event ").Append(e).Append('\n');
            }
            foreach (string url in Engine.OpenedUrls)
            {
                sb.Append("url ").Append(url).Append('\n');
            }
            // Progress and gold come from the first profile only. The line is left out before
            // GameData exists or when there is no profile.
            if (GameData.Instance != null && GameData.Instance.profileList.Count > 0)
            {
                sb.Append("progress: ").Append(GameData.Instance.profileList[0].MainMissionProgress)
                    .Append("  gold: ").Append(GameData.Instance.profileList[0].Gold).Append('\n');
            }
            return sb.ToString();
        }
    }
}
