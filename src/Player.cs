/*
 * Runs a 2D platformer character. Inspector stats and a skill set are applied by Init and
 * OnStageStart, while UniRx streams set up in Start watch ground contact, ledge departure, "Hell"
 * triggers and enemy contact. MoveLeft and MoveRight only face the body and raise a flag, which
 * LateUpdate uses to move it and choose the animation. Collision behaviour is switched through the
 * GameObject layer, and layerLock keeps invincibility from being overwritten by ground or jump
 * layer changes. Damage either spends an armor charge or enters Miss and tells GameManager, and
 * each extra action spends a charge and reports cooldown progress from 0 to 1.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using UniLinq;

[RequireComponent (typeof(Animator))]
public class Player : MonoBehaviour
{
        public const int MaxLevel = 50;
        private const float ArmorDamageInvincibleSec = 2f;	// ダメージを避けた後の無敵秒数
	private const float ExtraActionJumpCooldownSec = 1f;	// 垂直切り、ボタンジャンプのクールダウン秒数
	private const float ExtraActionThrowCooldownSec = 1.7f; // 投てきのクールダウン秒数
	/// <summary>
	/// Only Idle, Ground, Jump and Miss are assigned in this class; IsAlive is just a check against
	/// Miss.
	/// </summary>
	public enum State {
		Idle = -1,
		Ground = 0,
		GroundMove = 1,
		Jump = 2,
		JumpMove = 3,
		Miss = 4
	}
        [Tooltip("名前")]
	public string name; //name複数形変数にならないように気をつける

	[Tooltip("レアリティ")]
	public PlayerRarity rarity;

	[Tooltip("値段。0の場合は購入不可")]
	public int price;

	[Tooltip("プロフィール")]
	[Multiline(5)]
	public string profile;

	[Tooltip("購入前文言")]
	[Multiline(3)]
	public string prePurchaseText;

	[Tooltip("地上移動速度")]
	public float moveSpeed;
	[Tooltip("空中移動速度")]
	public float jumpMoveSpeed;
	[Tooltip("足場がなくなったタイミングのジャンプ力")]
        public float jumpIntoPower;

	[Tooltip("スポーン時の無敵秒数")]
	public float spawnInvincibleSec;
	[Tooltip("着地時の一部無敵秒数")]
	public float groundOnInvincibleSec;
        public SkillSet skillSet;
        /// <summary>
        /// Armor blocks left. Init sets it from the first Armor skill's countParam rounded down
        /// (2.7 gives 2, no Armor skill gives 0), and each blocked hit costs one.
        /// </summary>
        private int armorRest;
        /// <summary>
        /// First skill whose IsExtraAction is true; while it is null, ExtraAction does nothing.
        /// </summary>
        private PlayerSkill extraActionSkill;

	[HideInInspector]
        public bool canMove; //動けるかどうか
	[HideInInspector]
	public bool canExtraAction; //各種アクションをできるか
	private ReactiveProperty<int> extraActionCount = new ReactiveProperty<int>(0); // 現在のアクション実行可能数
	public Subject<float> extraActionCooldownStream = new Subject<float>();		// クールダウン中ストリーム

        /// <summary>
        /// While true, SetLayer ignores calls without force. StartInvincibleTime sets it, and its
        /// completion or leaving the ground during the landing window clears it.
        /// </summary>
        private bool layerLock;

	public Transform footLeft;  // ステージ着地相手への左足側
        public Transform footRight; // ステージ着地相手への右足側
        public Transform jumpLeft;  // ステージのジャンプ契機になる位置
        public Transform jumpRight; // ステージのジャンプ契機になる位置

	private State state = State.Idle;
	private Animator anim;
	private Rigidbody2D rigidbody2d;
        private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Blink and invincibility subscription. Only one runs at a time, because StartInvincibleTime
	/// disposes the old one first.
	/// </summary>
	private IDisposable invincibleStream;
        /// <summary>
        /// Timer started on landing; it is cancelled if the player leaves the ground before it
        /// fires.
        /// </summary>
        private IDisposable groundOnStream;
	private GameObject attackObject;
        private bool walkInThisFrame; // 移動入力があったか
	private bool forceWalking; // 強制移動中か。パトカー状態
	private float forceWalkingSpeed;
	private float forceJumpWalkingSpeed;
	private IDisposable patrolCarTime;

	public static Sprite GetIconSprite(int id) {
		return Resources.Load<Sprite>("Sprite/Player/pc_icon_" + id);
	}

	public static Sprite GetHiddenSprite(int id) {
		return Resources.Load<Sprite>("Sprite/Player/pc_hide_" + id);
	}

	public int level { get; private set; }
        public IObservable<int> ExtraActionCountStream{ get{ return extraActionCount.AsObservable();} }

        private bool nowExtraAction;
        private bool checkedGroundInFrame;
        private bool _isGrounded;
	/// <summary>
	/// The probe result is cached until LateUpdate clears checkedGroundInFrame, so every read in
	/// between reuses one physics test. The player counts as grounded if either foot point overlaps
	/// GroundMask.
	/// </summary>
	public bool IsGrounded {
		get{
                        if(!checkedGroundInFrame){
                                _isGrounded = false;
                                if(Physics2D.OverlapPoint(footLeft.position, Layers.GroundMask)){
                                    _isGrounded = true;
                                }else if(Physics2D.OverlapPoint(footRight.position, Layers.GroundMask)){
                                    _isGrounded = true;
                                }
                                checkedGroundInFrame = true;
                        }
                        return _isGrounded;
	    }
	}

	public bool IsAlive {
		get{ return state != State.Miss;  }
	}

        void Awake()
        {
		layerLock = false;
		anim = GetComponent <Animator>();
                spriteRenderer = GetComponent <SpriteRenderer>();
		rigidbody2d = GetComponent <Rigidbody2D>();
        }

        void Start()
        {
		Debug.Log("Player Start()");
                // DistinctUntilChanged makes this react only to grounded/airborne transitions, not
                // to every frame.
                this.UpdateAsObservable()
		    .Select(_=>IsGrounded)
		    .DistinctUntilChanged()
                    .Subscribe((bool b)=>{
                        Debug.Log("プレイヤー接地状態: "+b);
			if(b){
				state = State.Ground;
			    GameManager.instance.currentStage.ResetTrampolineLife();
			    // After groundOnInvincibleSec the layer returns to Player unless the player has
			    // died. Until then it stays whatever it was when the player landed.
			    groundOnStream = Observable.Timer(TimeSpan.FromSeconds(groundOnInvincibleSec))
				.Subscribe(_=>{ groundOnStream = null; if(state != State.Miss) SetLayer(Layers.Player); }).AddTo(gameObject);
			}else if(groundOnStream != null){
			    // The player left the ground before the landing timer fired: cancel the timer,
			    // make the sprite visible and release the layer lock.
			    spriteRenderer.enabled = true;
                            layerLock = false;
			    groundOnStream.Dispose();
			    groundOnStream = null;
			}
                    });
		// 着地から離れたタイミング
                this.UpdateAsObservable()
			    .Select(__=>{
				    // Each frame yields whether the left and right jump probes touch ground.
				    // Buffer(2,1) after DistinctUntilChanged pairs each distinct value with the
				    // one before it. A ledge jump fires only when both probes touched and now
				    // exactly one does: (true,true) then (true,false) fires, but (true,true) then
				    // (false,false) does not.
				    return new Pair<bool,bool>(Physics2D.OverlapPoint(jumpLeft.position, Layers.GroundMask) != null,
					    Physics2D.OverlapPoint(jumpRight.position, Layers.GroundMask) != null);
                            })
		    .DistinctUntilChanged()
		    .Buffer(2,1)
		    .Where(x=>{ return x.Count == 2; })
		    .Where(x=>{ return x[0].left && x[0].right && (x[1].left ^ x[1].right); })
		    .Subscribe((_)=>{
                            rigidbody2d.AddForce(Vector2.up * jumpIntoPower);
			    state = State.Jump;
                            SetLayer(Layers.PlayerJump);
                        });
		// 画面外
                this.OnTriggerEnter2DAsObservable()
                    .Where(col => col.gameObject.tag == "Hell")
                    .Subscribe(_ => Damage());
		// 敵に当たった際
                this.OnCollisionEnter2DAsObservable()
                    .Where(col => col.gameObject.tag == "Enemy")
                    .Subscribe(col => Damage(col.gameObject.GetComponent<Enemy>()));
		// 敵に当たった際（トラップなど）
                this.OnTriggerEnter2DAsObservable()
                    .Where(col => col.gameObject.tag == "Enemy")
                    .Subscribe(col => Damage(col.gameObject.GetComponent<Enemy>()));
	}

	// アニメ再生は最後の状態で行えばいいはずなので、Animatorを持つ最後の方で行う
	void LateUpdate() {
                // Cleared here for the reads below after the move, and again at the end so the next
                // frame's first IsGrounded read tests the ground probes again.
                checkedGroundInFrame = false;
                // Forced walking moves the player with no input. The input flag is cleared only
                // when a move actually happens.
                bool trueMove = canMove && (forceWalking || walkInThisFrame);
                if(trueMove){
                    // Translate works in local space by default, so the Y flip set by MoveLeft
                    // turns positive x into leftward motion.
                    transform.Translate (GetMoveSpeed() * Time.deltaTime, 0f, 0f);
                    walkInThisFrame = false;
                }
                // During a sword or throw action the action owns the animation, so the walk and
                // idle choice is skipped.
                if(nowExtraAction) return;

		if(trueMove) {
                    // 左右移動
		    if(IsGrounded) {
			// 地上
			anim.Play("Walk");
		    } else {
			// 空中
			anim.Play("JumpMove");
		    }
                } else if(state != State.Miss) {
		    if(IsGrounded) {
			// 着地状態
			anim.Play("Idle");
		    } else {
			anim.Play("Jump");
		    }
                }
                checkedGroundInFrame = false;
	}

	/// <summary>
	/// Pushes the level to every skill. No clamp to MaxLevel is applied here.
	/// </summary>
	public void SetLevel(int level) {
		this.level = level;
                if(skillSet == null) return;
                foreach (var s in skillSet.skills) {
                        s.SetLevel(level);
                }
	}

	/// <summary>
	/// Resets per-life state and rebuilds armor, spawn invincibility and the extra action from the
	/// skill set. It uses anim and rigidbody2d, so it must run after Awake.
	/// </summary>
	public void Init() {
		state = State.Idle;
		anim.Play("Idle");
                canMove = true;
		armorRest = 0;
                if(skillSet != null) {
		    armorRest = skillSet.skills.Where(x=>x.type == SkillType.Armor).
				Select(x=>Mathf.FloorToInt(x.countParam)).
				FirstOrDefault();
		    var invSkill = skillSet.skills.Where(x=>x.type == SkillType.SpawnInvincible).FirstOrDefault();
		    // The skill's duration replaces the inspector value except in Special mode.
		    if(invSkill != null && GameContext.mode != GameMode.Special){
			    spawnInvincibleSec = invSkill.countParam;
		    }
                    
		    // 特攻垂直などのゲージ切り替え
		    extraActionSkill = skillSet.skills.Where(x=>x.IsExtraAction()).FirstOrDefault();
		    if(extraActionSkill != null){
			    extraActionCount.Value = skillSet.skills.Where(x=>x.IsExtraAction()).
					Select(x=>Mathf.FloorToInt(x.countParam)).
					FirstOrDefault();
			    canExtraAction = true;
			    if(extraActionSkill.type == SkillType.VerticalSword){
				    // The sword hitbox is a sibling of the player and copies the player's pose
				    // every frame, so it follows without being a child.
				    attackObject = Instantiate(Resources.Load("Prefabs/Gimmick/SwordHit")) as GameObject;
				    attackObject.SetActive(false);
				    attackObject.transform.SetParent(transform.parent);
				    attackObject.UpdateAsObservable()
					    .Subscribe(__=>{
						attackObject.transform.rotation = this.transform.rotation;
						attackObject.transform.position = this.transform.position;
						});
			    }else if(extraActionSkill.type == SkillType.Throw){
				    // The throw object is created inactive once here and reused for every throw;
				    // ExtraAction refuses to throw while it is still active.
				    attackObject = Instantiate(extraActionSkill.prefabParam);
				    attackObject.SetActive(false);
				    attackObject.transform.SetParent(transform.parent);
			    }
		    }
                }
		// Undoes the kinematic switch made by Damage so physics moves the body again.
		rigidbody2d.isKinematic = false;
		nowExtraAction = false;
	}

	/// <summary>
	/// Places the player at the stage start, refills extra-action charges except in Special mode,
	/// then activates the object and starts spawn invincibility.
	/// </summary>
	public void OnStageStart(Transform startTransform) {
		Debug.Log("Player OnStageStart()");
                this.transform.position = startTransform.position;
                this.transform.rotation = startTransform.rotation;
		walkInThisFrame = false;
		forceWalking = false;
                if(skillSet != null && GameContext.mode != GameMode.Special){
		    extraActionCount.Value = skillSet.skills.Where(x=>x.IsExtraAction()).
					Select(x=>Mathf.FloorToInt(x.countParam)).
					FirstOrDefault();
		    canExtraAction = true;
                }
                gameObject.SetActive(true);
		StartInvincibleTime(spawnInvincibleSec);
	}

	/// <summary>
	/// Hides the player and stops the blink subscription.
	/// </summary>
	public void OnStageClear() {
                gameObject.SetActive(false);
		if(invincibleStream != null){
			invincibleStream.Dispose();
			invincibleStream = null;
		}
	}

	/// <summary>
	/// Forces the invincible layer and locks it, then toggles the sprite every 50 ms until the
	/// timer ends (2 s gives about 40 toggles). On completion the sprite is shown, the lock
	/// released and Player or PlayerJump chosen by ground contact, unless the player is dead.
	/// </summary>
	public void StartInvincibleTime(float time){
		layerLock = true;
		SetLayer(Layers.PlayerInvincible, true);
		Debug.Log("無敵時間 Begin sec:"+time);
		// Disposing the previous subscription means its completion never runs, so only the newest
		// timer decides when invincibility ends.
		if(invincibleStream != null){
			invincibleStream.Dispose();
		}
                invincibleStream = Observable.Interval(TimeSpan.FromMilliseconds(50))
		    .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(time)))
			.Subscribe(_=>{ spriteRenderer.enabled = !spriteRenderer.enabled; },
			()=>{
			Debug.Log("無敵時間 End");
			spriteRenderer.enabled = true;
			layerLock = false;
			if(state != State.Miss){
			    SetLayer(IsGrounded?Layers.Player: Layers.PlayerJump);
			}
			invincibleStream = null;
			}).AddTo(gameObject);
	}

	// 確実に設定したい場合、force設定
	private void SetLayer(int layer, bool force = false) {
		if(layerLock && !force) return;
		gameObject.layer = layer;
	}

	public bool HasExtraAction() {
                if(skillSet == null) return false;
		foreach(var s in skillSet.skills){
			if(s.IsExtraAction()) return true;
                }
		return false;
	}

	// 該当の敵からの攻撃をアーマーで凌げるか
	private bool HasArmorAgainst(EnemyProperty prop) {
                if(skillSet == null) return false;
                foreach (var s in skillSet.skills) {
			if(s.type != SkillType.Armor) continue;
			// The enemy's property flags must include every flag in the skill's enemyPropParam.
			if((prop & s.enemyPropParam) == s.enemyPropParam) return true;
                }
		return false;
	}
	// ダメージを受けた
	public void Damage(Enemy enemy=null) {
		// Armor is used only if the enemy has every flag of some armor skill's target (All covers
		// every enemy, Fire only fire enemies) and charges are left; each block costs one charge
		// and gives ArmorDamageInvincibleSec of invincibility.
		if(enemy && HasArmorAgainst(enemy.prop) && armorRest > 0){
			armorRest -= 1;
			StartInvincibleTime(ArmorDamageInvincibleSec);
		}else{
			// Repeated hits after death are ignored. "Hell" triggers pass no enemy, so they always
			// take this path.
			if(state == State.Miss) return;
			state = State.Miss;
			canMove = false;
			canExtraAction = false;
			// Kinematic body plus the Dead layer stop further physics reactions while the Miss
			// animation plays.
			rigidbody2d.isKinematic = true;
			gameObject.layer = Layers.Dead;
			anim.Play("Miss");
			if(invincibleStream != null){
				invincibleStream.Dispose();
				invincibleStream = null;
			}
			spriteRenderer.enabled = true;
			GameManager.instance.OnPlayerDead();
		}
	}

	// 左移動
        public void MoveLeft() {
                // Flips the facing around Y, which reverses the local-space move in LateUpdate.
                transform.localRotation = new Quaternion(0, 180, 0, 0);
                // The flag lasts only until the next LateUpdate move, so input must call this
                // every frame to keep walking.
                walkInThisFrame = true;
        }

        public void MoveRight() {
                transform.localRotation = new Quaternion(0, 0, 0, 0);
                walkInThisFrame = true;
        }

        /// <summary>
        /// Movement comes back after time seconds unless the player has died in the meantime.
        /// </summary>
        public void Stun(float time) {
                canMove = false;
                this.DelayCall(time, ()=>{if(state != State.Miss) canMove = true; });
        }

	/// <summary>
	/// Patrol-car speeds replace the normal speeds, and each mode still has separate ground and air
	/// values.
	/// </summary>
	private float GetMoveSpeed() {
		if(forceWalking) {
			// パトカー状態中
			return IsGrounded? forceWalkingSpeed: forceJumpWalkingSpeed;
		}
		return IsGrounded? moveSpeed: jumpMoveSpeed;
	}

	public void ExtraAction() {
		// An action needs a charge, an extra-action skill and no cooldown in progress.
		if(extraActionCount.Value <= 0 || extraActionSkill == null || !canExtraAction) {
			return;
                }
		float cooldown = 0;
		switch (extraActionSkill.type) {
		case SkillType.ButtonJump:
			if(!IsGrounded) return;
			Debug.Log("ExtraAction: ボタンジャンプ");
			ButtonJump();
			cooldown = ExtraActionJumpCooldownSec;
			break;
		case SkillType.VerticalSword:
			if(!IsGrounded) return;
			Debug.Log("ExtraAction: 垂直斬り");
			VerticalSword();
			cooldown = ExtraActionJumpCooldownSec;
			break;
		case SkillType.Throw:
			Debug.Log("ExtraAction: 投てき");
			// Only one thrown object exists, so a new throw waits until the previous one is
			// inactive.
			if(attackObject.activeInHierarchy){
				Debug.Log("まだ投てきオブジェクトが生存中なので、次が撃てない。");
				return;
			}
			ThrowObject(extraActionSkill.waitParam);
			cooldown = ExtraActionThrowCooldownSec;
			break;
		}
                // Progress is min(1, elapsed/cooldown): a 1.7 s throw cooldown reports 0.5 after
                // 0.85 s. On completion the action is re-enabled only if the player is alive, and
                // 1 is always sent.
                extraActionCount.Value -= 1;
		canExtraAction = false;
		var start = Time.time;
		this.UpdateAsObservable()
			.TakeUntil(Observable.Timer(TimeSpan.FromSeconds(cooldown)))
			.Select(_=>Mathf.Min(1, (Time.time - start)/cooldown))
			.Subscribe((float x)=>{
				extraActionCooldownStream.OnNext(x);
			},()=>{
				if(IsAlive){
				        canExtraAction = true;
				}
				extraActionCooldownStream.OnNext(1);
			})
			.AddTo(gameObject);
        }

	// 追加行動: ボタンジャンプ
        private void ButtonJump() {
            rigidbody2d.AddForce(Vector2.up * extraActionSkill.jumpPower);
        }

	private void VerticalSword() {
                // The upward force is applied now, but the hitbox waits until the player is
                // actually airborne.
                rigidbody2d.AddForce(Vector2.up * extraActionSkill.jumpPower);
		Action start = ()=>{
			Debug.Log("垂直斬り中 Start");
			anim.Play("ExtraAction");
			nowExtraAction = true;
			attackObject.SetActive(true);
			// The sword stays active until the first frame the player is grounded again.
			this.UpdateAsObservable()
				.Where(__=>IsGrounded)
				.Take(1)
				.Subscribe(__=>{
					Debug.Log("垂直斬り中 End");
					nowExtraAction = false;
					attackObject.SetActive(false);
					});
			};
		// 着地相手から離されないように、着地以降に垂直飛びが契機を待つように
		this.UpdateAsObservable()
			.SkipUntil(this.UpdateAsObservable()
					.Where(_=>!IsGrounded))
			.Take(1)
			.Subscribe(_=>start());
	}

	// 追加行動: 投てき
	private void ThrowObject(float waitSec) {
		// After waitSec the shared throw object is placed at the player's pose and activated.
		// nowExtraAction is released 250 ms later so LateUpdate resumes animation.
		anim.Play("ExtraAction");
		nowExtraAction = true;
                Observable.Timer(TimeSpan.FromSeconds(waitSec))
			.Subscribe((long _)=>{
			attackObject.transform.position = this.transform.position;
			attackObject.transform.rotation = this.transform.rotation;
			attackObject.SetActive(true);
		        Observable.Timer(TimeSpan.FromMilliseconds(250))
				.Subscribe((long __)=>{
				nowExtraAction = false;}).AddTo(this);
			}).AddTo(this);
	}

        void OnDrawGizmos()
        {
            // Foot probes are drawn with a smaller radius than the jump probes so the two pairs
            // can be told apart in the editor.
            if (footLeft) { Gizmos.DrawWireSphere(footLeft.position, 0.06f); }
            if (footRight) { Gizmos.DrawWireSphere(footRight.position, 0.06f); }
            if (jumpLeft) { Gizmos.DrawWireSphere(jumpLeft.position, 0.07f); }
            if (jumpRight) { Gizmos.DrawWireSphere(jumpRight.position, 0.07f); }
        }

	/// <summary>
	/// Forces walking at the given speeds for sec seconds. Invincibility lasts sec+2 seconds, so
	/// protection outlasts the forced walk by 2 seconds, and a new call replaces the running walk
	/// timer.
	/// </summary>
	public void StartPatrolCar(float sec, float speed, float jumpSpeed) {
		Debug.Log("パトカー状態 Start sec:"+sec);
		forceWalking = true;
		forceWalkingSpeed = speed;
		forceJumpWalkingSpeed = jumpSpeed;
		StartInvincibleTime(sec+2); // 無敵を噛ませる
		if(patrolCarTime != null){
			patrolCarTime.Dispose();
                }
                patrolCarTime = Observable.Timer(TimeSpan.FromSeconds(sec))
		    .Subscribe((long _)=>{
			    Debug.Log("パトカー状態 End");
			    forceWalking = false;
			    patrolCarTime = null;
			    }).AddTo(gameObject);
	}

}
