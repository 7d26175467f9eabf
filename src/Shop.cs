/*
 * Defines the context that names the shop prefab and the view that fills it. InitOnce reads the
 * first six recharge entries from game data. It writes each entry's diamond count as an "x" label
 * into a box and binds that box's purchase button to the matching in-app product. It then shows
 * either a text title or an image title, depending on language, and wires the close button to pop
 * the view. OnExit destroys the view object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZendaRa;
using DG.Tweening;

public class BuyCoinContext : BaseContext {
	public BuyCoinContext():base (new UIType ("View/HomeScene/Shop"))
	{}
}
public class BuyCoinView : BaseView {

    private ButtonIap buttonIap;
    private ButtonIap buttonIap1;
    private ButtonIap buttonIap2;
    private ButtonIap buttonIap3;
    private ButtonIap buttonIap4;
    private ButtonIap buttonIap5;
    private Button close;
    private Text goldCount1;
    private Text goldCount2;
    private Text goldCount3;
    private Text goldCount4;
    private Text goldCount5;
    private Text goldCount6;

    private Text title;

    private GameObject titleImg;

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


    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        // The list needs at least six entries; with fewer, the indexing below throws an
        // out-of-range exception.
        List<RechargeData> rechargeData = GameData.Instance.rechargeDataList;
        // Boxes are not filled in name order: entries 3, 4 and 5 go to "box1 (5)", "box1 (4)" and
        // "box1 (3)". The button lookups below use the same mapping, so each box's count label and
        // purchase button describe the same entry.
        goldCount1 = transform.Find("box1/Text").GetComponent<Text>();
        goldCount2 = transform.Find("box1 (1)/Text").GetComponent<Text>();
        goldCount3 = transform.Find("box1 (2)/Text").GetComponent<Text>();
        goldCount4 = transform.Find("box1 (5)/Text").GetComponent<Text>();
        goldCount5 = transform.Find("box1 (4)/Text").GetComponent<Text>();
        goldCount6 = transform.Find("box1 (3)/Text").GetComponent<Text>();
        goldCount1.text = "x"+rechargeData[0].diamondCount.ToString();
        goldCount2.text = "x" + rechargeData[1].diamondCount.ToString();
        goldCount3.text = "x" + rechargeData[2].diamondCount.ToString();
        goldCount4.text = "x" + rechargeData[3].diamondCount.ToString();
        goldCount5.text = "x" + rechargeData[4].diamondCount.ToString();
        goldCount6.text = "x" + rechargeData[5].diamondCount.ToString();

        buttonIap = transform.Find("box1/Button").GetComponent<ButtonIap>();
        buttonIap1 = transform.Find("box1 (1)/Button").GetComponent<ButtonIap>();
        buttonIap2 = transform.Find("box1 (2)/Button").GetComponent<ButtonIap>();
        buttonIap3 = transform.Find("box1 (5)/Button").GetComponent<ButtonIap>();
        buttonIap4 = transform.Find("box1 (4)/Button").GetComponent<ButtonIap>();
        buttonIap5 = transform.Find("box1 (3)/Button").GetComponent<ButtonIap>();

        // Each rechargeId must be a key in the product dictionary, or the lookup throws
        // KeyNotFoundException.
        buttonIap.Init(GameData.Instance.iapProductDictionary[rechargeData[0].rechargeId]);
        buttonIap1.Init(GameData.Instance.iapProductDictionary[rechargeData[1].rechargeId]);
        buttonIap2.Init(GameData.Instance.iapProductDictionary[rechargeData[2].rechargeId]);
        buttonIap3.Init(GameData.Instance.iapProductDictionary[rechargeData[3].rechargeId]);
        buttonIap4.Init(GameData.Instance.iapProductDictionary[rechargeData[4].rechargeId]);
        buttonIap5.Init(GameData.Instance.iapProductDictionary[rechargeData[5].rechargeId]);
        close = transform.Find("Shop/Button_close").GetComponent<Button>();
        titleImg = transform.Find("Shop/box_title/Image").gameObject;
        title = transform.Find("Shop/box_title/Text").GetComponent<Text>();
        // Chinese shows the text title and hides the image; every other language shows the image
        // and hides the text.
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
        // The text is assigned for every language, even when the text title is hidden.
        title.text = LTLocalization.GetText("7");
        close.onClick.AddListener(()=> {

            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
        

    }

}
