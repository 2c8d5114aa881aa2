// Does the host's part: loads the plug-in as its loader would, then lets a sentry fire at four players and an enemy.
using System;
using System.Linq;
using Player;

new SentryNoFF.Plugin().Load();

var players = new Dam_PlayerDamageBase[] { new Dam_PlayerDamageLocal(), new(), new(), new() };
for (int slot = 0; slot < players.Length; slot++) players[slot].Owner = new PlayerAgent { PlayerSlotIndex = slot };
var enemy = new Dam_SyncedDamageBase();

int ownerSlot = args.Length > 0 ? int.Parse(args[0]) : 0;
var core = new SentryGunInstance { Owner = ownerSlot >= 0 && ownerSlot < players.Length ? players[ownerSlot].Owner : null };
foreach (var target in players.Append<Dam_SyncedDamageBase>(enemy))
{
    var sentry = new SentryGunInstance_Firing_Bullets { m_core = core, Target = target };
    sentry.FireBullet();
    sentry.UpdateFireShotgunSemi();
}

// Player 0's own bullet hits player 1.
players[1].BulletDamage(10f);

foreach (var player in players) Console.WriteLine($"player {player.Owner.PlayerSlotIndex}: {player.Health}");
Console.WriteLine($"enemy: {enemy.Health}");
