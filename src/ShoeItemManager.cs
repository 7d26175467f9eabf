/*
 * Shows a shoe item's lock marker under bgdown/lock, hiding it when Init receives true and showing
 * it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;

public class ShoeItemManager : PoolObject
{
    GameObject lockMark;
    public void Init(bool unlock)
    {
        lockMark = transform.Find("bgdown/lock").gameObject;
        if (unlock)
        {
            lockMark.SetActive(false);
        }
        else
        {
            lockMark.SetActive(true);
        }
    }
}
