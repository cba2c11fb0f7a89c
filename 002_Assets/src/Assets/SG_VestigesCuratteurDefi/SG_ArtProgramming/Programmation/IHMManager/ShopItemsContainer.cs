/*
 * Inspector-filled group of shop item views and their parent transform, tagged with a purchase
 * type and a special flag.
 */
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit.InApp;

public class ShopItemsContainer : MonoBehaviour
{
    [SerializeField]
    public IapType iapType = IapType.Unknown;
    [SerializeField]
    public bool isSpecial = false;
    [SerializeField]
    public List<SGShopItemView> items;
    [SerializeField]
    public Transform containerItems = null;
}
