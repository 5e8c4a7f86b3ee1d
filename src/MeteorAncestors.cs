/*
 * On each enable, moves the object along its local right at speed per second. It deactivates on
 * touching a Hell-layer collider and stops moving when disabled.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class MeteorAncestors : MonoBehaviour
{
    public float speed;

    void Awake()
    {
        this.gameObject.OnEnableAsObservable()
            .Subscribe(_ => { Init(); });
    }

    /// <summary>
    /// Trigger contacts during the first 2 s after each enable are ignored, so only later contacts
    /// end the flight.
    /// </summary>
    void Init()
    {
        //2DTriggerでプレイヤーに触れたら消す
        var stream = this.OnTriggerEnter2DAsObservable()
            .SkipUntil(Observable.Timer(System.TimeSpan.FromSeconds(2)))
            .Where(col => col.gameObject.layer == Layers.Hell)
            .Take(1);
        this.UpdateAsObservable()
            .TakeUntil(stream)
            .TakeUntil(this.OnDisableAsObservable())
            .Subscribe(_ =>
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime);
            }, () => { gameObject.SetActive(false); });
    }
}
