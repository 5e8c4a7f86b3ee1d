/*
 * On each enable, moves the fire along its local right at speed units per second until it touches
 * a Hell-layer collider, then deactivates it.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class FygarFire : MonoBehaviour
{
    public float speed;

    void Awake()
    {
        this.gameObject.OnEnableAsObservable()
            .Subscribe(_ => { Init(); });
    }

    void Init()
    {
        //2DTriggerでプレイヤーに触れたら消す
        var stream = this.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.layer == Layers.Hell)
            .Take(1);
        // Ending on disable stops this subscription, so the next enable's Init does not add a
        // second mover.
        this.UpdateAsObservable()
            .TakeUntil(stream)
            .TakeUntil(this.OnDisableAsObservable())
            .Subscribe(_ =>
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime);
            }, () => { gameObject.SetActive(false); });
    }
}
