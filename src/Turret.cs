/*
 * Faster, weaker unit that also swings its pivot toward the target each frame.
 */
using Mirror;
using UnityEngine;

public class Turret : BaseUnit
{
    public float rotationSpeed = 10f;
    public Transform rotatePivot;

    [Server]
    public override void Start()
    {
        // Three shots per second gives a 0.333 s gap between shots.
        attackRate = 3f;
        attackDamage = 2.4f;
        base.Start();
    }

    [Server]
    public override void Update()
    {
        base.Update();

        if (target == null) return;

        Quaternion lookRotation = Quaternion.LookRotation(target.position - transform.position);

        Vector3 rotation = Quaternion.Lerp(rotatePivot.rotation, lookRotation, Time.deltaTime * rotationSpeed).eulerAngles;

        // Keeps only the yaw, so the pivot turns horizontally.
        rotatePivot.rotation = Quaternion.Euler(0f, rotation.y, 0f);
    }
}
