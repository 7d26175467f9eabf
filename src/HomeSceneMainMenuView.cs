using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

/// <summary>
/// Equip menu: the shoe carousel starts on the worn shoe; stopping on an owned shoe wears it.
/// </summary>
public class HomeSceneMainMenuView : BaseView
{
    private ShoeScrollRectHelper shoes;
    // Shoe ids in EquipData order, the order the carousel lists them in.
    private List<string> shoeIds = new List<string>();

    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        shoes = transform.Find("shoes").GetComponent<ShoeScrollRectHelper>();
        foreach (KeyValuePair<string, EquipData> equip in GameData.Instance.equipDataDictionary)
        {
            if (equip.Value.position == EquipPartType.Shoe)
            {
                shoeIds.Add(equip.Key);
            }
        }
        //返回
        transform.Find("back").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            Singleton<ContextManager>.Instance.Pop();
        });
    }

    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        shoes.gameObject.SetActive(true);
        shoes.indexChangeDelegate = OnShoeChange;
        // A profile wearing no shoe ("-1") starts on the first one.
        shoes.SetStartPosition(Mathf.Max(0, shoeIds.IndexOf(GameData.Instance.profileList[0].EquipId[2])));
        shoes.Init();
    }

    private void OnShoeChange()
    {
        string id = shoeIds[shoes.CurrentIndex];
        if (GameData.Instance.equipDataDictionary[id].Own)
        {
            GameData.Instance.profileList[0].EquipId[2] = id;
            Singleton<XJEventManager>.Instance.PostNotification("EQUIP_SHOE", this, System.EventArgs.Empty);
        }
    }
}
