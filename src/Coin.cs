using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// A coin among the stage's items, on an object with Item (which scores and removes it). Once
/// readied by Init, taking it adds a coin and flies one to the coin counter.
/// </summary>
[RequireComponent(typeof(Item))]
public class Coin : MonoBehaviour
{
    private const int Value = 1;

    [Tooltip("宝箱に入っているか。入っていれば宝箱が開いた時に Init される")]
    public bool inTreasureChest;

    public void Init()
    {
        this.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.tag == "Player")
            .Take(1)
            .Subscribe(_ =>
            {
                GameManager.instance.AddCoin(Value);
                StatusPresenter.instance.CreateCoinEffect(transform.position);
            });
    }
}
