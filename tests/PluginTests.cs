using Player;
using SentryNoFF;
using Xunit;

// One class: the patches and the plug-in's state belong to the whole process.
public class PluginTests
{
    /// <summary>
    /// A static constructor runs once, before the class's first test uses it, so Load runs only
    /// once.
    /// </summary>
    static PluginTests() => new Plugin().Load();

    static T PlayerIn<T>(int slot) where T : Dam_PlayerDamageBase, new() =>
        new() { Owner = new PlayerAgent { PlayerSlotIndex = slot } };

    static SentryGunInstance_Firing_Bullets Sentry(PlayerAgent owner, Dam_SyncedDamageBase target) =>
        new() { m_core = new SentryGunInstance { Owner = owner }, Target = target };

    [Fact]
    public void SentrySparesEveryPlayerButHurtsEnemies()
    {
        var local = PlayerIn<Dam_PlayerDamageLocal>(0);
        var mate = PlayerIn<Dam_PlayerDamageBase>(1);
        var enemy = new Dam_SyncedDamageBase();

        Sentry(mate.Owner, local).FireBullet();
        Sentry(mate.Owner, mate).UpdateFireShotgunSemi();
        Sentry(mate.Owner, enemy).FireBullet();

        Assert.Equal(100f, local.Health);
        Assert.Equal(100f, mate.Health);
        Assert.True(enemy.Health < 100f);
    }

    [Fact]
    public void OtherBulletsHurtPlayersOnceTheSentryHasFired()
    {
        var local = PlayerIn<Dam_PlayerDamageLocal>(0);
        var mate = PlayerIn<Dam_PlayerDamageBase>(1);

        // Each manual 10-point hit follows a sentry shot, so a result of 100 - 10 = 90 shows that
        // the immunity does not carry over to bullets after the sentry has fired.
        Sentry(mate.Owner, local).FireBullet();
        local.BulletDamage(10f);
        Sentry(mate.Owner, mate).UpdateFireShotgunSemi();
        mate.BulletDamage(10f);

        Assert.Equal(90f, local.Health);
        Assert.Equal(90f, mate.Health);
    }

    [Fact]
    public void OnlyOwnSentrySparesOnlyTheOwner()
    {
        var local = PlayerIn<Dam_PlayerDamageLocal>(0);
        var owner = PlayerIn<Dam_PlayerDamageBase>(1);
        var mate = PlayerIn<Dam_PlayerDamageBase>(2);
        var spared = PlayerIn<Dam_PlayerDamageBase>(3);
        Plugin.OnlyImmuneOwnSentry.Value = true;
        try
        {
            Sentry(owner.Owner, owner).UpdateFireShotgunSemi();
            Sentry(owner.Owner, local).FireBullet();
            Sentry(owner.Owner, mate).FireBullet();
            Sentry(null, spared).FireBullet();
        }
        finally
        {
            Plugin.OnlyImmuneOwnSentry.Value = false;
        }

        Assert.Equal(100f, owner.Health);
        Assert.True(local.Health < 100f);
        Assert.True(mate.Health < 100f);
        Assert.Equal(100f, spared.Health);
    }
}
