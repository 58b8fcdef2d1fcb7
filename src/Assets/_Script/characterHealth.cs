/*
 * Health starts at 100; addDamage subtracts with no lower bound.
 */
using UnityEngine;

public class characterHealth : MonoBehaviour
{
    public float health = 100f;

    public void addDamage(float damage)
    {
        health -= damage;
    }
}
