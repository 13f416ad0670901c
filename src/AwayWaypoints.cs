/*
 * Collects this object's children, in hierarchy order, into a static array that away enemies
 * follow.
 */
using UnityEngine;

public class AwayWaypoints : MonoBehaviour
{
    public static Transform[] points;

    void Awake()
    {
        points = new Transform[transform.childCount];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = transform.GetChild(i);
        }
    }

}
