using UnityEngine;

/// <summary>
/// Bounces the player up. Each bounce costs a life unless noDamage; with none left the trampoline
/// gives way and the player falls through. The life comes back when the player lands on ground
/// (Stage.ResetTrampolineLife).
/// </summary>
public class Trampoline : MonoBehaviour
{
    private const int MaxLife = 4;
    private const float BounceSpeed = 10f;

    [Tooltip("跳ねてもライフが減らないか")]
    public bool noDamage;

    private int life = MaxLife;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag != "Player")
        {
            return;
        }

        if (!noDamage)
        {
            if (life <= 0)
            {
                // 破れる
                gameObject.SetActive(false);
                return;
            }
            life--;
        }
        col.GetComponent<Rigidbody2D>().velocity = Vector2.up * BounceSpeed;
    }

    public void ResetLife()
    {
        life = MaxLife;
    }
}
