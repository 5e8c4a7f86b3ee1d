/*
 * Adds two special actions to BossEnemy. SpecialMoveStart turns physics off and, blinking, moves
 * the boss toward the target position captured at start until within 0.5 units or stunned or dead;
 * SpecialMoveEnd then restores physics, starts a 2 s safety period and raises OnSpecialMoveEnd.
 * FireStart cancels any special move and sets the animator's Action flag; Fire raises OnFire and
 * calls FireEnd a second later, which clears the flags and raises OnFireEnd.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UniLinq;
using System;

public class BossDigdugEnemy : BossEnemy
{
    [Tooltip("目移動時のスピード")]
    public float specialMoveSpeed;

    Vector3 moveEndPos;                 // 目移動先
    bool _isSpecial;                    // 特殊行動（目移動・火を吹く）中判定
    IDisposable specialMoveDisposable;  // 目移動Updateの購読

    /// <summary>
    /// 火を吹こうとする度に呼ばれる
    /// </summary>
    public Action OnFire = () => { };

    /// <summary>
    /// 火を吹き終える度に呼ばれる
    /// </summary>
    public Action OnFireEnd = () => { };

    /// <summary>
    /// 目移動が終了する度に呼ばれる
    /// </summary>
    public Action OnSpecialMoveEnd = () => { };

    /// <summary>
    /// 特殊行動（目移動・火を吹く）中か
    /// </summary>
    public bool IsSpecial
    {
        get { return _isSpecial; }
        // Setting IsSpecial also sets the animator's Special bool, keeping the flag and the
        // animation in step.
        private set
        {
            _isSpecial = value;
            anim.SetBool("Special", value);
        }
    }

    public override void Init()
    {
        base.Init();
        IsMoving = false;
        IsSpecial = false;

        /// 物理演算を有効
        rigidbody2d.isKinematic = false;
        collider2d.isTrigger = false;
    }

    public void SpecialMoveStart()
    {
        if (IsStun || !IsAlive) {
            return;
        }
        Debug.Log("目移動 Start");
        IsMoving = true;
        IsSpecial = true;
        anim.Play("SpecialMove");

        /// 物理演算を無効
        rigidbody2d.isKinematic = true;
        collider2d.isTrigger = true;

        /// テレポート先をプレイヤーの位置に設定
        moveEndPos = target.position;

        /// 安全タイマーを解除
        if (safetyTimer != null) {
            spriteRenderer.enabled = true;
            safetyTimer.Dispose();
            safetyTimer = null;
        }
        gameObject.layer = Layers.EnemySpecialMove;

        // Stun or death ends the stream early, just as arrival within 0.5 units does; either way
        // the completion handler makes the sprite visible and calls SpecialMoveEnd(true).
        specialMoveDisposable = this.UpdateAsObservable()
            .TakeWhile(_ => !IsStun && IsAlive) // 死亡・気絶したら止める
            .Select(_ => moveEndPos - transform.position)
            .TakeWhile(v => v.magnitude > 0.5f)
            .Select(v => transform.rotation * v.normalized)
            .Subscribe(direction =>
            {
                /// Blink
                spriteRenderer.enabled = (Time.frameCount / 3) % 2 == 0;
                /// 移動
                transform.Translate(direction * specialMoveSpeed * Time.deltaTime);
            }, () => {
                spriteRenderer.enabled = true;
                SpecialMoveEnd(true);
            });
    }

    public void SpecialMoveEnd(bool onComplete = false)
    {
        Debug.Log("目移動 End");

        // 目移動でアグレッシブ終了しなかった場合はDispose
        if (!onComplete) {
            // When ended from outside (FireStart or BossFygar's fire timer) the subscription is
            // still live and is disposed here; with onComplete true it has already completed.
            specialMoveDisposable.Dispose();
        }
        specialMoveDisposable = null;
        
        // 死亡していないなら挙動再開
        if (IsAlive) {
            // If the boss died during the move, physics stays off and OnSpecialMoveEnd is not
            // raised, so no further special move gets scheduled.
            IsMoving = false;
            IsSpecial = false;

            /// 物理演算を有効
            rigidbody2d.isKinematic = false;
            collider2d.isTrigger = false;
            StartSafety(2f);
            OnSpecialMoveEnd();
        }
    }

    public void FireStart()
    {
        // 目移動中なら止める
        if (IsSpecial && IsMoving) {
            SpecialMoveEnd();
        }

        Debug.Log("火を吹くアニメーション開始");
        IsMoving = false;
        IsSpecial = true;

        /// 火を吹くアニメーション開始
        anim.SetBool("Action", true);
    }

    public void Fire()
    {
        Debug.Log("火を吹く");
        OnFire();
        // FireEnd runs one second after OnFire, clearing IsSpecial and the Action flag.
        Observable.Timer(TimeSpan.FromSeconds(1f))
            .Subscribe(_ => FireEnd())
            .AddTo(gameObject);
    }

    public void FireEnd()
    {
        Debug.Log("火を吹くアニメーション終了");
        IsSpecial = false;
        anim.SetBool("Action", false);
        OnFireEnd();
    }

    void OnDrawGizmos()
    {
        if (treasureChest) {
            Gizmos.DrawLine(transform.position, treasureChest.transform.position);
        }
        if (IsSpecial && IsMoving) {
            Gizmos.DrawLine(transform.position, moveEndPos);
        }
    }
}
