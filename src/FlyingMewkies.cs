/*
 * Keeps a balloon-carried enemy hanging until the player comes close. The walking Mewkies
 * behaviour stays disabled meanwhile. Once the distance to the enemy's target drops below the
 * threshold, the balloon is broken, Mewkies is enabled and this component switches itself off.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[RequireComponent(typeof(Mewkies))]
public class FlyingMewkies : MonoBehaviour
{
    Balloon balloon;

    [Tooltip("この距離内にプレイヤーが近づくとバルーンを割る")]
    public float distance;

    Mewkies mewkies;

    void Awake()
    {
        if (transform.parent.GetComponent<BalloonBody>() == null)
        {
            Debug.LogWarning("バルーンミューキーズがバルーンの下に置かれていません。");
            return;
        }
        // The parent must hold BalloonBody, and the grandparent holds the Balloon that gets
        // broken.
        balloon = transform.parent.parent.GetComponent<Balloon>();
        mewkies = GetComponent<Mewkies>();
        mewkies.enabled = false;

        GetComponent<Enemy>().OnInit += () =>
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
        };
    }

    void Start()
    {
        var enemy = GetComponent<Enemy>();
        this.UpdateAsObservable()
            .Select(_ => (transform.position - enemy.target.position).magnitude)
            .Where(x => x < distance)
            .Take(1)
            .Subscribe(x =>
            {
                balloon.Break();
                mewkies.enabled = true;
                this.enabled = false;
            });
    }
}
