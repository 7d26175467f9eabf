/*
 * Debug overlay for the fight scene. An IMGUI button cycles which sibling under the parent is
 * shown. Only in slot 0 does the overlay show its own children, an fps label, per-weapon ammo and
 * cooldown text, a struggle counter and a scroll list of every weapon, where a click equips the
 * picked weapon on the main player. A time-scale handler passes the slider value to TimeManager,
 * and FightTestContext maps the overlay to its prefab path so it can be pushed like other
 * contexts.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

public class FightTestContext : BaseContext
{
    public FightTestContext() : base(new UIType("View/FightScene/FightViewTest"))
    {
    }

}

public class FightViewTest : BaseView
{
    public bool ShowSimpleUI;

    public Slider timeScaleSlider;
    public Text timeScaleText;
    public Text gun2;
    public Text gun1;
    public Text text2;

    /// <summary>
    /// 0 means this overlay is shown; it starts at 1, so the overlay stays hidden until the switch
    /// button has cycled round.
    /// </summary>
    private int currentUIindex = 1;

    /// <summary>
    /// Dims the weapon label that is not currently selected.
    /// </summary>
    private Color halfClear = new Color(1, 1, 1, 0.6f);

    private Player player;

    /// <summary>
    /// One button rectangle per entry in weaponDataList, built in GunButtonInit.
    /// </summary>
    private Rect[] buttonRect;

    private Rect switchUIButtonRect;


    private Vector2 scrollPosition;
    public GUISkin mySkin;

    #region FrameCounter

    private long mFrameCount;
    private long mLastFrameTime;


    private long nCurTime;
    private long fps;
    /// <summary>
    /// Static and seeded with 60, so the label shows 60 until the first full second has been
    /// measured.
    /// </summary>
    private static long mLastFps = 60;

    #endregion

    /// <summary>
    /// Outside slot 0 the labels are cleared and the fps counter is not updated. Each weapon label
    /// reads ammo, maximum ammo and the attack cooldown to one decimal place, such as 3/12   0.5.
    /// </summary>
    void Update()
    {
        if (currentUIindex != 0)
        {
            gun1.text = string.Empty;
            gun2.text = string.Empty;
            text2.text = string.Empty;
            return;
        }
        Fps();
        if (player.ShootController.CurrentWeaponIndex == 0)
        {
            gun1.color = Color.white;
            gun2.color = halfClear;
        }

        if (player.ShootController.CurrentWeaponIndex == 1)
        {
            gun1.color = halfClear;
            gun2.color = Color.white;
        }
        gun1.text = ((Attacks_Player)player.Attacks).CurrentAmmo[0] + "/" + ((Attacks_Player)player.Attacks).AmmoMax[0] + "   " + player.Attacks.AttackList[0].CurrentCD.ToString("F1");

        // The second weapon label appears only when the first profile lists more than one weapon
        // id.
        if (GameData.Instance.profileList[0].WeaponId.Length > 1)
        {
            gun2.text = ((Attacks_Player)player.Attacks).CurrentAmmo[1] + "/" + ((Attacks_Player)player.Attacks).AmmoMax[1] + "   " + player.Attacks.AttackList[1].CurrentCD.ToString("F1");
        }
        else
        {
            gun2.text = string.Empty;
        }

        // While the player is in its ammo movement, any weapon with empty ammo gets a marker
        // appended to its label.
        if (player.CurrentMovement == player.AmmoMovement)
        {
            if (((Attacks_Player)player.Attacks).CurrentAmmo[0] == 0)
            {
                gun1.text += "装";
            }
            if (GameData.Instance.profileList[0].WeaponId.Length > 1)
            {
                if (((Attacks_Player)player.Attacks).CurrentAmmo[1] == 0)
                {
                    gun2.text += "装";
                }
            }
        }

        if (player.CurrentMovement == player.StruggleMovement)
        {
            // Reads the struggle click counters through GetPrivateField by their field names.
            text2.text = "纠缠  " + player.StruggleMovement.GetPrivateField("strggleClickCountCurrent") + "/" + player.StruggleMovement.GetPrivateField("strggleClickCountMax");
        }
        else
        {
            text2.text = string.Empty;
        }
    }

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        GunButtonInit();
        SwitchUIButtonInit();
        player = GunBloodGameData.Instance.MainPlayer;
        // All children start hidden to match the starting index of 1.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void ChangeTimeScale()
    {
        TimeManager.Instance.SetTimeScale(timeScaleSlider.value);
        // Shows Time.timeScale as read after the call, for example x0.5.
        timeScaleText.text = "TimeMachine: x" + Time.timeScale.ToString("F1");
    }

    /// <summary>
    /// The switch button is drawn in every slot; the skin, fps label and weapon list are drawn only
    /// in slot 0.
    /// </summary>
    void OnGUI()
    {
        SwitchUIButton();
        if (currentUIindex != 0)
        {
            return;
        }

        GUI.skin = mySkin;
        GUIFps();
        GunButton();
    }

    void GunButtonInit()
    {
        buttonRect = new Rect[GameData.Instance.weaponDataList.Count];
        for (int i = 0; i < buttonRect.Length; i++)
        {
            // Buttons are stacked every 40 pixels, each 130 by 35, which matches the content
            // height of count times 40 plus 10 used in GunButton.
            buttonRect[i] = new Rect(0, i * 40, 130, 35);
        }
        scrollPosition = new Vector2(0, 0);
        GUI.skin = mySkin;
    }

    void GunButton()
    {
        // A 150-pixel column at the right edge with only a vertical scrollbar.
        scrollPosition = GUI.BeginScrollView(new Rect(Screen.width - 150, 30, 150, Screen.height - 100), scrollPosition, new Rect(0, 0, 135, GameData.Instance.weaponDataList.Count * 40 + 10), false, true);
        for (int i = 0; i < buttonRect.Length; i++)
        {
            if (GUI.Button(buttonRect[i], GameData.Instance.weaponDataList[i].Id + " " + GameData.Instance.weaponDataList[i].gunName))
            {
                // The old first weapon moves to slot 2, where the profile has one, and the picked
                // one takes slot 1, then attacks, shooting and stats are rebuilt.
                if (GameData.Instance.profileDictionary["0"].WeaponId.Length > 1)
                {
                    GameData.Instance.profileDictionary["0"].WeaponId[1] = GameData.Instance.profileDictionary["0"].WeaponId[0];
                }
                GameData.Instance.profileDictionary["0"].WeaponId[0] = GameData.Instance.weaponDataList[i].Id;
                player.Attacks.Init(player);
                player.ShootController.Init(player);
                player.CalculateProperty();
            }          
        }
        GUI.EndScrollView();
    }

    void SwitchUIButtonInit()
    {
        // Bottom-left corner, fixed from the screen height at init, so a later resize does not
        // move it.
        switchUIButtonRect = new Rect(5, Screen.height - 25, 60, 20);
    }

    void SwitchUIButton()
    {
        if (GUI.Button(switchUIButtonRect, "切换UI"))
        {
            SwitchUI();
        }
    }

    /// <summary>
    /// Example with three siblings: the index goes 1, 2, then wraps from 3 to 0, which turns on
    /// this overlay's own children. For each slot, the sibling at the index is shown and the others
    /// are hidden. Slot 0 is the exception: it is hidden by switching off this overlay's children
    /// rather than the sibling itself.
    /// </summary>
    void SwitchUI()
    {
        currentUIindex++;
        if (currentUIindex == transform.parent.childCount)
        {
            currentUIindex = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (currentUIindex == i)
            {
                transform.parent.GetChild(currentUIindex).gameObject.SetActive(true);
            }
            else
            {
                if (i != 0)
                {
                    transform.parent.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    for (int j = 0; j < transform.childCount; j++)
                    {
                        transform.GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Below 10 fps the label is red and large, from 10 to 29 it is red, from 30 to 59 orange, and
    /// at 60 or more plain.
    /// </summary>
    void GUIFps()//帧数显示
    {
        if (mLastFps < 30)
        {
            if (mLastFps < 10)
            {
                GUI.Label(new Rect(10, 0, 130, 100), "<color=red><size=24>" + (int)mLastFps + " fps</size></color>");
            }
            else
            {
                GUI.Label(new Rect(10, 0, 130, 100), "<color=red>" + (int)mLastFps + " fps</color>");
            }
        }
        else if (mLastFps >= 60)
        {
            GUI.Label(new Rect(10, 0, 130, 100), (int)mLastFps + " fps");
        }
        else
        {
            GUI.Label(new Rect(10, 0, 130, 100), "<color=#D27F33>" + (int)mLastFps + " fps</color>");
        }
    }

    /// <summary>
    /// Counts frames and, once at least 1000 ms have passed, divides by the elapsed seconds: 58
    /// frames over 1020 ms gives 56.86, cut to 56. The first call only sets the start time.
    /// </summary>
    void Fps()
    {
        mFrameCount++;

        nCurTime = TickToMilliSec(System.DateTime.Now.Ticks);
        if (mLastFrameTime == 0)//初始化
        {
            mLastFrameTime = TickToMilliSec(System.DateTime.Now.Ticks);
        }
        if (nCurTime - mLastFrameTime >= 1000)
        {
            fps = (long)((mFrameCount * 1.0f) / ((nCurTime - mLastFrameTime) / 1000.0f));

            mLastFps = fps;

            mFrameCount = 0;
            mLastFrameTime = nCurTime;
        }
    }

    public static long TickToMilliSec(long tick)
    {
        // DateTime ticks are 100 ns each, so 10000 ticks make one millisecond.
        return tick / 10000;
    }
}
