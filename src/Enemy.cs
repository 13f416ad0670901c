/*
 * Tracks an enemy's synced health and applies a steady poison tick. On death it removes the enemy
 * from the spawner's list for its side and pays 15 mana to the player of the same side. Spawner
 * sets the side through SetEnemyIsHome, and EnemyMovement also uses the destroy path when an enemy
 * reaches its goal.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System.Linq;
using UnityEngine.UI;

public class Enemy : NetworkBehaviour
{
    [SyncVar]
    public float health;
    [SerializeField]
    public bool isHome;
    public float maxHealth = 100f;
    private float countdown = 0.5f;
    public Image healthBar;

    public void SetEnemyIsHome(bool isHome)
    {
        this.isHome = isHome;
        if (isHome)
        {
            gameObject.tag = "homeEnemy";
        }
        else
        {
            gameObject.tag = "awayEnemy";
        }
    }

    void Update()
    {
        HandlePoison();
        // healthUI,on güncellemesi
        healthBar.fillAmount = health / maxHealth;
    }

    [Server]
    void HandlePoison()
    {
        // Every 0.5 seconds the enemy takes 2 damage, or 4 per second, so at the default 100
        // health poison alone kills it in about 25 seconds.
        if (countdown <= 0f)
        {
            countdown = 0.5f;
            HandleHit(2f);
        }
        countdown -= Time.deltaTime;
    }

    public void HandleHit(float damage)
    {
        // Already killed this frame: no second kill or payment.
        if (health <= 0)
        {
            return;
        }
        health = health - damage;
        if (health <= 0)
        {
            HandleDestroyEnemy();
        }
    }

    [Server]
    void Start()
    {
        health = maxHealth;
    }

    [Server]
    public void HandleDestroyEnemy()
    {
        NetworkServer.Destroy(gameObject);
        if (isHome)
        {
            Spawner.homeEnemies.Remove(gameObject);

        }
        else
        {
            Spawner.awayEnemies.Remove(gameObject);
        }

        Destroy(gameObject);

        // The reward goes to the first connected player whose side matches this enemy's; First
        // throws if there is no such player.
        PlayerManager player = NetworkServer.connections.Where((x) => x.Value.identity != null).Where((x) => x.Value.identity.GetComponent<PlayerManager>().isHomePlayer == isHome).First().Value.identity.GetComponent<PlayerManager>();
        player.currentMana = player.currentMana + 15;
    }

}
