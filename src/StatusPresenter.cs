using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// The game screen's status: score, high score, round and coin, the hurry-up sign, meteor warnings,
/// the boss's life bar and the flight of taken coins. Its parts are children found by name:
/// Score, HighScore, Round, Coin (Text), HurryUp, BossHpBar (Image).
/// </summary>
public class StatusPresenter : MonoBehaviour
{
    private const float HurryUpSec = 3f;
    private const float MeteorWarningSec = 1f;
    // メテオが画面の端からどれだけ外側で出現するか
    private const float MeteorEnterMargin = 1f;
    // 警告を画面の端からどれだけ内側に出すか(スクリーン座標)
    private const float WarningInset = 40f;

    public static StatusPresenter instance;

    private Text coinText;
    private GameObject hurryUp;
    private Image bossHpBar;

    void Awake()
    {
        instance = this;

        coinText = transform.Find("Coin").GetComponent<Text>();
        hurryUp = transform.Find("HurryUp").gameObject;
        hurryUp.SetActive(false);
        bossHpBar = transform.Find("BossHpBar").GetComponent<Image>();
        bossHpBar.gameObject.SetActive(false);
    }

    void Start()
    {
        Scorer.instance.ScoreObservable.SubscribeToText(transform.Find("Score").GetComponent<Text>());
        Scorer.instance.HighScoreObservable.SubscribeToText(transform.Find("HighScore").GetComponent<Text>());
        RoundManager.instance.RoundObservable.SubscribeToText(transform.Find("Round").GetComponent<Text>());
        GameManager.instance.CoinObservable.SubscribeToText(coinText);

        ObjectPool.CreateRingBuffer("CoinEffect", 5, Resources.Load("Prefabs/UI/CoinEffect") as GameObject);
    }

    public void StartHurryUp()
    {
        hurryUp.SetActive(true);
        Observable.Timer(TimeSpan.FromSeconds(HurryUpSec))
            .Subscribe(_ => hurryUp.SetActive(false))
            .AddTo(this);
    }

    /// <summary>
    /// Shows a warning at the left or right edge at the height of pos, and after MeteorWarningSec
    /// calls back with the point just outside that edge of the view, where the meteor enters.
    /// </summary>
    public void CreateMeteorWarning(Vector3 pos, bool isLeft, Action<Vector3> callback)
    {
        var warning = Instantiate(Resources.Load("Prefabs/UI/MeteorWarning")) as GameObject;
        warning.transform.SetParent(transform, false);
        var p = Camera.main.WorldToScreenPoint(new Vector3(GetViewEdgeX(isLeft), pos.y, pos.z));
        p.x += isLeft ? WarningInset : -WarningInset;
        warning.transform.position = p;

        Observable.Timer(TimeSpan.FromSeconds(MeteorWarningSec))
            .Subscribe(_ =>
            {
                Destroy(warning);
                // The view may have moved meanwhile, so the edge is taken again.
                float x = GetViewEdgeX(isLeft) + (isLeft ? -MeteorEnterMargin : MeteorEnterMargin);
                callback(new Vector3(x, pos.y, pos.z));
            })
            .AddTo(this);
    }

    /// <summary>
    /// Shows the boss's life against its maxLife until the boss is dead or gone.
    /// </summary>
    public void CreateBossHpBar(BossEnemy boss)
    {
        bossHpBar.fillAmount = (float)boss.life / boss.maxLife;
        bossHpBar.gameObject.SetActive(true);
        this.UpdateAsObservable()
            .TakeWhile(_ => boss && boss.IsAlive)
            .Subscribe(_ => bossHpBar.fillAmount = (float)boss.life / boss.maxLife,
                () => bossHpBar.gameObject.SetActive(false))
            .AddTo(this);
    }

    /// <summary>
    /// A taken coin flies from where it was to the coin counter.
    /// </summary>
    public void CreateCoinEffect(Vector3 worldPos)
    {
        var effect = ObjectPool.GetRingBufferedObject("CoinEffect");
        effect.transform.SetParent(transform, false);
        effect.GetComponent<CoinEffect>().Init(Camera.main.WorldToScreenPoint(worldPos), coinText.transform.position);
        effect.SetActive(true);
    }

    private float GetViewEdgeX(bool left)
    {
        return Camera.main.ViewportToWorldPoint(left ? Vector2.zero : Vector2.one).x;
    }
}
