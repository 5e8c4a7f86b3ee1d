/*
 * Ties the Scorer's combo counts and score events to the UI. A combo label slides aside when its
 * count drops to zero, and otherwise shows the new count with a scale pop. Item and enemy point
 * popups come from named pools that are set up once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

public class ComboPresenter : MonoBehaviour {
  void Start()
  {
    // This is how far, in local units, a combo label is pushed aside to hide it. The item combo
    // moves right and the enemy combo moves left.
    var offset = 500;
    var itemCombo = transform.Find("ItemCombo").GetComponent<Text>();
    var itemComboNum = transform.Find("ItemCombo/Num").GetComponent<Text>();
    var enemyCombo = transform.Find("EnemyCombo").GetComponent<Text>();
    var enemyComboNum = transform.Find("EnemyCombo/Num").GetComponent<Text>();
    var enemyPointStartPos = transform.Find("EnemyPointStart");
    Vector3 originItemComboPos = itemCombo.transform.localPosition;
    Vector3 originEnemyComboPos = enemyCombo.transform.localPosition;

    // These pool names must match the GetRingBufferedObject calls in the score subscriptions
    // below.
    ObjectPool.CreateRingBuffer("ItemPoint", 1, Resources.Load("Prefabs/UI/ItemPointEffect") as GameObject);
    ObjectPool.CreateRingBuffer("EnemyPoint", 2, Resources.Load("Prefabs/UI/EnemyPointEffect") as GameObject);

    {
      // The resting scale is saved once. Each new count resets the number to this scale before
      // Go.from tweens it down from 2.5x, even if an earlier pop was cut short.
      var originScale = itemComboNum.transform.localScale;
      Scorer.instance.itemComboObservable.Subscribe(
          x => {
            if (x == 0)
            {
              var p = originItemComboPos;
              p.x += offset;
              itemCombo.transform.localPosition = p;
            }
            else
            {
              itemComboNum.text = x.ToString();
              itemCombo.transform.localPosition = originItemComboPos;
              itemComboNum.transform.localScale = originScale;
              Go.from(itemComboNum.transform,
                  0.2f,
                  new GoTweenConfig().scale(Vector3.one * 2.5f, false));
            }
          });
    }
    {
      var originScale = enemyComboNum.transform.localScale;
      Scorer.instance.enemyComboObservable.Subscribe(
          x => {
            if (x == 0)
            {
              var p = originEnemyComboPos;
              p.x -= offset;
              enemyCombo.transform.localPosition = p;
            }
            else
            {
              enemyComboNum.text = x.ToString();
              enemyCombo.transform.localPosition = originEnemyComboPos;
              enemyComboNum.transform.localScale = originScale;
              Go.from(enemyComboNum.transform,
                  0.2f,
                  new GoTweenConfig().scale(Vector3.one * 2.5f, false));
            }
          });
    }

    Scorer.instance.itemGetStream.Subscribe(x => 
        {
          var t = ObjectPool.GetRingBufferedObject("ItemPoint");
          t.transform.SetParent(this.transform, false);
          t.GetComponent<ItemPointEffect>().Init(x.position, x.baseScore, x.bonusRate);
          t.SetActive(true);
        });
    Scorer.instance.enemyScoreStream.Subscribe(x =>
        {
          var t = ObjectPool.GetRingBufferedObject("EnemyPoint");
          // SetParent keeps world space here, which can change localScale, so the prefab's scale
          // is saved and put back. The position is then set in world space from the
          // EnemyPointStart marker.
          var originScale = t.transform.localScale;
          t.transform.SetParent(this.transform);
          t.transform.localScale = originScale;
          // The suffix appears only for rates above 1. For example, base 100 at rate 3 shows
          // "100×3", and at rate 1 it shows "100".
          t.GetComponent<Text>().text = x.baseScore + (x.bonusRate <= 1 ? string.Empty : "×" + x.bonusRate);
          t.transform.position = enemyPointStartPos.position;
          t.GetComponent<EnemyPointEffect>().Init();
          t.SetActive(true);
        });
  }
}
