using UnityEngine;

[System.Serializable]
public class Item
{
    public GameObject itemPrefab;
}

/// <summary>
/// The items that clusters spawn, by object id.
/// </summary>
public class ItemManager : MonoBehaviour
{
    [SerializeField] private Item[] items;

    public Item GetItem(int index)
    {
        return items[index];
    }
}
