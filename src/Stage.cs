/*
 * Sets up and runs one stage. Start registers the stage with RoundManager, and Init gathers tagged
 * trampolines, items, chests and coins, then starts timed streams. An item counter that RemoveItem
 * lowers calls GameManager.instance.OnStageClear when it reaches zero. Enemies queued by
 * RespawnEnemy are released by a polling interval. The meteorTimes phases drop meteors after a
 * hurry-up cue. The isCleared flag, set by OnStageClear, stops respawns and meteor drops.
 */
using UnityEngine;
using System.Collections.Generic;

using UniRx;
using UniRx.Triggers;
using System.Linq;

public class Stage : MonoBehaviour {
  private const float MeteorIntervalSecMin = 1.0f;
  /// <summary>
  /// In the last meteor phase the interval shrinks by 0.2 s per meteor, down to 1.0 s, for example
  /// 2.0 → 1.8 → … → 1.0.
  /// </summary>
  private const float MeteorIntervalDecreaseSec = 0.2f;

  private IEnumerable<Trampoline> trampolines;
  private IEnumerable<Item> items;

  /// Editor
  [HideInInspector]
  public int stageID;

  [Tooltip("ボス面かどうか。BGM切り替え用")]
  public bool isBossStage;

  [Tooltip("プレイヤー開始位置")]
  public Transform playerStartPos;
  
  [Tooltip("敵がリスポーンするまでにかかる秒数")]
  public float enemyRespawnSec;
  
  [Tooltip("敵に対するスピード倍率")]
  public float enemySpeedRate = 1f;

  [Tooltip("敵リスポーンポイント")]
  public Transform[] enemyRespawnPoints;

  [Tooltip("アイテムリスポーンポイント")]
  public Transform[] itemRespawnPoints;

  [Tooltip("メテオご先祖様の出現設定")]
  public MeteorTime[] meteorTimes;
  
  [Tooltip("ヘルプアイテム位置")]
  public Transform helpItemPos;

  // ステージクリアっぽそうか?
  public bool isCleared { get; private set; }

  private readonly ReactiveProperty<int> itemCount = new ReactiveProperty<int>();
  
  /// <summary>
  /// Holds defeated enemies with the time they were queued. Only the head is checked, so enemies
  /// come back in the order they were defeated.
  /// </summary>
  private Queue<RespawnRequest> respawnQueue = new Queue<RespawnRequest>();
  

  private float stageStartTime;
  private int meteorCount;

  void Start()
  {
    if (! helpItemPos)
    {
      Debug.LogWarning("ヘルプアイテム位置が設定されていません！");
    }
    RoundManager.instance.RegisterStage(this);
  }

  public void Init() {
    isCleared = false;
    // The tagged objects are found now, but Select and Where run again on each enumeration, so the
    // noDamage filter is re-checked whenever ResetTrampolineLife runs.
    trampolines = GameObject
      .FindGameObjectsWithTag("Trampoline")
      .Select(g => g.GetComponent<Trampoline>())
      .Where(t => !t.noDamage);

    var itemObjects = GameObject.FindGameObjectsWithTag("Item");

    Debug.Log("ステージ上のアイテム数：" + itemObjects.Count());
    itemCount.Value = itemObjects.Count();
    if (itemCount.Value == 0)
    {
      Debug.LogWarning("アイテムが配置されていません。");
    }

    // A ReactiveProperty sends its current value on subscribe, so a stage with zero items clears
    // as soon as this subscription is made.
    itemCount.AsObservable()
      .Where(x => x == 0)
      .Subscribe(_ => GameManager.instance.OnStageClear());

    var treasureChestObjects = GameObject.FindGameObjectsWithTag("TreasureChest");
    Debug.Log("ステージ上の宝箱数： " + treasureChestObjects.Count());
    var treasureChests = treasureChestObjects.Select(t => t.GetComponent<TreasureChest>());
    foreach (var tc in treasureChests)
    {
      tc.Init();
    }

    {
      // Coins inside treasure chests are skipped; the chests were set up just above.
      var coins = itemObjects
        .Select(i => i.GetComponent<Coin>())
        .Where(c => c != null)
        .Where(c => ! c.inTreasureChest);
      foreach (var coin in coins)
      {
        coin.Init();
      }
    }

    // Polls once every enemyRespawnSec and releases at most one enemy per tick, once the head has
    // waited a full period. The real delay is therefore between one and two periods. For example,
    // with 5 s, an enemy queued just after a tick comes back at the tick about 10 s later.
    Observable.Interval(System.TimeSpan.FromSeconds(enemyRespawnSec))
      .Where(_ => respawnQueue.Count > 0)
      .Where(_ => Time.time - respawnQueue.Peek().time >= enemyRespawnSec)
      .Subscribe(_ => 
          {
            // After a clear, the queue is left as it is and nothing respawns.
            if (this.isCleared) return;
            var e = respawnQueue.Dequeue().enemy;
            Debug.Log("敵のリスポーン " + e.gameObject.name + ", リスポーンキューの残り:" + respawnQueue.Count);
            var p = GetEnemyRespawnPoint();
            e.transform.position = p.position;
            e.Init();
            e.StartSafety(2f);
            e.gameObject.SetActive(true);
          })
      .AddTo(this);

    stageStartTime = Time.time;
    // meteorTimes needs at least one entry. For example, startSec 60 gives the hurry-up cue at 55
    // s; both conditions are checked when the timer fires.
    Observable.Timer(System.TimeSpan.FromSeconds(meteorTimes[0].startSec - 5.0f))
      .Where(_ => !isCleared && GameManager.instance.player.IsAlive)
      .Subscribe(_ => 
          {
            SoundManager.PlaySe(Sound.SE_HurryUp);
            SoundManager.SetBgmPitch(1.2f);
            StatusPresenter.instance.StartHurryUp();
          })
      .AddTo(this);
    Observable.Timer(System.TimeSpan.FromSeconds(meteorTimes[0].startSec))
      .Where(_ => !isCleared && GameManager.instance.player.IsAlive)
      .Subscribe(_ => StartMeteorStream(0))
      .AddTo(this);

    // The help item flag is used once here. The patrol car spawns at helpItemPos, or, if that is
    // unset, 1.5 units along its own right axis from the player start.
    if (GameContext.startWithHelpItem)
    {
      GameObject helpObj;
      if (helpItemPos)
      {
        helpObj = Instantiate(Resources.Load("Prefabs/Gimmick/PatrolCar"), helpItemPos.position, helpItemPos.rotation) as GameObject;
      }
      else
      {
        helpObj = Instantiate(Resources.Load("Prefabs/Gimmick/PatrolCar"), playerStartPos.position, playerStartPos.rotation) as GameObject;
        helpObj.transform.Translate(Vector3.right * 1.5f);
      }
      helpObj.transform.SetParent(transform);
      GameContext.startWithHelpItem = false;
    }
  }

  /// <summary>
  /// Runs one meteor phase. It drops one meteor at once, then another each time intervalSec has
  /// passed, until stage time reaches the next phase's startSec. When the phase completes, it
  /// starts phase index+1. The last phase never ends and speeds up instead.
  /// </summary>
  private void StartMeteorStream(int index)
  {
    Debug.Log("メテオご先祖様 出現ストリーム Start " + index);
    bool end = (index == meteorTimes.Length - 1);
    CreateMeteor();
    {
      // The filter and the handler share prevTime, so resetting it after each meteor restarts the
      // interval count.
      float prevTime = Time.time;
      var s = this.UpdateAsObservable()
        .Where(_ => Time.time - prevTime > meteorTimes[index].intervalSec);
      if (!end)
      {
        // The phase end is measured from stageStartTime. For example, phases at 60 s and 90 s give
        // the first phase 30 s.
        s = s.TakeWhile(_ => Time.time - stageStartTime < meteorTimes[index + 1].startSec);
      }
      s.Subscribe(
          _ => {
            CreateMeteor();
            prevTime = Time.time;
            if (end)
            {
              meteorTimes[index].intervalSec = Mathf.Max(MeteorIntervalSecMin, meteorTimes[index].intervalSec - MeteorIntervalDecreaseSec);
            }
          },
          () => {
            Debug.Log("メテオご先祖様 出現ストリーム End " + index);
            StartMeteorStream(index + 1);
          }
          )
        .AddTo(gameObject);
    }
  }

  private void CreateMeteor()
  {
    Debug.Log("メテオご先祖様 出現準備 " + (Time.time - stageStartTime).ToString("F1"));
    // The sound plays only for the first meteor of the stage.
    if (++meteorCount == 1)
    {
      SoundManager.PlaySe(Sound.SE_Meteor);
    }
    bool isLeft = MyRandom.GetBool();
    var pos = GameManager.instance.player.transform.position;
    // The meteor spawns only when the warning's callback returns a position. It is skipped if the
    // stage has cleared by then or if the pool returns null.
    StatusPresenter.instance.CreateMeteorWarning(pos, isLeft,
        p => {
          if (isCleared) return;
          // 降る方に進行方向を合わせる
          var rot = Quaternion.AngleAxis(isLeft ? 0 : 180, Vector3.up);
          var m = ObjectPool.GetBufferedObject("Meteor");
          if (m == null) return;
          m.transform.position = p;
          m.transform.rotation = rot;
          m.SetActive(true);
        });
  }

  public Transform GetPlayerStartTransform ()
  {
    return playerStartPos;
  }

  public void RemoveItem()
  {
    // When this reaches 0, the stage clears through the subscription set up in Init.
    this.itemCount.Value -= 1;
    Debug.Log("残りアイテム数: " + this.itemCount);
  }

  public void ResetTrampolineLife()
  {
    foreach(var t in trampolines)
    {
      t.ResetLife();
    }
  }

  public Transform GetEnemyRespawnPoint()
  {
    if (enemyRespawnPoints.Length == 0) Debug.LogWarning("敵リスポーンポイントが設定されていません。");
    // Random.Range with int bounds leaves out the upper bound, so every index from 0 to Length-1
    // can be picked.
    return enemyRespawnPoints.Length == 0 ? null : enemyRespawnPoints[Random.Range(0, enemyRespawnPoints.Length)];
  }

  private Transform GetItemRespawnPoint()
  {
    if (itemRespawnPoints.Length == 0) Debug.LogWarning("アイテムリスポーンポイントが設定されていません。");
    return itemRespawnPoints.Length == 0 ? null : itemRespawnPoints[Random.Range(0, itemRespawnPoints.Length)];
  }

  public void RespawnEnemy(Enemy enemy)
  {
    Debug.Log("リスポーンキューへの追加 " + enemy.gameObject.name);
    // The enemy is only queued here; the poller in Init moves it, initialises it and turns it back
    // on.
    respawnQueue.Enqueue(new RespawnRequest{time=Time.time, enemy=enemy});
  }

  public void RespawnItem(Item item)
  {
    var p = GetItemRespawnPoint();
    item.transform.position = p.position;
    // Velocity is zeroed so the item does not keep its old speed at the new point.
    item.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
  }

  public void OnStageClear()
  {
    // The respawn poller, the meteor timers and the meteor callback all read this flag.
    isCleared = true;
  }

  void OnDrawGizmos()
  {
  }
}
