/*
 * Shows a stage-clear toast and then closes out the stage. Init raises the fight manager's
 * succesOrFail flag, fills the text from a localization key and starts the JumpToastAnim
 * coroutine. After its bounce, that coroutine freezes characters in a way chosen by the current
 * stage and waits. It then requests an interstitial ad, loads HomeScene, advances currentStageId,
 * raises MainMissionProgress if needed and sets the chapter from the new stage id. Instance points
 * at the enabled object and is cleared on disable. The file also declares the ToastStyle enum used
 * by Toast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

public class NewToast : MonoBehaviour {

    public static NewToast Instance;

    private Text describeText;

    void OnEnable()
    {
        Instance = this;
    }
    void OnDisable()
    {
        Instance = null;
    }
    void Start () {
		
	}
    public void Init(string id)
    {
        FightSceneManager.Instance.succesOrFail = true;
        // The BG/Text child is looked up again on every Init call.
        describeText = transform.Find("BG/Text").GetComponent<Text>();
        describeText.text = LTLocalization.GetText(id);
        JumpToast();
     
    }
    void JumpToast()
    {
        // The coroutine is started by name, so this string has to match the method name exactly.
        StartCoroutine("JumpToastAnim");
    }
    IEnumerator JumpToastAnim()
 {
        // Scale closes half the gap toward 1.1 each frame (0.5, 0.8, 0.95, 1.025, 1.0625, 1.081,
        // 1.0906) until it is within 0.01. It then moves 70% of the way toward 1 each frame
        // (1.027, 1.008) and finally snaps to 1.
        float lerpScale = 0.5f;
        while (Mathf.Abs(lerpScale - 1.1f) > 0.01f)
        {
            lerpScale = Mathf.Lerp(lerpScale, 1.1f, 0.5f);
            transform.localScale = Vector3.one * lerpScale;
            yield return null;
        }
        while (Mathf.Abs(lerpScale - 1f) > 0.01f)
        {
            lerpScale = Mathf.Lerp(lerpScale, 1f, 0.7f);
            transform.localScale = Vector3.one * lerpScale;
            yield return null;
        }
        lerpScale = 1f;
        transform.localScale = Vector3.one * lerpScale;

        // A stage id not listed here skips the freeze and the wait, and goes straight to the ad
        // request and scene load.
        switch (GunBloodGameData.Instance.currentStageId)
        {
            case "1001":
            case "1002":
            case "1003":
            case "1004":
            case "1005":
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_Stage;
                // Freezes the player and the policeman, plus the player team if one exists, for
                // the 3 s wait.
                GunBloodGameData.Instance.MainPlayerNew.sa.timeScale = 0f;
                GunBloodGameData.Instance.policeman.StopMove();
                GunBloodGameData.Instance.policeman.ani.timeScale = 0f;
                if (GunBloodGameData.Instance.playerTeam != null)
                {
                    GunBloodGameData.Instance.playerTeam.StopMove();
                    GunBloodGameData.Instance.playerTeam.ani.timeScale = 0f;
                }
                yield return new WaitForSeconds(3f);
                break;
            case "1006":
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_Stage;
                yield return new WaitForSeconds(4f);
                break;
            case "1007":
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_Stage;
                GunBloodGameData.Instance.MainPlayerNew.sa.timeScale = 0f;
                yield return new WaitForSeconds(3f);
                break;
            case "1008":
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_Stage;
                GunBloodGameData.Instance.MainPlayerNew.sa.timeScale = 0f;
                FightView.Instance.StopDogAppear();
                yield return new WaitForSeconds(3f);
                break;
            case "1009":
                // Unlike the earlier cases, stage 1009 sets the home entry mode to none.
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
                GunBloodGameData.Instance.MainPlayerNew.sa.timeScale = 0f;
                FightView.Instance.StopDogAppear();
                yield return new WaitForSeconds(3f);
                break;
            case "1010":
                // Stage 1010 leaves enterHomeSceneMode at whatever value it already had.
                GunBloodGameData.Instance.MainPlayerNew.sa.timeScale = 0f;
                GunBloodGameData.Instance.policeman.ani.timeScale = 0f;
                GunBloodGameData.Instance.policeDog.ani.timeScale = 0f;
                yield return new WaitForSeconds(3f);
                break;
        }

        PluginManager.Instance.RequestInterstitial(AdsPosition.GameMiddle);

        // The stage bookkeeping below runs immediately after this call, in the same coroutine
        // step.
        SMSceneManager.Instance.LoadScreen("HomeScene");
        // A nextStageId of "-1" marks the final stage. Example: clearing 1003 (next 1004) with
        // progress at 1002 sets the current stage to 1004, and since 1004 > 1002, progress becomes
        // 1004. Replaying 1001 with progress at 1005 moves the current stage to 1002 and leaves
        // progress unchanged.
        if (!GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId.Equals("-1"))
        {
            GunBloodGameData.Instance.currentStageId =GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId;
            // Both ids are parsed as integers; int.Parse throws if either one is not numeric.
            if (int.Parse(GunBloodGameData.Instance.currentStageId) > int.Parse(GameData.Instance.profileDictionary["0"].MainMissionProgress))
            {
                GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
            }

        }
        else
        {
            // On the final stage, progress is set to the current id without comparing it to the
            // stored value.
            GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
        }
        // The chapter follows the stage id as it stands after advancing. For example, clearing
        // 1005 moves to 1006, which is chapter "1".
        switch (GunBloodGameData.Instance.currentStageId)
        {
            case "1001":
            case "1002":
            case "1003":
            case "1004":
            case "1005":
                GunBloodGameData.Instance.currentChapterId = "0";
                break;
            case "1006":
            case "1007":
            case "1008":
            case "1009":
                GunBloodGameData.Instance.currentChapterId = "1";
                break;
            case "1010":
                GunBloodGameData.Instance.currentChapterId = "2";
                break;
        }
    }
}
    /// <summary>
    /// Entrance styles that Toast.OnEnter switches on. FADE, DIGITAL and SCROLL animate only the BG
    /// child, while JUMP scales the whole toast.
    /// </summary>
    public enum ToastStyle
    {
        NONE,
        JUMP,
        FADE,
        DIGITAL,
        SCROLL
    }
