/*
 * Homing projectile that moves toward its target at speed units per second. On arrival it damages
 * an Enemy component and destroys itself. It also destroys itself if the target disappears.
 */
using Mirror;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private Transform target;

    private float speed = 60f;
    private float damage = 10f;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    public void SetDamage(float damage)
    {
        this.damage = damage;
    }

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(target == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 dir = target.position - transform.position;
        float distThisFrame = speed * Time.deltaTime;

        // Counts as a hit once the remaining gap fits in this frame's step, so the bullet doesn't
        // overshoot. For example, 60 × 0.02 s gives 1.2 units.
        if (dir.magnitude <= distThisFrame)
        {
            HitTarget();
            return;
        }

        transform.Translate(dir.normalized * distThisFrame, Space.World);
    }

    private void HitTarget()
    {
        TriggerEnemyHealthLoss();
        Destroy(gameObject);
    }

    [Server]
    void TriggerEnemyHealthLoss()
    {
        Enemy enemy = target.gameObject.GetComponent<Enemy>();

        // A target without an Enemy component takes no damage, but the bullet is still destroyed.
        if (enemy != null)
        {
            enemy.HandleHit(damage);
        }
    }
}
