/*
 * Collects every ShopItemDescription in the scene once and answers lookups by part type, by price
 * type or by ID. Items are sorted by their position in the hierarchy and grouped into per-type
 * lists. The instance getter and each query call CacheItems, so the cache is built on first use.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ShopItemsController : MonoBehaviour
{
    /// <summary>
    /// Orders first by the item's own sibling index, then by its parent's sibling index. For
    /// example, item 0 under parent 2 comes before item 1 under parent 0.
    /// </summary>
    private class ShopItemDescriptionComparer:System.Collections.IComparer
    {
        public int Compare(object go1, object go2)
        {
            int result=((ShopItemDescription)go1).transform.GetSiblingIndex().CompareTo(((ShopItemDescription)go2).transform.GetSiblingIndex());
            if(result==0)
            {
                result=((ShopItemDescription)go1).transform.parent.GetSiblingIndex().CompareTo(((ShopItemDescription)go2).transform.parent.GetSiblingIndex());
            }
            return result;
        }
    }
    
    ShopItemDescription[] allItems;
    private Dictionary<ShopItemDescription.PlanePartType,List<ShopItemDescription>> items=new Dictionary<ShopItemDescription.PlanePartType,List<ShopItemDescription>>();

    static ShopItemsController m_Instance=null;
    public static ShopItemsController instance
    {
        get
        { 
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<ShopItemsController>();
                // Fills the cache as soon as the instance is first found.
                m_Instance.CacheItems();
            }
            return m_Instance;
        }
    }

    private void CacheItems()
    {
        // Runs only once; items added to the scene later are not picked up.
        if(allItems==null)
        {
            allItems=FindObjectsOfType<ShopItemDescription>();
            System.Array.Sort(allItems,new ShopItemsController.ShopItemDescriptionComparer());
            for(int i=0;i<allItems.Length;i++)
            {
                if(!items.ContainsKey(allItems[i].type))
                {
                    items.Add(allItems[i].type,new List<ShopItemDescription>());
                }
                // Each list keeps the sorted order, because items are added in allItems order.
                items[allItems[i].type].Add(allItems[i]);
            }
        }
    }

    public ShopItemDescription[] GetItemsOfType(ShopItemDescription.PlanePartType type)
    {
        CacheItems();
        if(items.ContainsKey(type))
        {
            // Returns a copy, so callers can change it without touching the cache.
            return items[type].ToArray();
        }
        else
        {
            return new ShopItemDescription[0];
        }
    }

    public ShopItemDescription[] GetAllItems(bool onlyCoins)
    {
        CacheItems();
        if (!onlyCoins) {
            // Returns the cached array itself, not a copy.
            return allItems;
        } else {
            List<ShopItemDescription> list = new List< ShopItemDescription >(allItems);
            return list.Where(item => item.priceType == ShopItemDescription.PlanePartPriceType.Coins).ToArray();
        }
    }

    public ShopItemDescription GetItemById(string id)
    {
        CacheItems();
        for (int i = 0; i < allItems.Length; i++) {
            // The first match in sorted order wins; null is returned when no item has this ID.
            if(allItems[i].titleId==id)
            {
                return allItems[i];
            }
        }
        return null;
    }

}
