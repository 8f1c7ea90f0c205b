/*
 * Keeps the player's health and turns trigger contacts into hits: trap projectiles above a speed
 * threshold, enemy weapons or projectiles, and drop splashes, which hit again on every physics
 * step of overlap. GetHit scales damage by the level multiplier and a one-in-ten triple roll,
 * plays the Hit animation and knocks the body along the hit direction, then, unless noDamage is
 * set, subtracts health and sets the Die trigger at zero or below. Destroyed contacts are trap
 * projectiles and ranged enemy attacks. GameOver only passes through to GameOverManager.
 */
using System;
using UnityEngine;

public class PlayerHit : MonoBehaviour {
    /// <summary>
    /// Still plays the hit animation and knockback; only the health change is skipped.
    /// </summary>
    [SerializeField] private bool noDamage;
    private Animator animator;
    public float health;
    /// <summary>
    /// Compared with the trap projectile's rigidbody speed, not its damage.
    /// </summary>
    [SerializeField] private float minDamageSpeed;

    private void Start() {
        animator = GetComponent<Animator>();
        // Health starts full from the player data at Start.
        health = DataManager.Instance.PlayerData.maxHealth;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("DamageProjectile")) {
            float velocity = other.GetComponent<Rigidbody>().velocity.magnitude;
            if (velocity < minDamageSpeed) {
                Debug.Log("Low speed. No damage taken.");
                return;
            }
            var damageInfo = other.GetComponent<DamageInfo>();
            HitInfo hitInfo = new HitInfo(damageInfo.damage, damageInfo.objectName, AttackerType.Trap, Vector3.zero);
            GetHit(hitInfo);
            Destroy(other.gameObject);
        }
        else if (other.CompareTag("EnemyWeapon") || other.CompareTag("EnemyProjectile")) {
            EnemyStats enemyStats = other.GetComponent<Weapon>().stats;
            // Points from the enemy object to the player, giving the knockback direction.
            Vector3 hitDirection = Utils.Direction2D(other.transform.position, transform.position);
            // The reported name follows the current view.
            var hitInfo = new HitInfo(enemyStats.damage, FlipManager.flipped ? enemyStats.flippedEnemyName : enemyStats.normalEnemyName, AttackerType.Enemy, hitDirection);
            GetHit(hitInfo);
            if (enemyStats.ranged) {
                Destroy(other.gameObject);
            }
            
        }
    }

    private void OnTriggerStay(Collider other) {
        if (other.CompareTag("DropSplash")){
            // The tag string serves as the attacker name.
            HitInfo hitInfo = new HitInfo(other.GetComponent<DropSplash>().damage, other.tag, AttackerType.Trap, Vector3.zero);
            GetHit(hitInfo);
        }
    }

    private void GetHit(HitInfo hitInfo) {
        float takenDamage = hitInfo.damage * LevelManager.EnemyDamageMultiplier();
        // Range(0, 10) on ints gives 0 to 9, so a one-in-ten triple; damage 4 at multiplier 1.5
        // gives 6, or 18 on the roll.
        takenDamage *= UnityEngine.Random.Range(0, 10) == 0 ? 3.0f : 1.0f;
        Debug.Log("Damage taken: " + takenDamage + ". From: " + hitInfo.attackerName + ".");
        GetComponent<Animator>().SetTrigger("Hit");
        // Trap hits pass a zero direction, so they give no knockback.
        GetComponent<Rigidbody>().AddForce(300 * hitInfo.hitDirection, ForceMode.Force);
        if (noDamage) return;
        health -= takenDamage;
        if (health <= 0) {
            animator.SetTrigger("Die");
        }
    }
    
    public void GameOver() {
        GameOverManager.GameOver();
    }

    private enum AttackerType{Trap, Enemy}

    private class HitInfo {
        public readonly float damage;
        public readonly String attackerName;
        public readonly AttackerType attackerType;
        public readonly Vector3 hitDirection;
        

        public HitInfo(float damage, string attackerName, AttackerType attackerType, Vector3 hitDirection) {
            this.damage = damage;
            this.attackerName = attackerName;
            this.attackerType = attackerType;
            this.hitDirection = hitDirection;
        }
    }
}
