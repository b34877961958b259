/*
 * Holds tuning values for a ship as a ScriptableObject asset: health, damage amounts for wave,
 * whirlpool and wrath, whirlpool forces, movement, Rigidbody settings, harpoon values and camera
 * shake settings.
 */
using UnityEngine;

[System.Serializable]
public class ShipStats : ScriptableObject
{
    [Header("Player")]
    public int health;

    [Header("Damage")]
    public int waveDamage;
    public int whirlpoolDamage;
    public int wrathDamage;
    public float whirlPoolTorqueStrength;
    public float whirlpoolRepellingStrength;

    [Header("Movement")]
    public float movementForce;
    public float rotationSpeed;

    [Header("Rigidbody")]
    public float mass;
    public float linearDrag;
    public float angularDrag;

    [Header("Shot")]
    public float harpoonDamage;
    public float harpoonForce;
    public float harpoonMaxDistance;
    [Header("Cam Shakes")]
    public float waveTime = 1;
    public float waveSpeed = 1;
    public float waveScale = 1;
    public float wrathTime = 1;
    public float wrathSpeed = 1;
    public float wrathScale = 1;
}
