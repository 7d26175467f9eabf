/*
 * Shows a seven-day sign-in reward board driven by the "DailyGift" claim timer. InitOnce reads
 * localized labels and per-day reward data and wires one click handler per day; OnEnter
 * reactivates the object and repaints every day from the timer. A click credits gold to the first
 * profile, taken from the entry after the timer's ContinuePeriods, and then claims the timer. The
 * seventh day also records and announces the end of the gift run. The btns_daies, tras and yellows
 * arrays are parallel, one entry per day, and need at least seven entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using UnityEngine.Events;

public class SignView : BaseView
{
    private Transform m_transform;
    private Text title;
    private GameObject titleImg;
    private Button btn_close;
    private List<SignInData> signInDataList;
    /// <summary>
    /// Parallel by day with tras, whose overlay is shown for claimed days by scaling to one, and
    /// yellows, whose highlight is hidden by scaling to zero.
    /// </summary>
    public Button[] btns_daies;
    public Transform[] tras;
    public Transform[] yellows;

    private Button day1, day2, day3, day4, day5, day6, day7;
    private Transform mask1, mask2, mask3, mask4, mask5, mask6, mask7;
    private Transform yellow1, yellow2, yellow3, yellow4, yellow5, yellow6, yellow7;
    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        GetElements();
        AddDayListeners();


    }
    /// <summary>
    /// Listeners are cleared first so a repeated call does not stack handlers.
    /// </summary>
    void AddDayListeners()
    {
        day1.onClick.RemoveAllListeners();
        day2.onClick.RemoveAllListeners();
        day3.onClick.RemoveAllListeners();
        day4.onClick.RemoveAllListeners();
        day5.onClick.RemoveAllListeners();
        day6.onClick.RemoveAllListeners();
        day7.onClick.RemoveAllListeners();
        day1.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            // The clicked button is greyed and its mask shown, matching how ButtonRefs draws
            // claimed days.
            day1.interactable = false;
            mask1.transform.localScale = Vector3.one;
            yellow1.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            // The reward index comes from the timer, not from which button was clicked:
            // ContinuePeriods 2 gives entry 3, the fourth day's reward. A goldCount of -1 adds no
            // gold.
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;


            cto.Claim();
        });
        day2.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day2.interactable = false;
            mask2.transform.localScale = Vector3.one;
            yellow2.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;


            cto.Claim();
        });
        day3.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day3.interactable = false;
            mask3.transform.localScale = Vector3.one;
            yellow3.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;

            cto.Claim();
        });
        day4.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day4.interactable = false;
            mask4.transform.localScale = Vector3.one;
            yellow4.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;


            cto.Claim();
        });
        day5.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day5.interactable = false;
            mask5.transform.localScale = Vector3.one;
            yellow5.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;


            cto.Claim();
        });
        day6.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day6.interactable = false;
            mask6.transform.localScale = Vector3.one;
            yellow6.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;


            cto.Claim();
        });
        day7.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            day7.interactable = false;
            mask7.transform.localScale = Vector3.one;
            yellow7.transform.localScale = Vector3.zero;
            ClaimTimerObject cto = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");
            int cp = cto.ContinuePeriods;
            int index = (cp + 1) % 7;
            if (signInDataList[index].goldCount != -1)
                GameData.Instance.profileList[0].Gold += signInDataList[index].goldCount;

            // The seventh day alone also stores the dailygiftend flag and posts DAILYGIFT_END
            // before claiming.
            PlayerPrefs.SetInt("dailygiftend", 1);
            Singleton<XJEventManager>.Instance.PostNotification("DAILYGIFT_END", this, System.EventArgs.Empty);
            cto.Claim();
        });
    }
    /// <summary>
    /// Refreshes the timer first so ContinuePeriods and IsReady reflect the current time. Example:
    /// ContinuePeriods 9 gives 9 % 7 = 2, so days 1–3 are drawn claimed, day 4 is the next slot and
    /// days 5–7 are disabled.
    /// </summary>
    public void ButtonRefs()
    {
        ClaimTimerObject claimTimer = ClaimTimerHelper.Instance.GetClaimTimer("DailyGift");

        claimTimer.Refresh();

        int index = claimTimer.ContinuePeriods;
        // C# % keeps the sign, so ContinuePeriods -1 stays -1: no day is drawn claimed, day 1
        // becomes the next slot, and the index != -1 test keeps it enabled even when the timer is
        // not ready.
        index = index % 7;
        for (int i = 0; i < btns_daies.Length; i++)
        {
            if (i <= index)
            {
                tras[i].localScale = Vector3.one;
                // Setting enabled switches the Button component itself off, unlike the
                // interactable flag used by the click handlers and by the not-ready pass below.
                btns_daies[i].enabled = false;
                yellows[i].localScale = Vector3.zero;
            }
            else if (i == index + 1)
            {
                tras[i].localScale = Vector3.zero;
                btns_daies[i].enabled = true;
                if (!claimTimer.IsReady && index != -1)
                {
                    btns_daies[i].enabled = false;
                    yellows[i].localScale = Vector3.zero;
                }
            }
            else
            {
                btns_daies[i].enabled = false;
                tras[i].localScale = Vector3.zero;
                yellows[i].localScale = Vector3.zero;
            }
        }
        // When the timer is not ready, every day from the second on also loses its highlight and
        // interactable state; the first day keeps what the loop gave it.
        if (!claimTimer.IsReady)
        {
            for (int i = 1; i < btns_daies.Length; i++)
            {
                yellows[i].localScale = Vector3.zero;
                btns_daies[i].interactable = false;
            }
        }
    }
    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        gameObject.SetActive(true);
        // ButtonRefs runs on every entry, so the board reflects the timer each time the view
        // opens.
        ButtonRefs();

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

    private void GetElements()
    {
        m_transform = transform;
        title = m_transform.Find("box/box_title/Text").GetComponent<Text>();
        titleImg = m_transform.Find("box/box_title/Image").gameObject;
        btn_close = m_transform.Find("box/Button_close").GetComponent<Button>();

        // The title uses key "6"; Chinese shows the text and hides the image, the reverse of every
        // other language.
        title.text = LTLocalization.GetText("6");
        switch (LTLocalization.LanguageType)
        {
            case LanguageType.CN:
                titleImg.SetActive(false);
                title.gameObject.SetActive(true);
                break;
            default:
                titleImg.SetActive(true);
                title.gameObject.SetActive(false);
                break;
        }

        // signInDataList needs at least as many entries as btns_daies, since the loop below
        // indexes it by day.
        signInDataList = GameData.Instance.signInDataList;
        // Fixed indices 0–6 give each day handler its own button, mask and highlight.
        day1 = btns_daies[0];
        day2 = btns_daies[1];
        day3 = btns_daies[2];
        day4 = btns_daies[3];
        day5 = btns_daies[4];
        day6 = btns_daies[5];
        day7 = btns_daies[6];

        mask1 = tras[0];
        mask2 = tras[1];
        mask3 = tras[2];
        mask4 = tras[3];
        mask5 = tras[4];
        mask6 = tras[5];
        mask7 = tras[6];

        yellow1 = yellows[0];
        yellow2 = yellows[1];
        yellow3 = yellows[2];
        yellow4 = yellows[3];
        yellow5 = yellows[4];
        yellow6 = yellows[5];
        yellow7 = yellows[6];
        for (int i = 0; i < btns_daies.Length; i++)
        {
            // Day labels use keys built from i + 7 padded to two digits, so "1007" for the first
            // day up to "1013" for the seventh.
            btns_daies[i].transform.Find("Text_day").GetComponent<Text>().text = LTLocalization.GetText("10" + (i + 7).ToString("D2"));
            // Days whose goldCount is -1 keep the coin text and icon already set on the button.
            if (signInDataList[i].goldCount != -1)
            {
                btns_daies[i].transform.Find("Text_coin").GetComponent<Text>().text = "x" + signInDataList[i].goldCount.ToString();
                btns_daies[i].transform.Find("diamonds").GetComponent<Image>().sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["signin"][signInDataList[i].icon];
            }
        }


        btn_close.onClick.AddListener(delegate
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
    }
}
