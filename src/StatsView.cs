/*
 * Result panel. StatsContext maps it to its prefab path. On first init the view finds its widgets,
 * hooks the confirm button and fills in the totals once. It pauses game time on entry and unpauses
 * and destroys itself on exit, while the confirm button unpauses and goes straight to the home
 * scene. The score shown is GunBloodGameData's EndlessTotalFuck, and the gold is DropPackManager's
 * total.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;





public class StatsContext : BaseContext
{
    public StatsContext() : base(new UIType("View/FightScene/StatsView"))
    {
    }
}

public class StatsView : BaseView
{
    private Text txt_title;
    private Text txt_scoreTitle;
    private Text txt_score;
    private GameObject Img_title;

    private Text txt_thisReward;
    private Text txt_coinReward;

    private Text txt_makesure;
    private Button btn_makeSure;

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        GetElements();
        AddListener();
        // Runs only once, at first init, so the totals shown are those at that moment.
        Refresh();
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        TimeManager.Instance.Pause();
        this.gameObject.SetActive(true);
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
        TimeManager.Instance.UnPause();
        Destroy(this.gameObject);
    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }

    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
    }

    private void GetElements()
    {
        Img_title = transform.Find("bg/img_title/Image").gameObject;
        txt_title = transform.Find("bg/img_title/txt_title").GetComponent<Text>();
        txt_score = transform.Find("bg/txt_scoretitle/txt_score").GetComponent<Text>();

        txt_coinReward = transform.Find("bg/img_reward/img_coin/Text").GetComponent<Text>();

        txt_makesure = transform.Find("bg/btn_makesure/Text").GetComponent<Text>();

        btn_makeSure = transform.Find("bg/btn_makesure").GetComponent<Button>();
        btn_makeSure.gameObject.transform.Find("Text").GetComponent<Text>().text = LTLocalization.GetText("1018");
        // Chinese shows the text title; other languages show the image title.
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                Img_title.SetActive(false);
                txt_title.gameObject.SetActive(true);
                break;

            default:
                Img_title.SetActive(true);
                txt_title.gameObject.SetActive(false);
                break;
        }

        txt_title.text = LTLocalization.GetText("63");
    }

    private void AddListener()
    {
        btn_makeSure.onClick.AddListener(OnClickMakeSure);
    }

    void OnClickMakeSure()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        TimeManager.Instance.UnPause();
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
    }

    private void Refresh()
    {

        txt_coinReward.text = DropPackManager.Instance.GetTotalGold().ToString();
        // Seeds the key with 0 so the comparison below always has a stored value.
        if (!PlayerPrefs.HasKey("HighScore"))
        {
            PlayerPrefs.SetInt("HighScore", 0);
        }
        int highScore = 0;
        // Only a strictly higher score is saved and submitted: 120 against a stored 100 saves and
        // submits 120, while a tie submits nothing.
        if (GunBloodGameData.Instance.EndlessTotalFuck > PlayerPrefs.GetInt("HighScore"))
        {
            highScore = GunBloodGameData.Instance.EndlessTotalFuck;
            PlayerPrefs.SetInt("HighScore", highScore);
            PluginManager.Instance.SubmitScore(highScore);
        }
        else
        {
            highScore = PlayerPrefs.GetInt("HighScore");
        }
        txt_score.text = GunBloodGameData.Instance.EndlessTotalFuck.ToString ();
    }
}
