/*
 * Shows a two-button prompt for a rewarded ad. Confirm asks the plugin layer to show the ad, and
 * cancel pops this view. When the ad callback runs, the current time stamp is saved under
 * "stampKey". The first profile's ad count then goes up by one, and global value "17" is added to
 * its gold before the view pops. OnExit destroys the game object.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using DG.Tweening;

public class AdsRewardView : BaseView {

    private Button yes;
    private Button no;

    private Button tickCheck;

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);

        yes = transform.Find("bg/Button_confirm").GetComponent<Button>();
        no = transform.Find("bg/Button_cancel").GetComponent<Button>();
        yes.onClick.AddListener(()=> {

            AudioManager.Instance.PlayTone("UI_Click");
            // adsFinshed is handed over as the callback, so the reward is given only when the
            // plugin calls it back.
            PluginManager.Instance.ShowRewardAds(adsFinshed);
        });
        no.onClick.AddListener(() => {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
        

    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        this.gameObject.SetActive(true);
    }

    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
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

    private void adsFinshed()
    {
        PlayerPrefs.SetInt("stampKey", TimeManager.Instance.TimeStamp);
        GameData.Instance.profileList[0].AdsCount++;
        GameData.Instance.profileList[0].Gold += (int)GameData.Instance.globalDataDictionary["17"].value;
        Singleton<ContextManager>.Instance.Pop();
    }
}
