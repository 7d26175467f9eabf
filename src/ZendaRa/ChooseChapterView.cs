/*
 * Shows the chapter selection screen and unlocks chapters based on the first profile's
 * main-mission progress. Each OnEnter reapplies the lock state. When the home scene was entered in
 * HomeView_Stage mode, it also pushes the stage chooser for the chapter that holds the current
 * progress. The chapter 1 and 2 buttons push the stage chooser, while the chapter 3 button starts
 * stage 1010 directly in the fight scene. Escape pushes a quit prompt unless one already exists.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using DG.Tweening;

namespace ZendaRa
{
    public class ChooseChapterContext : BaseContext
    {
        public ChooseChapterContext():base(new UIType("View/HomeScene/ChooseChapterView"))
        {}
    }

    public class ChooseChapterView : BaseView
    {
        private Image chapter1frame;
        private Image chapter2frame;
        private Image chapter3frame;
        private Button chapter1Btn;
        private Button chapter2Btn;
        private Button chapter3Btn;

        private GameObject chapter2Mask;
        private GameObject chapter3Mask;

        private GameObject chapter2Lock;
        private GameObject chapter3Lock;

        private Button settingBtn;


        public override void OnEnter(BaseContext context)
        {
            base.OnEnter(context);
            this.gameObject.SetActive(true);

            string currentStageId = GameData.Instance.profileDictionary["0"].MainMissionProgress;

            // Progress 1001 to 1005 locks chapters 2 and 3, 1006 to 1009 unlocks chapter 2, and
            // 1010 unlocks both. Any other value matches no case and leaves buttons, masks and
            // locks as the prefab or an earlier entry left them.
            switch (currentStageId)
            {
                case "1001":
                case "1002":
                case "1003":
                case "1004":
                case "1005":
                    chapter2Btn.enabled = false;
                    chapter2Mask.SetActive(true);
                    chapter2Lock.SetActive(true);
                    chapter3Btn.enabled = false;
                    chapter3Mask.SetActive(true);
                    chapter3Lock.SetActive(true);
                    break;

                // This case does not touch chapter 3, so it keeps whatever state it already has.
                case "1006":
                case "1007":
                case "1008":
                case "1009":
                    chapter2Btn.enabled = true;
                    chapter2Mask.SetActive(false);
                    chapter2Lock.SetActive(false);
                    // An unlocked frame switches to the "box_1" sprite from the chapter sprite
                    // collection.
                    chapter2frame.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["chapter"]["box_1"];
                    break;
                case "1010":
                    chapter2Btn.enabled = true;
                    chapter2Mask.SetActive(false);
                    chapter2Lock.SetActive(false);
                    chapter3Btn.enabled = true;
                    chapter3Mask.SetActive(false);
                    chapter3Lock.SetActive(false);
                    chapter2frame.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["chapter"]["box_1"];
                    chapter3frame.sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["chapter"]["box_1"];
                    break;
                        
            }

            // Only HomeView_Stage mode jumps straight to a stage list; for example, progress 1007
            // pushes ChooseStageContext(2). Other modes, or progress outside 1001 to 1010, push
            // nothing.
            switch (HomeSceneManager.enterHomeSceneMode)
            {
                case EnterHomeSceneMode.HomeView_Stage:
                    switch (currentStageId)
                    {
                        case "1001":
                        case "1002":
                        case "1003":
                        case "1004":
                        case "1005":
                            Singleton<ContextManager>.Instance.Push(new ChooseStageContext(1));
                            break;
                        case "1006":
                        case "1007":
                        case "1008":
                        case "1009":
                        case "1010":
                            Singleton<ContextManager>.Instance.Push(new ChooseStageContext(2));
                            break;
                    }
                    break;
            }
        }

        public override void OnExit(BaseContext context)
        {
            base.OnExit(context);
        }

        public override void OnPause(BaseContext context)
        {
            base.OnPause(context);
        }

        public override void OnResume(BaseContext context)
        {
            base.OnResume(context);
        }

        public override void InitOnce(BaseContext context)
        {
            base.InitOnce(context);
            // Init must run before Register, because Register adds listeners to the buttons Init
            // looks up.
            Init();
            Register();
        }

        private void Init()
        {
            chapter1frame = transform.Find("bg/chapter1frame").GetComponent<Image>();
            chapter2frame = transform.Find("bg/chapter2frame").GetComponent<Image>();
            chapter3frame = transform.Find("bg/chapter3frame").GetComponent<Image>();
            
            chapter1Btn = transform.Find("bg/chapter1frame/chapter1").GetComponent<Button>();
            chapter2Btn = transform.Find("bg/chapter2frame/chapter2").GetComponent<Button>();
            chapter3Btn = transform.Find("bg/chapter3frame/chapter3").GetComponent<Button>();

            // Masks and locks are children of the chapter buttons; chapter 1 has none, since
            // nothing here ever locks it.
            chapter2Mask = chapter2Btn.transform.Find("mask").gameObject;
            chapter3Mask = chapter3Btn.transform.Find("mask").gameObject;

            chapter2Lock = chapter2Btn.transform.Find("lock").gameObject;
            chapter3Lock = chapter3Btn.transform.Find("lock").gameObject;

            settingBtn = transform.Find("bg/setting").GetComponent<Button>();
        }

        private void Register()
        {
            chapter1Btn.onClick.AddListener(OnClickChapter1);
            chapter2Btn.onClick.AddListener(OnClickChapter2);
            // Chapter 3 does not open a stage list; it goes straight into a fixed stage.
            chapter3Btn.onClick.AddListener(OnClickStart);
            settingBtn.onClick.AddListener(OnClickSetting);
        }

        private void OnClickChapter1()
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Push(new ChooseStageContext(1));

        }

        private void OnClickChapter2()
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Push(new ChooseStageContext(2));

        }

        private void OnClickStart()
        {
            AudioManager.Instance.PlayTone("UI_Click");
            // Stage 1010 is paired with chapter id "2", matching the stage chooser OnEnter opens
            // for progress 1010.
            GunBloodGameData.Instance.currentStageId = "1010";
            GunBloodGameData.Instance.currentChapterId = "2";
            Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
        }

        private void OnClickSetting()
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Push(new SettingViewContext());
        }


        private void Update()
        {
            // The click sound plays on every press. A non-null QuitGameView.Instance means a quit
            // prompt already exists, so repeated presses push at most one.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AudioManager.Instance.PlayTone("UI_Click");
                if (QuitGameView.Instance == null)
                {
                    Singleton<ContextManager>.Instance.Push(new QuitGameContext());
                }
            }

            
        }

    }
}
