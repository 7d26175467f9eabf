/*
 * Shows a stage-picking screen for one of two chapters, uncovers stage frames according to the
 * saved main-mission progress, and starts the fight scene for the stage the player taps. InitOnce
 * looks up every child object by hierarchy path and binds the return button. OnEnter then shows
 * the chapter named by ChooseStageContext, binds that chapter's stage buttons, and hides masks and
 * locks up to the saved progress. A stage tap writes chapter and stage ids to GunBloodGameData,
 * swaps the frame sprite, waits a tenth of a second and loads "FightScene". OnExit hides the view
 * and removes the stage listeners, so the next OnEnter binds them afresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
namespace ZendaRa
{
    /// <summary>
    /// Stages 1 to 5 live under the chapter1 object and stages 6 to 9 under chapter2. Field numbers
    /// run across both chapters, so stage6 is the first frame of chapter 2.
    /// </summary>
    public class ChooseStageView : BaseView
    {
        /// <summary>
        /// Set when the view's GameObject is enabled and cleared when it is disabled. The SetActive
        /// calls in OnEnter and OnExit therefore also set and clear it.
        /// </summary>
        public static ChooseStageView Instance;

        #region UI

        /// <summary>
        /// Return button found at the child "return". Its listener is bound once in Register and is
        /// not among those OnExit removes.
        /// </summary>
        private Button close;

        #region Chapters

        /// <summary>
        /// OnEnter makes one of these active, for chapter id 1 or 2, and deactivates the other.
        /// </summary>
        private GameObject chapter1Obj;
        private GameObject chapter2Obj;

        #endregion
        #region Stages

        /// <summary>
        /// Each button is the child "one" inside a stage frame. Chapter 2's frames are named
        /// frameOne to frameFour but hold stages 6 to 9.
        /// </summary>
        private Button stage1Btn;
        private Button stage2Btn;
        private Button stage3Btn;
        private Button stage4Btn;
        private Button stage5Btn;

        private Button stage6Btn;
        private Button stage7Btn;
        private Button stage8Btn;
        private Button stage9Btn;

        /// <summary>
        /// The Image sits on the frame itself, not on the button, and is what the click coroutines
        /// restyle.
        /// </summary>
        private Image stage1Img;
        private Image stage2Img;
        private Image stage3Img;
        private Image stage4Img;
        private Image stage5Img;
        private Image stage6Img;
        private Image stage7Img;
        private Image stage8Img;
        private Image stage9Img;

        #endregion
        #region 蒙版

        /// <summary>
        /// No mask or lock field exists for stage 1, so this code never covers or uncovers it.
        /// Numbers 2 to 9 match the stage buttons they cover.
        /// </summary>
        private GameObject mask2Obj;
        private GameObject mask3Obj;
        private GameObject mask4Obj;
        private GameObject mask5Obj;

        private GameObject mask6Obj;
        private GameObject mask7Obj;
        private GameObject mask8Obj;
        private GameObject mask9Obj;

        #endregion
        #region 锁

        /// <summary>
        /// Each lock is hidden together with the mask of the same number once progress reaches that
        /// stage.
        /// </summary>
        private GameObject lock2Obj;
        private GameObject lock3Obj;
        private GameObject lock4Obj;
        private GameObject lock5Obj;

        private GameObject lock6Obj;
        private GameObject lock7Obj;
        private GameObject lock8Obj;
        private GameObject lock9Obj;

        #endregion
        #endregion

        #region BaseView 代码

        /// <summary>
        /// Unity calls this on activation, including through the SetActive(true) in OnEnter when
        /// the object was inactive.
        /// </summary>
        private void OnEnable()
        {
            Instance = this;
        }

        /// <summary>
        /// Clears the static reference when Unity disables the object, for example through the
        /// SetActive(false) in OnExit.
        /// </summary>
        private void OnDisable()
        {
            Instance = null;
        }

        /// <summary>
        /// Steps run in order: base.OnEnter, the chapter switch that binds listeners, then the
        /// progress switch that uncovers frames. Each call adds new click listeners and only OnExit
        /// removes them. Entries and exits must therefore alternate for each click to start a
        /// single coroutine.
        /// </summary>
        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            gameObject.SetActive(true);
            // A chapterId other than 1 or 2 matches no case. In that case no stage listener is
            // bound and both chapter objects keep their current active state.
            switch (ChooseStageContext.Instance.chapterId)
            {
                // Chapter 1 binds stages 1 to 5 only. Chapter 2's buttons get no listener here,
                // even if the progress switch below enables them.
                case 1:
                    chapter1Obj.SetActive(true);
                    chapter2Obj.SetActive(false);

                    stage1Btn.onClick.AddListener(delegate
                    {
                        OnStage1();
                    });
                    stage2Btn.onClick.AddListener(delegate
                    {
                        OnStage2();
                    });
                    stage3Btn.onClick.AddListener(delegate
                    {
                        OnStage3();
                    });
                    stage4Btn.onClick.AddListener(delegate
                    {
                        OnStage4();
                    });
                    stage5Btn.onClick.AddListener(delegate
                    {
                        OnStage5();
                    });
                    break;
                // Mirrors case 1: it shows chapter2, hides chapter1 and binds buttons 6 to 9.
                case 2:
                    chapter2Obj.SetActive(true);
                    chapter1Obj.SetActive(false);

                    stage6Btn.onClick.AddListener(delegate
                    {
                        OnStage6();
                    });
                    stage7Btn.onClick.AddListener(delegate
                    {
                        OnStage7();
                    });
                    stage8Btn.onClick.AddListener(delegate
                    {
                        OnStage8();
                    });
                    stage9Btn.onClick.AddListener(delegate
                    {
                        OnStage9();
                    });
                    break;
            }
            // Progress is read from the profile stored under key "0" and matched as a string. Each
            // case "100N" hides masks and locks 2 to N and enables buttons 2 to N, across both
            // chapters, whichever one is shown. For example, "1004" uncovers stages 2, 3 and 4 and
            // leaves 5 to 9 as they were. A value not listed, "1001" included, changes nothing. No
            // case re-covers a stage, so frames already uncovered on this object stay uncovered.
            switch (GameData.Instance.profileDictionary["0"].MainMissionProgress)
            {
                // Stage 1's button is never enabled here. Whatever enabled state it has comes from
                // outside this method.
                case "1002":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    break;
                case "1003":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    break;
                case "1004":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    break;
                case "1005":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);

                    mask5Obj.gameObject.SetActive(false);
                    lock5Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    stage5Btn.enabled = true;
                    break;
                // From "1006" on, uncovering reaches chapter 2's first frame, stage 6, even while
                // chapter 1 is the one shown.
                case "1006":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);

                    mask5Obj.gameObject.SetActive(false);
                    lock5Obj.gameObject.SetActive(false);

                    mask6Obj.gameObject.SetActive(false);
                    lock6Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    stage5Btn.enabled = true;
                    stage6Btn.enabled = true;
                    break;
                case "1007":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);

                    mask5Obj.gameObject.SetActive(false);
                    lock5Obj.gameObject.SetActive(false);

                    mask6Obj.gameObject.SetActive(false);
                    lock6Obj.gameObject.SetActive(false);

                    mask7Obj.gameObject.SetActive(false);
                    lock7Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    stage5Btn.enabled = true;
                    stage6Btn.enabled = true;
                    stage7Btn.enabled = true;
                    break;
                case "1008":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);

                    mask5Obj.gameObject.SetActive(false);
                    lock5Obj.gameObject.SetActive(false);

                    mask6Obj.gameObject.SetActive(false);
                    lock6Obj.gameObject.SetActive(false);

                    mask7Obj.gameObject.SetActive(false);
                    lock7Obj.gameObject.SetActive(false);

                    mask8Obj.gameObject.SetActive(false);
                    lock8Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    stage5Btn.enabled = true;
                    stage6Btn.enabled = true;
                    stage7Btn.enabled = true;
                    stage8Btn.enabled = true;
                    break;
                // "1010" is treated the same as "1009": every stage from 2 to 9 is uncovered and
                // enabled.
                case "1009":
                case "1010":
                    mask2Obj.gameObject.SetActive(false);
                    lock2Obj.gameObject.SetActive(false);

                    mask3Obj.gameObject.SetActive(false);
                    lock3Obj.gameObject.SetActive(false);

                    mask4Obj.gameObject.SetActive(false);
                    lock4Obj.gameObject.SetActive(false);

                    mask5Obj.gameObject.SetActive(false);
                    lock5Obj.gameObject.SetActive(false);

                    mask6Obj.gameObject.SetActive(false);
                    lock6Obj.gameObject.SetActive(false);

                    mask7Obj.gameObject.SetActive(false);
                    lock7Obj.gameObject.SetActive(false);

                    mask8Obj.gameObject.SetActive(false);
                    lock8Obj.gameObject.SetActive(false);

                    mask9Obj.gameObject.SetActive(false);
                    lock9Obj.gameObject.SetActive(false);
                    stage2Btn.enabled = true;
                    stage3Btn.enabled = true;
                    stage4Btn.enabled = true;
                    stage5Btn.enabled = true;
                    stage6Btn.enabled = true;
                    stage7Btn.enabled = true;
                    stage8Btn.enabled = true;
                    stage9Btn.enabled = true;
                    break;
            }
        }

        /// <summary>
        /// SetActive(false) runs OnDisable, which clears Instance. The close listener is left in
        /// place because Register bound it only once.
        /// </summary>
        public override void OnExit(BaseContext context)
        {
            base.OnExit(context);
            gameObject.SetActive(false);
            // The stage listeners added by OnEnter go, so the next entry adds them once.
            stage1Btn.onClick.RemoveAllListeners();
            stage2Btn.onClick.RemoveAllListeners();
            stage3Btn.onClick.RemoveAllListeners();
            stage4Btn.onClick.RemoveAllListeners();
            stage5Btn.onClick.RemoveAllListeners();
            stage6Btn.onClick.RemoveAllListeners();
            stage7Btn.onClick.RemoveAllListeners();
            stage8Btn.onClick.RemoveAllListeners();
            stage9Btn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Passes straight to the base class. Pausing and resuming leave listeners and uncovered
        /// frames untouched.
        /// </summary>
        public override void OnPause(BaseContext context)
        {
            base.OnPause(context);
        }

        public override void OnResume(BaseContext context)
        {
            base.OnResume(context);
        }

        /// <summary>
        /// Init must run before Register, because Register uses the close field that Init fills.
        /// Both must precede OnEnter and OnExit, which use every field found here.
        /// </summary>
        public override void InitOnce(BaseContext context)
        {
            base.InitOnce(context);
            Init();
            Register();
        }

        private void Init()
        {
            // Transform.Find returns null for a missing path. A renamed or moved child therefore
            // makes the GetComponent or gameObject access on that line throw during Init.
            close = transform.Find("return").GetComponent<Button>();
            chapter1Obj = transform.Find("bg/chapter1").gameObject;
            chapter2Obj = transform.Find("bg/chapter2").gameObject;

            stage1Btn = transform.Find("bg/chapter1/frameOne/one").GetComponent<Button>();
            stage2Btn = transform.Find("bg/chapter1/frameTwo/one").GetComponent<Button>();
            stage3Btn = transform.Find("bg/chapter1/frameThree/one").GetComponent<Button>();
            stage4Btn = transform.Find("bg/chapter1/frameFour/one").GetComponent<Button>();
            stage5Btn = transform.Find("bg/chapter1/frameFive/one").GetComponent<Button>();

            // The same frame names as chapter 1, under bg/chapter2, give the buttons for stages 6
            // to 9.
            stage6Btn = transform.Find("bg/chapter2/frameOne/one").GetComponent<Button>();
            stage7Btn = transform.Find("bg/chapter2/frameTwo/one").GetComponent<Button>();
            stage8Btn = transform.Find("bg/chapter2/frameThree/one").GetComponent<Button>();
            stage9Btn = transform.Find("bg/chapter2/frameFour/one").GetComponent<Button>();

            // The path has no trailing "/one", so this fetches the frame's Image, the parent of
            // the button found above.
            stage1Img = transform.Find("bg/chapter1/frameOne").GetComponent<Image>();
            stage2Img = transform.Find("bg/chapter1/frameTwo").GetComponent<Image>();
            stage3Img = transform.Find("bg/chapter1/frameThree").GetComponent<Image>();
            stage4Img = transform.Find("bg/chapter1/frameFour").GetComponent<Image>();
            stage5Img = transform.Find("bg/chapter1/frameFive").GetComponent<Image>();

            stage6Img = transform.Find("bg/chapter2/frameOne").GetComponent<Image>();
            stage7Img = transform.Find("bg/chapter2/frameTwo").GetComponent<Image>();
            stage8Img = transform.Find("bg/chapter2/frameThree").GetComponent<Image>();
            stage9Img = transform.Find("bg/chapter2/frameFour").GetComponent<Image>();

            // Masks and locks are children of the frames. No mask or lock is looked up under
            // chapter 1's frameOne.
            mask2Obj = transform.Find("bg/chapter1/frameTwo/mask").gameObject;
            mask3Obj = transform.Find("bg/chapter1/frameThree/mask").gameObject;
            mask4Obj = transform.Find("bg/chapter1/frameFour/mask").gameObject;
            mask5Obj = transform.Find("bg/chapter1/frameFive/mask").gameObject;

            mask6Obj = transform.Find("bg/chapter2/frameOne/mask").gameObject;
            mask7Obj = transform.Find("bg/chapter2/frameTwo/mask").gameObject;
            mask8Obj = transform.Find("bg/chapter2/frameThree/mask").gameObject;
            mask9Obj = transform.Find("bg/chapter2/frameFour/mask").gameObject;

            lock2Obj = transform.Find("bg/chapter1/frameTwo/lock").gameObject;
            lock3Obj = transform.Find("bg/chapter1/frameThree/lock").gameObject;
            lock4Obj = transform.Find("bg/chapter1/frameFour/lock").gameObject;
            lock5Obj = transform.Find("bg/chapter1/frameFive/lock").gameObject;

            lock6Obj = transform.Find("bg/chapter2/frameOne/lock").gameObject;
            lock7Obj = transform.Find("bg/chapter2/frameTwo/lock").gameObject;
            lock8Obj = transform.Find("bg/chapter2/frameThree/lock").gameObject;
            lock9Obj = transform.Find("bg/chapter2/frameFour/lock").gameObject;
        }
        /// <summary>
        /// The delegate is added here once, so the return button keeps one listener however many
        /// times OnEnter runs.
        /// </summary>
        private void Register()
        {
            close.onClick.AddListener(delegate
            {
                OnClickReturnBack();
            });
        }
        #endregion

        #region View 代码

        #region Stages

        /// <summary>
        /// Each OnStageN starts a coroutine on this MonoBehaviour. Unity stops that coroutine if
        /// the object is deactivated before its wait ends.
        /// </summary>
        private void OnStage1()
        {
            StartCoroutine(OnClickStage1());
        }
        private void OnStage2()
        {
            StartCoroutine(OnClickStage2());
        }
        private void OnStage3()
        {
            StartCoroutine(OnClickStage3());
        }
        private void OnStage4()
        {
            StartCoroutine(OnClickStage4());
        }

        private void OnStage5()
        {
            StartCoroutine(OnClickStage5());
        }
        private void OnStage6()
        {
            StartCoroutine(OnClickStage6());
        }
        private void OnStage7()
        {
            StartCoroutine(OnClickStage7());
        }
        private void OnStage8()
        {
            StartCoroutine(OnClickStage8());
        }
        private void OnStage9()
        {
            StartCoroutine(OnClickStage9());
        }

        /// <summary>
        /// Stage ids run from 1001 to 1009 for stages 1 to 9. These are the same strings the
        /// progress switch in OnEnter compares against.
        /// </summary>
        private IEnumerator OnClickStage1()
        {
            // The chapter id written here is zero-based: chapter 1 of ChooseStageContext becomes
            // "0", and stages of chapter 2 write "1".
            GunBloodGameData.Instance.currentChapterId = "0";
            GunBloodGameData.Instance.currentStageId = "1001";
            AudioManager.Instance.PlayTone("UI_Click");
            // Replaces the frame's sprite with "box_1" from the "stage" sprite collection. The
            // nested lookup needs both keys present.
            stage1Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            // Waits a tenth of a second, using the Yielders helper, before loading. This gives the
            // click tone and the new sprite time to appear.
            yield return Yielders.GetWaitForSeconds(0.1f);
            // The chosen stage reaches the fight scene only through the ids written to
            // GunBloodGameData above.
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }

        private IEnumerator OnClickStage2()
        {
             GunBloodGameData.Instance.currentChapterId = "0";
            GunBloodGameData.Instance.currentStageId = "1002";
            AudioManager.Instance.PlayTone("UI_Click");
            stage2Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage3()
        {
             GunBloodGameData.Instance.currentChapterId = "0";
            GunBloodGameData.Instance.currentStageId = "1003";
            AudioManager.Instance.PlayTone("UI_Click");
            stage3Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage4()
        {
             GunBloodGameData.Instance.currentChapterId = "0";
            GunBloodGameData.Instance.currentStageId = "1004";
            AudioManager.Instance.PlayTone("UI_Click");
            stage4Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage5()
        {
             GunBloodGameData.Instance.currentChapterId = "0";
            GunBloodGameData.Instance.currentStageId = "1005";
            AudioManager.Instance.PlayTone("UI_Click");
            stage5Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage6()
        {
             // Stages 6 to 9 write chapter id "1". Otherwise each coroutine follows the same steps
             // as OnClickStage1.
             GunBloodGameData.Instance.currentChapterId = "1";
            GunBloodGameData.Instance.currentStageId = "1006";
            AudioManager.Instance.PlayTone("UI_Click");
            stage6Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage7()
        {
             GunBloodGameData.Instance.currentChapterId = "1";
            GunBloodGameData.Instance.currentStageId = "1007";
            AudioManager.Instance.PlayTone("UI_Click");
            stage7Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage8()
        {
             GunBloodGameData.Instance.currentChapterId = "1";
            GunBloodGameData.Instance.currentStageId = "1008";
            AudioManager.Instance.PlayTone("UI_Click");
            stage8Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        private IEnumerator OnClickStage9()
        {
             GunBloodGameData.Instance.currentChapterId = "1";
            // Stage 9's id is "1009", the progress value that, together with "1010", uncovers this
            // stage in OnEnter.
            GunBloodGameData.Instance.currentStageId = "1009";
            AudioManager.Instance.PlayTone("UI_Click");
            stage9Img.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["stage"]["box_1"];
            yield return Yielders.GetWaitForSeconds(0.1f);
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }
        #endregion

        /// <summary>
        /// Plays the click tone, then pops the top context from ContextManager to go back.
        /// </summary>
        private void OnClickReturnBack()
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        }

        private static Dictionary<string, int> abs;
        #endregion
    }
}
