// Plain stand-in for the game and its engine: players, damage components and the sentry gun.
namespace UnityEngine
{
    public class Component
    {
        // Each stand-in object is a single component, so the component of type T is the object itself.
        public T GetComponent<T>() => this is T component ? component : default;
    }
}

namespace Player
{
    public class PlayerAgent
    {
        public int PlayerSlotIndex { get; set; }
    }
}

// An enemy is a plain Dam_SyncedDamageBase.
public class Dam_SyncedDamageBase : UnityEngine.Component
{
    public float Health { get; set; } = 100f;

    public virtual void BulletDamage(float damage) => Health -= damage;
}

// Teammates and bots.
public class Dam_PlayerDamageBase : Dam_SyncedDamageBase
{
    public Player.PlayerAgent Owner { get; set; }
}

// The local player: its own BulletDamage, patched apart from the base one, so not a call to base.
public class Dam_PlayerDamageLocal : Dam_PlayerDamageBase
{
    public override void BulletDamage(float damage) => Health -= damage;
}

public class SentryGunInstance
{
    public Player.PlayerAgent Owner { get; set; }
}

public class SentryGunInstance_Firing_Bullets
{
    public SentryGunInstance m_core;
    public Dam_SyncedDamageBase Target;
    private const float Damage = 10f;
    private const int ShotgunPellets = 4;

    public void FireBullet() => Target.BulletDamage(Damage);

    public void UpdateFireShotgunSemi()
    {
        for (int i = 0; i < ShotgunPellets; i++) Target.BulletDamage(Damage);
    }
}
