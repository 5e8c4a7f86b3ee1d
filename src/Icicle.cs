/*
 * Lets an icicle drop on the player. Once the player is below it within sensitivity on x, the
 * icicle sets the Special and Action animator flags. Fall then moves it down at fallSpeed until it
 * hits the Hell or Ground layer, and damages its own Enemy.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class Icicle : MonoBehaviour
{
    [Tooltip("落下速度")]
    public float fallSpeed;

    [Tooltip("落下判定の感度")]
    public float sensitivity;

    Enemy enemy;

    void Start()
    {
        enemy = GetComponent<Enemy>();
        var target = GameManager.instance.player.transform;
        this.UpdateAsObservable().Where(_ => {
            var v = target.position;
            return Mathf.Abs(v.x - transform.position.x) < sensitivity;
        })
        .Where(_ => {
            var v = target.position;
            return v.y < transform.position.y; })
        .Take(1).Subscribe(_ => {
            Debug.Log("つらら 落下準備");
            var anim = GetComponent<Animator>();
            anim.SetBool("Special", true);
            anim.SetBool("Action", true);
        });
    }

    public void Fall()
    {
        Debug.Log("つらら 落下");
        // Fall uses the Enemy cached in Start, so it must run after Start.
        var stream = this.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.layer == Layers.Hell || col.gameObject.layer == Layers.Ground)
            .Take(1);
        this.UpdateAsObservable()
            .TakeUntil(stream)
            .Subscribe(__ => 
            {
                transform.Translate(Vector3.down * fallSpeed * Time.deltaTime);
            },
            () => {
                enemy.Damage(true);
            });
    }
}
