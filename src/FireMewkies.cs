/*
 * Walks the enemy around a loop of trigger nodes. Each leg aims at the next node and moves forward
 * every frame until this object enters that node's trigger. Completion then sets resetRoute, and
 * the following Update starts the next leg.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class FireMewkies : MonoBehaviour
{
    public Collider2D[] nodes;

    Enemy enemy;

    int index;

    bool resetRoute;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        index = 0;

        enemy.OnInit += () => { SetRoute(); };
    }

    void SetRoute()
    {
        resetRoute = false;

        ++index;
        // The index wraps, so with three nodes it runs 1, 2, 0, 1. The first leg after init
        // targets nodes[1].
        if (index == nodes.Length) index = 0;
        enemy.target = nodes[index].transform;
        enemy.TowardTarget();

        //2DTriggerでノードに触れたら1つ先のノードを目標にする
        var stream = nodes[index].OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject == gameObject);
        this.UpdateAsObservable()
            .TakeUntil(stream)
            .Subscribe(_ => { enemy.MoveForward(); }, () =>
            {
                resetRoute = true;
            });
    }

    void Update()
    {
        if (resetRoute) SetRoute();
    }
}
