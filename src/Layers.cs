/*
 * Resolves layer names to Unity layer indices once, in a static constructor that runs before any
 * of these fields is first read, so other code can compare layers without repeating string
 * lookups.
 */
using UnityEngine;

public class Layers{
	public static int Hell;
	public static int Ground;
	public static int Dead;
	public static int Player;
	public static int PlayerJump;
	public static int PlayerInvincible;
	public static int PlayerAttack;
	public static int Enemy;
	public static int EnemyForce;
	public static int EnemyStun;
	public static int EnemyAttack;
	public static int EnemySpecialMove;
	public static int EnemySafety;
	public static int BarrelRolling;

	/// <summary>
	/// Unlike the plain indices above, this is a bit mask (bit n set for layer n), the form physics
	/// queries take.
	/// </summary>
	public static LayerMask GroundMask;

	static Layers () {
		// NameToLayer returns -1 when no layer has the given name, so a misspelled or missing
		// layer shows up here as -1.
		Hell = LayerMask.NameToLayer ("Hell");
		Ground = LayerMask.NameToLayer ("Ground");
		Dead = LayerMask.NameToLayer ("Dead");
		Player = LayerMask.NameToLayer ("Player");
		PlayerJump = LayerMask.NameToLayer ("Player_Jump");
		PlayerInvincible = LayerMask.NameToLayer ("Player_Invincible");
		PlayerAttack = LayerMask.NameToLayer ("Player_Attack");
		Enemy = LayerMask.NameToLayer ("Enemy");
		EnemyForce = LayerMask.NameToLayer ("Enemy_Force");
		EnemyStun = LayerMask.NameToLayer ("Enemy_Stun");
		EnemyAttack = LayerMask.NameToLayer ("Enemy_Attack");
		EnemySpecialMove = LayerMask.NameToLayer ("Enemy_SP_Move");
		EnemySafety = LayerMask.NameToLayer ("Enemy_Safety");
		BarrelRolling = LayerMask.NameToLayer ("Barrel_Rolling");

		GroundMask = LayerMask.GetMask ("Ground");
	}
}
