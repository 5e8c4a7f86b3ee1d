using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chest whose children are the items inside it. Init hides them at stage start (they still
/// count in the stage's items); OpenItems shows the chest where it stands and scatters them out to
/// be collected.
/// </summary>
public class TreasureChest : MonoBehaviour
{
    // ばら撒く勢い
    private const float ScatterSpeed = 4f;

    private List<Transform> items;

    public void Init()
    {
        items = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var item = transform.GetChild(i);
            item.gameObject.SetActive(false);
            items.Add(item);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OpenItems()
    {
        gameObject.SetActive(true);
        foreach (var item in items)
        {
            // 宝箱から出してステージのアイテムにする
            item.SetParent(transform.parent);
            item.position = transform.position;
            item.gameObject.SetActive(true);
            item.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-1f, 1f), 1f) * ScatterSpeed;
            var coin = item.GetComponent<Coin>();
            if (coin != null)
            {
                coin.Init();
            }
        }
    }
}
