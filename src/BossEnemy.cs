/*
 * Extends Enemy with a hit count, a score, an optional treasure chest and a pool of child enemies.
 * Start builds ten inactive, non-respawning children from childPrefab, and GetChildEnemy hands out
 * one that is neither alive nor active. Each Damage stuns and blinks the sprite for one second;
 * afterwards a surviving boss recovers, while a dead one moves the chest to its spot, opens it and
 * is disabled.
 */
using UnityEngine;
using System;
using UniLinq;
using System.Collections.Generic;
using UniRx;

public class BossEnemy : Enemy
{
    [Tooltip("何回ダメージを与えると倒せるか")]
    public int life;
    [Tooltip("死亡時にばらまくアイテムを入れた宝箱。結び付けられた宝箱は非表示になる")]
    public TreasureChest treasureChest;
    [Tooltip("倒した時に得られるスコア")]
    public int score;
    [Tooltip("生成するザコ敵プレハブ")]
    public GameObject childPrefab;

    List<Coin>  coinList = new List<Coin>();
    /// <summary>
    /// CreateChildPool makes exactly this many children when childPrefab is set.
    /// </summary>
    int maxChild = 10;
    protected List<Enemy> childList = new List<Enemy>();

    /// <summary>
    /// 最大HP
    /// </summary>
    [HideInInspector]
    public int maxLife { get; private set; }

    protected override void Start()
    {
        base.Start();
        CreateChildPool();
    }

    public override void Init()
    {
        base.Init();

        // maxLife keeps the value life has at Init; Damage only decrements life afterwards.
        maxLife = life;
        if (treasureChest) {
            treasureChest.Hide();
        }

        // BossのHPバーを表示
        StatusPresenter.instance.CreateBossHpBar(this);
    }

    /// <summary>
    /// ザコ敵を必要数生成し非表示にしておく
    /// </summary>
    void CreateChildPool()
    {
        if (childPrefab == null) {
            return;
        }

        for (int i = 0; i < maxChild; i++) {
            var obj = Instantiate(childPrefab, transform.position, transform.rotation) as GameObject;
            obj.SetActive(false);
            // Children share the boss's parent instead of becoming its children.
            obj.transform.SetParent(transform.parent);
            var enemy = obj.GetComponent<Enemy>();
            enemy.respawnable = false;
            childList.Add(enemy);
        }
    }

    /// <summary>
    /// 生成済み配列から非活性のものを出力
    /// </summary>
    public Enemy GetChildEnemy()
    {
        if (!IsAlive) {
            return null;
        }

        // Free means both not alive and inactive; null when every child is in use.
        return childList.Where(e => !e.IsAlive && !e.gameObject.activeSelf)
            .FirstOrDefault();
    }

    public override void Damage(bool blinkOut = true)
    {
        if (!IsAlive) {
            return;
        }
        Debug.Log("ボス敵 ダメージ " + gameObject.name);
        life--;
        SoundManager.PlaySe(Sound.SE_BossDamage);

        /// 安全タイマーを解除
        if (safetyTimer != null) {
            safetyTimer.Dispose();
            safetyTimer = null;
            spriteRenderer.enabled = true;
        }

        // While stunned the boss sits on the Dead layer with physics frozen; a surviving boss
        // returns to EnemyForce after the blink.
        gameObject.layer = Layers.Dead;

        rigidbody2d.isKinematic = true;

        if (life <= 0) {
            Debug.Log("ボス敵 Dead");
            /// 死んだとするなら・・・
            IsAlive = false;
            // スコア加算
            Scorer.instance.AddScoreByEnemy(score, this);
        }

        /// Stun処理とバニッシュタイマー
        IsStun = true;
        // alive is the state right after this hit. Take(10) on a 0.1 s interval toggles the sprite
        // ten times over one second, an even count that leaves it as it started.
        var alive = IsAlive;
        Observable.Interval(TimeSpan.FromSeconds(0.1f))
            .Take(10)
            .Subscribe(_ => spriteRenderer.enabled = !spriteRenderer.enabled, 
            () => {
                // 生存判定ならスタン解除、そうでないなら無効化
                if (alive) {
                    IsStun = false;
                    gameObject.layer = Layers.EnemyForce;
                    rigidbody2d.isKinematic = false;
                }
                else {
                    // 宝箱表示→中身をばら撒く
                    if (treasureChest) {
                        treasureChest.transform.position = transform.position;
                        treasureChest.OpenItems();
                    }
                    Disable();
                }
            })
            .AddTo(gameObject);
    }

    /// <summary>
    /// 死亡したら初期位置に戻して復活まで待機。
    /// </summary>
    protected override void Banish()
    {
        // Moves the boss to the stage's enemy respawn point and starts a 2 s safety period.
        var tip = GameManager.instance.currentStage.GetEnemyRespawnPoint();
        transform.position = tip.position;
        StartSafety(2f);
    }

    public override void Stun(Vector3 knockback)
    {
        // ボスはノックバックを受けない
    }

    void OnDrawGizmos()
    {
        if (treasureChest) {
            Gizmos.DrawLine(transform.position, treasureChest.transform.position);
        }
    }

    public void Jump(float power)
    {
        rigidbody2d.AddForce(Vector3.up * power, ForceMode2D.Impulse);
    }

    public void HoverStart()
    {
        rigidbody2d.isKinematic = true;
    }

    public void HoverEnd()
    {
        rigidbody2d.isKinematic = false;
    }
}
