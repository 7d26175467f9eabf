/*
 * Drives the player character's per-stage behaviour. Init reads the chapter and stage ids from
 * GunBloodGameData, finds stage-specific scene objects and sets the first animation. Update then
 * branches on the chapter id. In chapters 0 and 1, press, hold and release change animations, fill
 * FightView's progress and noise meters, and post GAME_WIN once progress fills. In chapter 2 the
 * player runs right on its own, an overlay toggles near marker points, and a tap jumps. Until Init
 * runs the chapter id is null, so Update's switch reaches its default and does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using DG.Tweening;
using System.Collections;
using ZendaRa;
using ZendaRa.StrategyGameKit;
using DG.Tweening.Core;
using UnityEngine.UI;

public class PlayerNew : MonoBehaviour
{
    /// <summary>
    /// Child named Skeleton, found in Init; its SkeletonAnimation and local position carry all the
    /// visual changes below.
    /// </summary>
    public virtual Transform Skeleton { get; set; }
    //是否正在行动，需改变动画
    public bool isBreaking;
    /// <summary>
    /// Spine animation on the Skeleton child; each state change sets loop true and assigns
    /// AnimationName to switch the looping clip.
    /// </summary>
    public SkeletonAnimation sa;
    private string currentChapterId;
    private string currentStageId;
    /// <summary>
    /// Time.time at the latest press, and 0 after release; chapter 0 waits until 3 seconds past it
    /// before holding adds noise.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Hold ticks, one per 30th frame while held; divided by the stage's Progress to fill the
    /// progress bar, and only ever incremented in this class.
    /// </summary>
    private int currentProgress;
    /// <summary>
    /// Chapter 2 run speed in units per second; the first jump sets it to 2, and nothing here sets
    /// it back.
    /// </summary>
    public float speed;
    private Rigidbody2D rd2d;
    private BoxCollider2D bc2d;
    /// <summary>
    /// Collider size captured in Init, put back by ChangeAnimation after the jump shrinks the
    /// collider.
    /// </summary>
    private Vector2 bc2dSize;
    private Transform UIRoot;
    /// <summary>
    /// int.Parse throws FormatException for a non-numeric stage id, so Init would stop at that
    /// line.
    /// </summary>
    private int nextStageId;
    /// <summary>
    /// While true, Update returns on its first line, so every chapter's input handling stops; it is
    /// set when progress completes.
    /// </summary>
    public bool stopTouch;
    /// <summary>
    /// Skeleton local position at Init; stages 1004 and 1005 move the skeleton on press and snap it
    /// back here on release.
    /// </summary>
    private Vector3 oriPos;
    /// <summary>
    /// Chapter 2 jump gate: a jump clears it and ChangeAnimation sets it again after 0.567 seconds,
    /// so a jump cannot start while one is in progress.
    /// </summary>
    private bool isGround;
    /// <summary>
    /// Only set to false, in Init; while false, chapter 2 moves the player right every frame.
    /// </summary>
    private bool stopHorizontalMove;

    /// <summary>
    /// Background instance found under the BGRoot-tagged object by its clone name; which background
    /// it is depends on the stage.
    /// </summary>
    private GameObject bgObj;
    private GameObject smallHoleObj;
    private GameObject bigHoleObj;
    private GameObject pictureObj;
    private GameObject picture1Obj;
    private GameObject picture2Obj;
    private GameObject doorPoint;
    private GameObject qiang1Obj;
    private GameObject qiang2Obj;
    private GameObject diObj;
    private GameObject ShiTouObj;

    private Transform bPoint;
    private Transform bPoint1;
    private Transform aPoint;
    private Transform aPoint1;
    /// <summary>
    /// Makes the a-point check start the policeDog's RandomTime once after each stop; every b-point
    /// clears it.
    /// </summary>
    private bool isDogRestarted;

    private GameObject SmorkObj;
    private GameObject shadowObj;

    /// <summary>
    /// Set when chapter 2 progress fills; while stopHorizontalMove is false, Update then returns
    /// before moving or checking points, so the finish sequence starts only once.
    /// </summary>
    private bool isFinish;
    /// <summary>
    /// Must be called once before play. It caches components and the Skeleton's start position,
    /// reads the ids, and prepares objects and the first animation for the stage. A stage id not
    /// listed in the switch leaves the scene fields unset and the animation unchanged.
    /// </summary>
    public void Init()
    {

        isFinish = false;
        isBreaking = false;
        stopTouch = false;
        Skeleton = transform.Find("Skeleton");
        rd2d = GetComponent<Rigidbody2D>();
        // Needs an object tagged UIRoot; the win toasts are instantiated under it.
        UIRoot = GameObject.FindGameObjectWithTag("UIRoot").transform;
        sa = Skeleton.GetComponent<SkeletonAnimation>();
        bc2d = GetComponent<BoxCollider2D>();
        bc2dSize = bc2d.size;
        oriPos = Skeleton.localPosition;
        currentChapterId = GunBloodGameData.Instance.currentChapterId;
        currentStageId = GunBloodGameData.Instance.currentStageId;
        nextStageId = int.Parse(currentStageId);
        switch (currentStageId)
        {
            // Stages 1001 to 1003 keep the body static and loop idle; a press only swaps the
            // animation and the sound.
            case "1001":
                rd2d.bodyType = RigidbodyType2D.Static;
                sa.loop = true;
                sa.AnimationName = "idle";
                break;
            case "1002":
                rd2d.bodyType = RigidbodyType2D.Static;
                sa.loop = true;
                sa.AnimationName = "idle";
                break;
            case "1003":
                rd2d.bodyType = RigidbodyType2D.Static;
                sa.loop = true;
                sa.AnimationName = "idle";
                break;
            // Stage 1004 caches the picture, dong and ShiTou objects for the press-time swap and
            // hides qiang1, qiang2 and di, which stage 1005 shows.
            case "1004":
                bgObj = GameObject.FindGameObjectWithTag("BGRoot").transform.Find("BG_Main(Clone)").gameObject;
                smallHoleObj = bgObj.transform.Find("dong1").gameObject;
                bigHoleObj = bgObj.transform.Find("dong3").gameObject;
                pictureObj = bgObj.transform.Find("haibao1").gameObject;
                picture1Obj = bgObj.transform.Find("haibao2").gameObject;
                picture2Obj = bgObj.transform.Find("haibao3").gameObject;
                qiang1Obj = bgObj.transform.Find("qiang1").gameObject;
                qiang2Obj = bgObj.transform.Find("qiang2").gameObject;
                diObj = bgObj.transform.Find("di").gameObject;
                ShiTouObj = bgObj.transform.Find("ShiTou").gameObject;
                qiang1Obj.SetActive(false);
                qiang2Obj.SetActive(false);
                diObj.SetActive(false);
                rd2d.bodyType = RigidbodyType2D.Static;
                sa.loop = true;
                sa.AnimationName = "idle";
                break;
            // Stage 1005 hides dong1 and shows qiang1, qiang2 and di; ShiTouObj is not looked up
            // here because this stage's press handling does not use it.
            case "1005":
                bgObj = GameObject.FindGameObjectWithTag("BGRoot").transform.Find("BG_Main(Clone)").gameObject;
                smallHoleObj = bgObj.transform.Find("dong1").gameObject;
                bigHoleObj = bgObj.transform.Find("dong3").gameObject;
                pictureObj = bgObj.transform.Find("haibao1").gameObject;
                picture1Obj = bgObj.transform.Find("haibao2").gameObject;
                picture2Obj = bgObj.transform.Find("haibao3").gameObject;
                qiang1Obj = bgObj.transform.Find("qiang1").gameObject;
                qiang2Obj = bgObj.transform.Find("qiang2").gameObject;
                diObj = bgObj.transform.Find("di").gameObject;
                smallHoleObj.SetActive(false);
                qiang1Obj.SetActive(true);
                qiang2Obj.SetActive(true);
                diObj.SetActive(true);
                rd2d.bodyType = RigidbodyType2D.Static;
                sa.loop = true;
                sa.AnimationName = "idle";
                break;
            // Stage 1006 uses BG_Main3 and caches its doorPoint, the target WinAnimation walks to;
            // the Rigidbody type is left as it is.
            case "1006":
                bgObj = GameObject.FindGameObjectWithTag("BGRoot").transform.Find("BG_Main3(Clone)").gameObject;
                doorPoint = bgObj.transform.Find("doorPoint").gameObject;
                sa.loop = true;
                sa.AnimationName = "idle_xiuxian";
                shadowObj = transform.Find("Shadow").gameObject;
                shadowObj.SetActive(true);
                break;
            // Stages 1007 to 1009 need no scene lookups; the player starts on walk4 and moves only
            // through the Translate calls in Update.
            case "1007":
            case "1008":
            case "1009":
                sa.loop = true;
                sa.AnimationName = "walk4";
                shadowObj = transform.Find("Shadow").gameObject;
                shadowObj.SetActive(true);
                break;
            // Chapter 2 setup: caches the b-point and a-point markers for the overlay and dog
            // logic, shows the Smork child, marks the player grounded so the first tap can jump,
            // and starts AppearFire.
            case "1010":
            case "1011":
            case "1012":
                bgObj = GameObject.FindGameObjectWithTag("BGRoot").transform.Find("BG_Main2(Clone)").gameObject;
                shadowObj = transform.Find("Shadow").gameObject;
                shadowObj.SetActive(true);
                bPoint = bgObj.transform.Find("bPoint").transform;
                bPoint1 = bgObj.transform.Find("bPoint1").transform;
                aPoint = bgObj.transform.Find("aPoint").transform;
                aPoint1 = bgObj.transform.Find("aPoint1").transform;
                SmorkObj = transform.Find("Smork").gameObject;
                stopHorizontalMove = false;
                isGround = true;
                sa.loop = true;
                sa.AnimationName = "run0";
                StartCoroutine(AppearFire());
                SmorkObj.SetActive(true);
                break;
        }
    }

    private void Update()
    {
        // This covers chapter 2's automatic running too, which also halts once stopTouch is true.
        if (stopTouch)
        {
            return;
        }
        switch (currentChapterId)
        {
            case "0":
                // Chapter 0 press: stops the noise decay loop, starts the hold timer, and switches
                // to the stage's working animation and sound.
                if (Input.GetMouseButtonDown(0))
                {
                    // Presses over a UI element are ignored here and in every other input check
                    // below.
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        // A string StopCoroutine only stops coroutines started by string, which is
                        // how every CountDown in this class is started.
                        StopCoroutine("CountDown");
                        startTime = Time.time;
                        isBreaking = true;
                        switch (currentStageId)
                        {
                            case "1001":
                                sa.loop = true;
                                sa.AnimationName = "player0";
                                AudioManager.Instance.PlayTone("PencilDrawing");
                                break;
                            case "1002":
                                sa.loop = true;
                                sa.AnimationName = "player1";
                                AudioManager.Instance.PlayTone("PercussionHammer");
                                break;
                            case "1003":
                                sa.loop = true;
                                sa.AnimationName = "player2";
                                AudioManager.Instance.PlayTone("PercussionDrill");
                                break;
                            case "1004":
                                sa.loop = true;
                                sa.AnimationName = "player4";
                                // Moves the skeleton into the held pose; the release branch
                                // restores oriPos.
                                Skeleton.localPosition = new Vector3(Skeleton.localPosition.x, Skeleton.localPosition.x + 1, Skeleton.localPosition.z);
                                pictureObj.SetActive(false);
                                picture1Obj.SetActive(true);
                                ShiTouObj.SetActive(true);
                                AudioManager.Instance.PlayTone("Drill");
                                break;
                            case "1005":
                                sa.loop = true;
                                sa.AnimationName = "player5";
                                // Drawn at sorting order 5 while held; release sets it to 10.
                                Skeleton.GetComponent<MeshRenderer>().sortingOrder = 5;
                                Skeleton.localPosition = new Vector3(Skeleton.localPosition.z - 1.33f, Skeleton.localPosition.z + 0.92f, Skeleton.localPosition.z);
                                pictureObj.SetActive(false);
                                picture2Obj.SetActive(true);
                                AudioManager.Instance.PlayTone("Hole");
                                break;
                            default:
                                break;
                        }
                    }
                }
                // While held, every 30th frame repeats the stage's animation and sound and adds
                // one progress tick. For example, with Progress 20 at 60 fps there are two ticks a
                // second, so the bar fills after about 10 seconds of holding.
                if (Input.GetMouseButton(0))
                {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        if (Time.frameCount % 30 == 0)
                        {
                            switch (currentStageId)
                            {
                                case "1001":
                                    sa.loop = true;
                                    sa.AnimationName = "player0";
                                    AudioManager.Instance.PlayTone("PencilDrawing");
                                    break;
                                case "1002":
                                    sa.loop = true;
                                    sa.AnimationName = "player1";
                                    AudioManager.Instance.PlayTone("PercussionHammer");
                                    break;
                                case "1003":
                                    sa.loop = true;
                                    sa.AnimationName = "player2";
                                    AudioManager.Instance.PlayTone("PercussionDrill");
                                    break;
                                case "1004":
                                    sa.loop = true;
                                    sa.AnimationName = "player4";
                                    Skeleton.localPosition = new Vector3(Skeleton.localPosition.x, Skeleton.localPosition.x + 1, Skeleton.localPosition.z);
                                    pictureObj.SetActive(false);
                                    picture1Obj.SetActive(true);
                                    ShiTouObj.SetActive(true);
                                    AudioManager.Instance.PlayTone("Drill");
                                    break;
                                case "1005":
                                    sa.loop = true;
                                    sa.AnimationName = "player5";
                                    Skeleton.GetComponent<MeshRenderer>().sortingOrder = 5;
                                    Skeleton.localPosition = new Vector3(Skeleton.localPosition.z - 1.33f, Skeleton.localPosition.z + 0.92f, Skeleton.localPosition.z);
                                    pictureObj.SetActive(false);
                                    picture2Obj.SetActive(true);
                                    AudioManager.Instance.PlayTone("Hole");
                                    break;
                                default:
                                    break;
                            }
                            currentProgress++;
                            // The Progress > 0 check guards the division; a stage with Progress 0
                            // cannot win through this branch.
                            if (GameData.Instance.stageDataDictionary[currentStageId].Progress > 0)
                            {
                                FightView.Instance.progress.fillAmount = (float)currentProgress / GameData.Instance.stageDataDictionary[currentStageId].Progress;
                                // Checked against 0.9999 rather than 1, so a ratio that lands a
                                // hair under 1 after float division still completes.
                                if (FightView.Instance.progress.fillAmount > 0.9999f)
                                {
                                    GameObject toastPrefab = Resources.Load("View/Common/Toast") as GameObject;
                                    // The win toast appears only while
                                    // FightSceneManager.succesOrFail is false.
                                    if (!FightSceneManager.Instance.succesOrFail)
                                    {
                                        Instantiate(toastPrefab, UIRoot).GetComponent<NewToast>().Init("9");

                                    }
                                    // Freezes the policeman (tween paused, component disabled,
                                    // animation timescale 0) and the player's own animation. The
                                    // player team is frozen the same way only if it exists.
                                    GunBloodGameData.Instance.policeman.transform.DOPause();
                                    GunBloodGameData.Instance.policeman.enabled = false;
                                    GunBloodGameData.Instance.policeman.ani.timeScale = 0;
                                    sa.timeScale = 0;
                                    if (GunBloodGameData.Instance.playerTeam != null)
                                    {
                                        GunBloodGameData.Instance.playerTeam.transform.DOPause();
                                        GunBloodGameData.Instance.playerTeam.enabled = false;
                                        GunBloodGameData.Instance.playerTeam.ani.timeScale = 0;
                                    }
                                    // With stopTouch set, later frames leave Update at its first
                                    // line, so this branch does not post GAME_WIN again while it
                                    // stays true.
                                    stopTouch = true;
                                    Singleton<XJEventManager>.Instance.PostNotification("GAME_WIN", this, System.EventArgs.Empty);
                                }
                            }
                        }
                        // Noise rises only after 3 seconds of continuous holding, then by
                        // NoiseRateRise on every 60th frame. At 60 fps that is one step per
                        // second, so NoiseRateRise 5 adds 5 noise for each second held past the
                        // third.
                        if (Time.time - startTime >= 3 && Time.frameCount % 60 == 0 && GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise > 0)
                        {
                            GunBloodGameData.Instance.noise += GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise;
                            FightView.Instance.noise.fillAmount = GunBloodGameData.Instance.noise / GameData.Instance.stageDataDictionary[currentStageId].Noise;
                            // Replays the noise meter's shake tween from the start on each
                            // increase.
                            FightView.Instance.noiseShakeAni.DORestart(false);
                        }

                        isBreaking = true;
                    }
                }
                // Release resets the timer, returns to idle and starts the one-second noise decay
                // loop. It also undoes the 1004 and 1005 pose, sorting order and picture changes.
                if (Input.GetMouseButtonUp(0))
                {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        startTime = 0;
                        isBreaking = false;
                        sa.loop = true;
                        sa.AnimationName = "idle";
                        // Started by string so the StopCoroutine("CountDown") calls on the next
                        // press can stop it.
                        StartCoroutine("CountDown");
                        switch (currentStageId)
                        {
                            case "1004":
                                Skeleton.localPosition = oriPos;
                                pictureObj.SetActive(true);
                                picture1Obj.SetActive(false);
                                ShiTouObj.SetActive(false);
                                break;
                            case "1005":
                                Skeleton.GetComponent<MeshRenderer>().sortingOrder = 10;
                                Skeleton.localPosition = oriPos;
                                pictureObj.SetActive(true);
                                picture2Obj.SetActive(false);
                                break;
                            default:
                                break;
                        }
                    }
                }
                break;
            case "1":
                // Stage 1006 holds in place and wins through WinAnimation; any other chapter-1
                // stage walks the player right while held.
                if (currentStageId == "1006")
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            StopCoroutine("CountDown");
                            startTime = Time.time;
                            isBreaking = true;
                            sa.loop = true;
                            sa.AnimationName = "squat_player1";
                            // The press only refreshes the noise meter from its current value; it
                            // adds no noise itself.
                            if (GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise > 0)
                            {
                                FightView.Instance.noise.fillAmount = GunBloodGameData.Instance.noise / GameData.Instance.stageDataDictionary[currentStageId].Noise;
                            }

                        }
                    }
                    if (Input.GetMouseButton(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            if (Time.frameCount % 30 == 0)
                            {
                                currentProgress++;
                                if (GameData.Instance.stageDataDictionary[currentStageId].Progress > 0)
                                {
                                    FightView.Instance.progress.fillAmount = (float)currentProgress / GameData.Instance.stageDataDictionary[currentStageId].Progress;
                                    if (FightView.Instance.progress.fillAmount > 0.9999f)
                                    {
                                        // stopTouch is set before WinAnimation starts so the next
                                        // frame skips Update; the return skips the rest of this
                                        // frame's hold handling. WinAnimation posts GAME_WIN
                                        // itself.
                                        stopTouch = true;
                                        StartCoroutine(WinAnimation());
                                        return;
                                    }
                                }
                            }
                            // startTime is only ever 0 or an earlier Time.time, so the
                            // elapsed-time test passes whenever the other two hold. Noise
                            // therefore starts rising from the first 60th frame, with no 3-second
                            // delay as in chapter 0.
                            if (Time.time - startTime >= 0 && Time.frameCount % 60 == 0 && GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise > 0)
                            {
                                GunBloodGameData.Instance.noise += GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise;
                                FightView.Instance.noise.fillAmount = GunBloodGameData.Instance.noise / GameData.Instance.stageDataDictionary[currentStageId].Noise;
                                FightView.Instance.noiseShakeAni.DORestart(false);
                            }
                            isBreaking = true;
                            sa.loop = true;
                            sa.AnimationName = "squat_player1";
                        }
                    }
                    if (Input.GetMouseButtonUp(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            startTime = 0;
                            isBreaking = false;
                            sa.loop = true;
                            sa.AnimationName = "idle_xiuxian";
                            StartCoroutine("CountDown");
                        }
                    }
                }
                else
                {
                    // Non-1006 chapter-1 stages move at one unit per second along the object's
                    // local x axis while held, using walk0, and switch to walk4 on release.
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            if (stopTouch)
                            {
                                return;
                            }
                            StopCoroutine("CountDown");
                            isBreaking = true;
                            startTime = Time.time;
                            sa.loop = true;
                            sa.AnimationName = "walk0";
                            transform.Translate(Time.deltaTime * Vector3.right * 1);
                        }
                    }
                    if (Input.GetMouseButton(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            if (stopTouch)
                            {
                                return;
                            }
                            if (Time.frameCount % 30 == 0)
                            {
                                currentProgress++;
                                // Two win checks run on the same tick: hold ticks against
                                // Progress, then world x against Distance. When both are above
                                // zero, the Distance ratio overwrites the bar.
                                if (GameData.Instance.stageDataDictionary[currentStageId].Progress > 0)
                                {
                                    FightView.Instance.progress.fillAmount = (float)currentProgress / GameData.Instance.stageDataDictionary[currentStageId].Progress;
                                    if (FightView.Instance.progress.fillAmount > 0.9999f)
                                    {
                                        GameObject toastPrefab = Resources.Load("View/Common/Toast") as GameObject;
                                        if (!FightSceneManager.Instance.succesOrFail)
                                        {
                                            Instantiate(toastPrefab, UIRoot).GetComponent<NewToast>().Init("9");

                                        }
                                        stopTouch = true;
                                        Singleton<XJEventManager>.Instance.PostNotification("GAME_WIN", this, System.EventArgs.Empty);
                                    }
                                }
                                if (GameData.Instance.stageDataDictionary[currentStageId].Distance > 0)
                                {
                                    // For example, at x 45 with Distance 50 the bar shows 0.9; the
                                    // stage completes once x passes 49.995 (0.9999 × 50).
                                    FightView.Instance.progress.fillAmount = transform.position.x / GameData.Instance.stageDataDictionary[currentStageId].Distance;
                                    if (FightView.Instance.progress.fillAmount > 0.9999f)
                                    {
                                        GameObject toastPrefab = Resources.Load("View/Common/Toast") as GameObject;
                                        if (!FightSceneManager.Instance.succesOrFail)
                                        {
                                            Instantiate(toastPrefab, UIRoot).GetComponent<NewToast>().Init("9");

                                        }
                                        stopTouch = true;
                                        Singleton<XJEventManager>.Instance.PostNotification("GAME_WIN", this, System.EventArgs.Empty);
                                    }
                                }
                            }
                            isBreaking = true;
                            transform.Translate(Time.deltaTime * Vector3.right * 1);
                            sa.loop = true;
                            sa.AnimationName = "walk0";
                        }
                    }
                    if (Input.GetMouseButtonUp(0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            startTime = 0;
                            isBreaking = false;
                            sa.loop = true;
                            // Release only changes the clip and restarts noise decay; the player
                            // stops because Translate runs only while held.
                            sa.AnimationName = "walk4";
                            StartCoroutine("CountDown");
                        }
                    }
                }
                break;
            case "2":
                // Chapter 2 needs no input to move: the player goes right by speed every frame
                // until isFinish is set.
                if (!stopHorizontalMove)
                {
                    if (isFinish)
                    {
                        return;
                    }
                    // For example, speed 2 at 60 fps moves the player about 0.033 units per frame.
                    transform.Translate(Vector3.right * speed * Time.deltaTime);
                }

                // Within one unit of either b-point, the overlay fades in over 2 seconds, xjText
                // shows with the given number, and policeDog's routine stops. This repeats every
                // frame while in range.
                if (Vector3.Distance(transform.position, bPoint.position) < 1f)
                {
                    FightView.Instance.img.DOFade(1, 2);
                    FightView.Instance.xjText.gameObject.SetActive(true);
                    FightView.Instance.xjText.Reset(10);
                    GunBloodGameData.Instance.policeDog.StopIEnumerator();
                    // Cleared so that the next a-point can start the dog's routine again.
                    isDogRestarted = false;
                }
                if (Vector3.Distance(transform.position, bPoint1.position) < 1f)
                {
                    FightView.Instance.img.DOFade(1, 2);
                    FightView.Instance.xjText.gameObject.SetActive(true);
                    FightView.Instance.xjText.Reset(11);
                    GunBloodGameData.Instance.policeDog.StopIEnumerator();
                    isDogRestarted = false;
                }
                // Near either a-point the overlay fades out and the dog's random-time routine is
                // started again, once after each stop.
                if (Vector3.Distance(transform.position, aPoint.position) < 1f || Vector3.Distance(transform.position, aPoint1.position) < 1f)
                {
                    FightView.Instance.img.DOFade(0, 2);
                    FightView.Instance.xjText.gameObject.SetActive(false);
                    if (!isDogRestarted)
                    {
                        isDogRestarted = true;
                        StartCoroutine(GunBloodGameData.Instance.policeDog.RandomTime());
                    }
                }
                // Every 30th frame the bar tracks x against Distance. Past 0.9999 the finish text
                // shows and the overlay fades in, and WinContext is pushed only when that 2-second
                // fade completes.
                if (Time.frameCount % 30 == 0 && GameData.Instance.stageDataDictionary[currentStageId].Distance > 0)
                {
                    FightView.Instance.progress.fillAmount = transform.position.x / GameData.Instance.stageDataDictionary[currentStageId].Distance;
                    if (FightView.Instance.progress.fillAmount > 0.9999f)
                    {
                        isFinish = true;

                        FightView.Instance.xjText.gameObject.SetActive(true);
                        FightView.Instance.xjText.Reset(13);
                        FightView.Instance.img.DOFade(1, 2).OnComplete(() => {
                            Singleton<ContextManager>.Instance.Push(new WinContext());
                        }
                        );
                    }
                }
                // Tap while grounded: plays the jump sound, sets speed to 2, hides Smork and plays
                // the jump clip, then steps right and up. At 60 fps the upward step is about 1.08
                // units (65 × 1/60). ChangeAnimation ends the jump.
                if (isGround && Input.GetMouseButtonDown(0))
                {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        AudioManager.Instance.PlayTone("Jump");
                        isGround = false;
                        speed = 2;
                        StopCoroutine("CountDown");
                        SmorkObj.SetActive(false);
                        startTime = Time.time;
                        sa.loop = true;
                        sa.AnimationName = "jump";
                        transform.Translate(Time.deltaTime * Vector3.right * 2);
                        transform.Translate(Time.deltaTime * Vector3.up * 65);
                        StartCoroutine(ChangeAnimation());
                    }
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stage 1006 win sequence. It posts GAME_WIN at once and puts the policeman on sleep3. After
    /// 0.233 seconds it walks the player toward doorPoint's local x over 7 seconds and shows the
    /// toast if succesOrFail is false. One second later it fades the overlay in over 4 seconds.
    /// </summary>
    IEnumerator WinAnimation()
    {
        sa.AnimationName = "squat_player2";
        GunBloodGameData.Instance.policeman.ani.AnimationName = "sleep3";
        Singleton<XJEventManager>.Instance.PostNotification("GAME_WIN", this, System.EventArgs.Empty);
        yield return Yielders.GetWaitForSeconds(0.233f);
        sa.AnimationName = "walk2";
        transform.DOLocalMoveX(doorPoint.transform.localPosition.x, 7);
        GameObject toastPrefab = Resources.Load("View/Common/Toast") as GameObject;
        if (!FightSceneManager.Instance.succesOrFail)
        {
            Instantiate(toastPrefab, UIRoot).GetComponent<NewToast>().Init("9");
        }
        yield return Yielders.GetWaitForSeconds(1);
        FightView.Instance.img.DOFade(1, 4);
    }

    /// <summary>
    /// Jump timing: the collider shrinks to 0.1 by 0.1 for 0.567 seconds. Then the player is marked
    /// grounded, run0 resumes, the collider returns to its Init size and Smork shows again.
    /// isGround stays false until then, so Update cannot start a second jump meanwhile.
    /// </summary>
    IEnumerator ChangeAnimation()
    {
        bc2d.size = new Vector2(0.1f, 0.1f);
        yield return Yielders.GetWaitForSeconds(0.567f);
        isGround = true;
        sa.loop = true;
        sa.AnimationName = "run0";
        bc2d.size = bc2dSize;
        SmorkObj.SetActive(true);
    }

    /// <summary>
    /// Noise decay loop: every second it subtracts NoiseDecreaseRise when that is above zero,
    /// clamps noise at 0, refreshes the meter and restarts itself by name. For example, noise 3
    /// with NoiseDecreaseRise 2 becomes 1, then -1, which is clamped to 0.
    /// </summary>
    IEnumerator CountDown()
    {
        yield return Yielders.GetWaitForSeconds(1);
        if (GameData.Instance.stageDataDictionary[currentStageId].NoiseDecreaseRise > 0)
        {
            GunBloodGameData.Instance.noise -= GameData.Instance.stageDataDictionary[currentStageId].NoiseDecreaseRise;
        }
        if (GunBloodGameData.Instance.noise <= 0)
        {
            GunBloodGameData.Instance.noise = 0;
            StopCoroutine("CountDown");
        }
        FightView.Instance.noise.fillAmount = GunBloodGameData.Instance.noise / GameData.Instance.stageDataDictionary[currentStageId].Noise;
        StartCoroutine("CountDown");
    }

    /// <summary>
    /// Noise rise loop: every second it adds NoiseRateRise when that is above zero and refreshes
    /// the meter. Because it restarts itself by name, only StopCoroutine("CountUp") would end it.
    /// </summary>
    IEnumerator CountUp()
    {
        yield return Yielders.GetWaitForSeconds(1);
        if (GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise > 0)
        {
            GunBloodGameData.Instance.noise += GameData.Instance.stageDataDictionary[currentStageId].NoiseRateRise;
            FightView.Instance.noise.fillAmount = GunBloodGameData.Instance.noise / GameData.Instance.stageDataDictionary[currentStageId].Noise;
        }
        StartCoroutine("CountUp");
    }

    /// <summary>
    /// Sets isBreaking five seconds after the chapter 2 setup in Init starts it.
    /// </summary>
    IEnumerator AppearFire()
    {
        yield return Yielders.GetWaitForSeconds(5);
        isBreaking = true;
    }
}
