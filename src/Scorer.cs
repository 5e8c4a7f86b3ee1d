/*
 * Keeps the score and high score, and applies skill multipliers and combo bonuses to item pickups
 * and enemy kills. Item points are added at once at a combo rate taken from itemComboRate. Enemy
 * points build up during a combo and are added as one sum when it ends. Each combo ends through a
 * Throttle that fires once no new count arrives for its duration. Pickups and finished enemy
 * combos are also published as ItemPoint and EnemyPoint on public subjects.
 */
using System.Linq;
using UnityEngine;
using System;
using UniRx;

public class ItemPoint
{
    public int baseScore;
    public int bonusRate;
    public Vector3 position;
}
public class EnemyPoint
{
    public int baseScore;
    public int bonusRate;
}

public class Scorer : MonoBehaviour
{
    public static Scorer instance { get; private set; }

    [Tooltip("アイテムコンボ持続秒")]
    public float itemComboDurationSec;

    [Tooltip("エネミーコンボ持続秒")]
    public float enemyComboDurationSec;

    [Tooltip("アイテムコンボによるボーナス倍率")]
    public int[] itemComboRate;

    [Tooltip("エネミーコンボの倍率上限")]
    public int enemyComboRateMax;

    private ReactiveProperty<long> score = new ReactiveProperty<long>(0);
    private ReactiveProperty<long> highScore = new ReactiveProperty<long>(0);

    private ReactiveProperty<int> itemCombo = new ReactiveProperty<int>(0);
    private ReactiveProperty<int> enemyCombo = new ReactiveProperty<int>(0);

    public Subject<ItemPoint> itemGetStream = new Subject<ItemPoint>();
    public Subject<EnemyPoint> enemyScoreStream = new Subject<EnemyPoint>();

    [NonSerialized]
    public ItemID[] effectTargetItemIds;

    [NonSerialized]
    public EnemyProperty effectTargetEnemyProp;

    [NonSerialized]
    public float effectItemScoreRate = 1.0f;

    [NonSerialized]
    public float effectEnemyScoreRate = 1.0f;

    /// <summary>
    /// Running total of adjusted enemy points plus combo bonuses, paid out and reset when the enemy
    /// combo ends.
    /// </summary>
    private int enemyBaseScore = 0;
    /// <summary>
    /// Raised by 2 for each kill with scoreTwiceEffect and clamped to 1..enemyComboRateMax at
    /// payout, so a combo without such kills pays at rate 1.
    /// </summary>
    private int enemyComboRate = 0;

    void Awake ()
    {
        instance = this;
    }

    public bool highScoreUpdated { get; private set; }

    public IObservable<long> ScoreObservable
    {
        get {
            return score.AsObservable();
        }
    }

    public IObservable<long> HighScoreObservable
    {
        get {
            return highScore.AsObservable();
        }
    }

    public IObservable<int> itemComboObservable
    {
        get {
            return itemCombo.AsObservable();
        }
    }

    public IObservable<int> enemyComboObservable
    {
        get {
            return enemyCombo.AsObservable();
        }
    }

    void Start ()
    {
        enemyComboRate = 0;
        highScoreUpdated = false;

        // コンボ持続秒数前から取得が存在しなければ、コンボが終了する
        itemComboObservable
            .Where(x => x > 0)
            .Throttle(TimeSpan.FromSeconds(itemComboDurationSec))
            .Subscribe(_ => {
                // Resetting to 0 emits 0, which the x > 0 filter drops, so the reset does not
                // restart the throttle.
                Debug.Log("アイテムコンボ End " + itemCombo.Value);
                itemCombo.Value = 0;
            });

        enemyComboObservable
            .Where(x => x > 0)
            .Throttle(TimeSpan.FromSeconds(enemyComboDurationSec))
            .Subscribe(_ => {
                Debug.Log("エネミーコンボ End " + enemyCombo.Value);
                // Three kills worth 100 each build 100 + 105 + 110 = 315; one scoreTwiceEffect
                // kill makes the rate 2, so 630 is added if enemyComboRateMax is at least 2.
                var rate = Mathf.Clamp(enemyComboRate, 1, enemyComboRateMax);
                var addScore = enemyBaseScore * rate;
                AddScore(addScore);
                enemyScoreStream.OnNext(new EnemyPoint {
                    baseScore = enemyBaseScore,
                    bonusRate = rate
                });
                enemyCombo.Value = 0;
                enemyBaseScore = 0;
                enemyComboRate = 0;
            });
    }

    public long GetScore ()
    {
        return score.Value;
    }

    public long GetHighScore ()
    {
        return highScore.Value;
    }

    public void SetHighScore (long score)
    {
        Debug.Log("high " + score);
        highScore.Value = score;
    }

    // アイテム加点のターゲット・加点率を設定する
    public void SetItemScoreRate(ItemID[] targetItems, float rate)
    {
        effectTargetItemIds = targetItems;
        effectItemScoreRate = rate;
    }

    // 特定属性の敵ターゲット・加点率を設定する
    public void SetEnemyScoreRate(EnemyProperty targetProp, float rate)
    {
        effectTargetEnemyProp = targetProp;
        effectEnemyScoreRate = rate;
    }

    public void AddScore (int value)
    {
        score.Value += value;
        // The high score follows the score upward as soon as it is passed, and highScoreUpdated
        // stays true from then on.
        if (score.Value > highScore.Value) {
            highScore.Value = score.Value;
            highScoreUpdated = true;
        }
    }
    public void AddScoreByItem (int value, ItemID id, Vector3 pos)
    {
        int baseScore = value;

        // 加点ターゲットのアイテムなら得点を調整する
        if (effectTargetItemIds != null && effectTargetItemIds.Contains(id)) {
            // Rounded up: a value of 50 at rate 1.01 gives 50.5, counted as 51.
            baseScore = Mathf.CeilToInt(value * effectItemScoreRate);
        }

        itemCombo.Value++;
        // 最終倍率はコンボレートの上限で丸める
        var rate = itemComboRate[Mathf.Min(itemCombo.Value - 1, itemComboRate.Length - 1)];
        var addScore = baseScore * rate;

        itemGetStream.OnNext(new ItemPoint {
            baseScore = baseScore,
            bonusRate = rate,
            position = pos
        });
        Debug.Log("アイテムによるスコア加算 補正後の素点:" + baseScore + ", コンボ:" + itemCombo.Value + ", 倍率:" + rate + ", 最終加算値:" + addScore);
        AddScore(addScore);
    }

    public void AddScoreByEnemy (int value, Enemy enemy)
    {
        // 倍点対象の属性なら、加点を調整する
        int baseScore = value;
        // Matches only when the enemy's prop contains every flag set in the target property.
        if ((enemy.prop & effectTargetEnemyProp) == effectTargetEnemyProp) {
            baseScore = Mathf.CeilToInt(value * effectEnemyScoreRate);
        }

        enemyBaseScore += baseScore;
        // Each kill adds 5 per earlier kill in the combo, capped at 300 once 60 kills precede it.
        enemyBaseScore += Math.Min(300, enemyCombo.Value * 5);
        enemyCombo.Value++;

        if (enemy.scoreTwiceEffect) {
            enemyComboRate += 2;
        }
        Debug.Log("敵によるスコア加算 コンボ:" + enemyCombo.Value + ", 加点(補正後):" + value + "(" + baseScore+"), 素点合計:" + enemyBaseScore + ", 倍率:" + enemyComboRate);
    }
}
