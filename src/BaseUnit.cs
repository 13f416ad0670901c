/*
 * Runs a unit on the server that looks for enemies by tag and fires homing bullets at the first
 * one it finds. Start picks the tag from the owning player's home or away flag, and then a target
 * scan repeats every half second. Update fires on a countdown only while a target exists. Each
 * shot creates a server bullet and then, through a client RPC, a matching bullet on each client
 * with the same target and damage.
 */
using Mirror;
using UnityEngine;

public class BaseUnit : NetworkBehaviour
{
    [SyncVar] public Transform target;
    public string enemyTag = "";
    public GameObject attackPrefab;
    public Transform attackPoint;

    public float attackRate = 1f;
    public float attackDamage = 5f;
    private float attackCountdown = 0f;

    [Server]
    public virtual void Start()
    {
        enemyTag = connectionToClient.identity.GetComponent<PlayerManager>().isHomePlayer ? "homeEnemy" : "awayEnemy";
        InvokeRepeating("UpdateTarget", 0f, 0.5f);
    }

    [Server]
    void UpdateTarget()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(enemyTag);
        // Takes the first tagged object found, not the nearest. A null result makes Update stop
        // firing.
        target = enemies.Length == 0 ? null : enemies[0].transform;
    }

    [Server]
    public virtual void Update()
    {
        if (target == null) return;

        if (attackCountdown <= 0f)
        {
            Attack();
            // Since the countdown starts at 0, the first shot fires on the first frame a target
            // exists. Attack rate 1 then gives a 1 s gap.
            attackCountdown = 1f / attackRate;
        }

        attackCountdown -= Time.deltaTime;
    }

    [Server]
    void Attack()
    {
        GameObject bulletGO = Instantiate(attackPrefab, attackPoint.position, attackPoint.rotation);
        Bullet bullet = bulletGO.GetComponent<Bullet>();

        if (bulletGO != null)
        {
            bullet.SetTarget(this.target);
            bullet.SetDamage(this.attackDamage);
        }

        // Called on the server, this runs on each client, so clients build their own bullet
        // copies.
        SpawnBullet();
    }

    [ClientRpc]
    void SpawnBullet()
    {
        GameObject bulletGO = Instantiate(attackPrefab, attackPoint.position, attackPoint.rotation);
        Bullet bullet = bulletGO.GetComponent<Bullet>();

        if (bulletGO != null)
        {
            bullet.SetTarget(this.target);
            bullet.SetDamage(this.attackDamage);
        }
    }
}
