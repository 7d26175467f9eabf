/*
 * Drives a horizontal shoe picker: Init measures the scroll view, builds one pooled item per
 * shoe-type equipment entry once, and wires the arrow buttons. Every frame Update scales items by
 * their distance from the view's centre and derives the current index from the panel offset. It
 * also eases the panel toward that index's slot, fires indexChangeDelegate when the index changes
 * and shows each arrow only when there is room to scroll that way. Drags end with a delayed
 * StopMovement so the easing takes over from inertia. Init must run before the first Update, since
 * itemList and the transforms are set there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZendaRa;

public class ShoeScrollRectHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    RectTransform scrollPanelRt;
    RectTransform leftArrowRt;
    RectTransform rightArrowRt;
    [HideInInspector]
    public Action indexChangeDelegate;
    ScrollRect scrollRect;
    List<GameObject> itemList;
    /// <summary>
    /// The item count in container view.
    /// </summary>
    public int itemCountInContainer;
    /// <summary>
    /// Seconds the ScrollRect may coast after a drag ends before its movement is stopped.
    /// </summary>
    public float scrollingTime;
    /// <summary>
    /// Fraction of half the container width over which the centre scale boost fades; with 1 it
    /// fades to none exactly at the container edge.
    /// </summary>
    public float itemScaleScope;
    public float baseScale;
    public float baseRotateZ;
    float containerWidth;
    float itemEdgeSpacing;
    float itemSpacing;
    int currentIndex;
    int lastIndex;
    [HideInInspector]
    bool scrollDisable;
    float panleWidth;
    GameObject itemObj;
    bool initOnce = false;
    public int CurrentIndex
    {
        get
        {
            return currentIndex;
        }
    }
    public bool ScrollDisable
    {
        get
        {
            return scrollDisable;
        }
        set
        {
            // Disabling the ScrollRect stops dragging but leaves the arrow buttons working.
            scrollDisable = value;
            if (scrollDisable)
            {
                scrollRect.enabled = false;
            }
            else
            {
                scrollRect.enabled = true;
            }
        }
    }

    /// <summary>
    /// Safe to call repeatedly: geometry is recomputed each time, items are built only on the first
    /// call, and listeners are cleared before being added so they never stack. Call
    /// SetStartPosition first, since the final line places the panel from currentIndex.
    /// </summary>
    public void Init()
    {
        scrollPanelRt = transform.Find("mask/Panel").GetComponent<RectTransform>();
        leftArrowRt = transform.Find("left_arrow").GetComponent<RectTransform>();
        rightArrowRt = transform.Find("right_arrow").GetComponent<RectTransform>();
        scrollRect = GetComponent<ScrollRect>();

        containerWidth = scrollRect.GetComponent<RectTransform>().sizeDelta.x;
        // Example: a 600-wide container with itemCountInContainer 3 gives edge spacing 300 and
        // item spacing 200, so the first item sits at the view's centre.
        itemEdgeSpacing = containerWidth / 2f;
        itemSpacing = containerWidth / itemCountInContainer;

        if (!initOnce)
        {
            LoadObjects();
            initOnce = true;
        }

        rightArrowRt.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        leftArrowRt.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

        rightArrowRt.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            // Moving 0.8 of a spacing makes the rounded index step by one (0.8 rounds to 1), and
            // the per-frame easing covers the remaining 0.2.
            scrollPanelRt.anchoredPosition = new Vector2(scrollPanelRt.anchoredPosition.x - (itemSpacing * 0.8f), scrollPanelRt.anchoredPosition.y);
        });
        leftArrowRt.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("UI_Click");
            scrollPanelRt.anchoredPosition = new Vector2(scrollPanelRt.anchoredPosition.x + (itemSpacing * 0.8f), scrollPanelRt.anchoredPosition.y);
        });
        scrollPanelRt.anchoredPosition = new Vector2(-currentIndex * itemSpacing, scrollPanelRt.anchoredPosition.y);
    }
    // Update is called once per frame
    void Update()
    {
        SetContentStatus();
    }

    void LoadObjects()
    {
        itemList = new List<GameObject>();
        RectTransform contentRt = scrollRect.content;

        //Load By config
        List<EquipData> equipAll = GameData.Instance.equipDataList;
        List<EquipData> equipList = new List<EquipData>();
        for (int i = 0; i < equipAll.Count; i++)
        {
            if (equipAll[i].position == EquipPartType.Shoe)
            {
                equipList.Add(equipAll[i]);
            }
        }

        //当前列表的宽度
        panleWidth = (equipList.Count - 1) * itemSpacing + (2 * itemEdgeSpacing);

        // With five shoes and the numbers above the content is 4 × 200 + 600 = 1400 wide, letting
        // the last item reach the centre just as the first does.
        contentRt.sizeDelta = new Vector2(panleWidth, contentRt.sizeDelta.y);
        for (int i = 0; i < equipList.Count; i++)
        {
            itemObj = ResourceManager.Instance.GetObjectFromPool("View/HomeScene/shoe_item", true, 5, typeof(ShoeItemManager), false);

            ShoeItemManager SIM = itemObj.GetComponent<ShoeItemManager>();
            //change wearShoe icon
            itemObj.transform.Find("bgdown/profile").GetComponent<Image>().sprite = ZendaRaData.Instance.spriteCollectionConfig.uiSpriteCollectionDictionary["equip"][equipList[i].iconName[0]];
            //change size to original png
            itemObj.transform.Find("bgdown/profile").GetComponent<Image>().SetNativeSize();
            itemObj.transform.Find("name").GetComponent<Text>().text = equipList[i].name;
            itemObj.transform.SetParent(contentRt, false);
            // Item i is centred at i × itemSpacing + itemEdgeSpacing, so list index, visual slot
            // and currentIndex all follow the filtered shoe order that RefreshLock also indexes.
            itemObj.transform.localPosition = new Vector3(i * itemSpacing + itemEdgeSpacing, 20, 0);
            itemObj.transform.localScale = Vector3.one * baseScale;
            itemObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, baseRotateZ));
            SIM.Init(equipList[i].Own);
            itemList.Add(itemObj);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Lets the ScrollRect coast for scrollingTime seconds, then StopScroll halts it so the
        // snap easing settles on an item.
        Invoke("StopScroll", scrollingTime);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    void StopScroll()
    {
        scrollRect.StopMovement();
    }
    /// <summary>
    /// Sets the content status.
    /// </summary>
    void SetContentStatus()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            // The view centre in content space is the panel offset negated plus half the container
            // width.
            float distance = Mathf.Abs(itemList[i].transform.localPosition.x - (-scrollPanelRt.anchoredPosition.x + itemEdgeSpacing));
            if (distance <= itemEdgeSpacing)
            {
                // With baseScale 1 and itemScaleScope 1, an item at the centre is drawn at 2×, one
                // 150 units off at 1.5× and one at the edge at 1×.
                itemList[i].transform.localScale = Vector3.one * baseScale * (1 + Mathf.Clamp(1 - distance / (itemScaleScope * itemEdgeSpacing), 0, 1));
            }
            else
            {
                itemList[i].transform.localScale = Vector3.one * baseScale;
            }
        }
        // Since itemEdgeSpacing equals half the container width this reduces to -x / itemSpacing
        // rounded; an offset of -350 with spacing 200 gives 1.75, so index 2.
        currentIndex = Mathf.RoundToInt((-scrollPanelRt.anchoredPosition.x + containerWidth / 2f - itemEdgeSpacing) / itemSpacing);

        // The easing target is -currentIndex × itemSpacing, approached by 5 × deltaTime of the gap
        // per frame; outside the item range no easing is applied.
        if (currentIndex >= 0 && currentIndex < itemList.Count)
        {
            scrollPanelRt.anchoredPosition = Vector2.Lerp(scrollPanelRt.anchoredPosition, new Vector2(-(currentIndex * itemSpacing + itemEdgeSpacing - containerWidth / 2f), scrollPanelRt.anchoredPosition.y), Time.deltaTime * 5);
        }
        if (currentIndex != lastIndex)
        {
            // Invoked without a null check, so indexChangeDelegate must be set before the index
            // first differs from lastIndex's starting value of 0.
            indexChangeDelegate.Invoke();
        }
        lastIndex = currentIndex;

        float xPos = -scrollPanelRt.anchoredPosition.x;

        if (xPos >= (itemSpacing / 2))
        {
            leftArrowRt.gameObject.SetActive(true);
        }
        else
        {
            leftArrowRt.gameObject.SetActive(false);
        }

        // The furthest offset is panleWidth minus containerWidth (800 in the example), so the
        // right arrow hides once within half a spacing of it, at 700.
        if (xPos >= panleWidth - containerWidth - (itemSpacing / 2))
        {
            rightArrowRt.gameObject.SetActive(false);
        }
        else
        {
            rightArrowRt.gameObject.SetActive(true);
        }
    }


    public void OnItemChose()
    {
    }
    /// <summary>
    /// Sets the start position.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetStartPosition(int index)
    {
        // Only takes effect before Init, which places the panel from it; afterwards the next
        // Update recomputes currentIndex from the panel position.
        currentIndex = index;
    }

    public void RefreshLock(int index)
    {
        // The index follows the filtered shoe order built in LoadObjects; this call only ever
        // hides the lock.
        itemList[index].GetComponent<ShoeItemManager>().Init(true);
    }
}
