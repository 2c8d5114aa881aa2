/*
 * Stops bullets fired by sentry guns from damaging players, either for the whole team or only for
 * the sentry's owner, depending on a config switch. Prefix and postfix patches on the two sentry
 * firing methods raise a shared static flag and record the sentry's owner for the length of each
 * call. Prefixes on the local and synced BulletDamage methods read that state through
 * ShouldBlockDamage and skip the original damage when it says so. Damage is blocked only if
 * BulletDamage runs inside a firing call, between its prefix and postfix.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using HarmonyLib;
using Player;
using BepInEx.Configuration;

namespace SentryNoFF
{
    [BepInPlugin("Dravevex_SentryNoFF", "Sentry No Friendly Fire", "1.0.0")]
    public class Plugin : BasePlugin
    {
        /// <summary>
        /// Set in Load so the static patch classes can log; it stays null until Load runs.
        /// </summary>
        internal static ManualLogSource Logger;
        
	// 声明配置项变量
        internal static ConfigEntry<bool> OnlyImmuneOwnSentry;

        public override void Load()
        {
            Logger = base.Log;
            // 初始化配置项：默认为 false
            OnlyImmuneOwnSentry = Config.Bind(
                "Settings",    // 配置分类
                "OnlyImmuneOwnSentry", // 配置项名称
                false,         // 默认值：免疫全队
                "设为 true = 只免疫自己放的炮台；设为 false = 免疫全场所有人的炮台" // 配置文件中的说明注释
            );
            // Uses the same id string as the plugin GUID.
            var harmony = new Harmony("Dravevex_SentryNoFF");

            System.Type[] patches = new System.Type[]
            {
                typeof(Patch_Sentry_FireBullet),
                typeof(Patch_Sentry_Shotgun),
                typeof(Patch_LocalPlayer_BulletDamage),
                typeof(Patch_Synced_BulletDamage)
            };

            foreach (var type in patches)
            {
                // Each patch class gets its own try, so one failed patch is logged and the
                // remaining ones are still applied.
                try
                {
                    harmony.PatchAll(type);
                    Log.LogInfo($"[SentryNoFF] 补丁成功: {type.Name}");
                }
                catch (System.Exception ex)
                {
                    Log.LogError($"[SentryNoFF] 补丁失败: {type.Name}\n{ex}");
                }
            }
        }
    }

    // --- 状态管理 ---
    internal static class SentryFFState
    {
        /// <summary>
        /// True only between a firing prefix and its postfix, and shared by every sentry, because
        /// all the fields are static.
        /// </summary>
        public static bool SentryFiring = false;
        // 记录当前炮台的物主
        public static PlayerAgent CurrentSentryOwner = null;

        // 核心白名单判断逻辑
        public static bool ShouldBlockDamage(PlayerAgent hitPlayer)
        {
            // Outside a sentry shot, damage is always let through.
            if (!SentryFiring) return false; // 如果不是炮台的子弹，当然不管
            
            // 如果开启了只免疫自己，且当前炮台物主存在，且被打的人存在
            if (Plugin.OnlyImmuneOwnSentry.Value && CurrentSentryOwner != null && hitPlayer != null)
            {
                // 比较受害者的槽位索引(0~3)和物主的槽位索引
                return CurrentSentryOwner.PlayerSlotIndex == hitPlayer.PlayerSlotIndex;
            }
            
            // 如果没开开关，或者是其他情况，默认免疫全队
            return true;
        }
    }

    // --- 补丁 1 & 2：炮台开火 ---
    [HarmonyPatch(typeof(SentryGunInstance_Firing_Bullets), "FireBullet")]
    internal static class Patch_Sentry_FireBullet
    {
        /// <summary>
        /// If m_core is null, the owner is recorded as null, and ShouldBlockDamage then blocks the
        /// hit for every player even in own-only mode.
        /// </summary>
        static void Prefix(SentryGunInstance_Firing_Bullets __instance)
        {
            SentryFFState.SentryFiring = true;
            // 记录这个炮台是谁放的
            SentryFFState.CurrentSentryOwner = __instance.m_core?.Owner; 
        }
        static void Postfix()
        {
            // Resetting after each call keeps later non-sentry bullets from being blocked.
            SentryFFState.SentryFiring = false;
            SentryFFState.CurrentSentryOwner = null; // 打完一枪就清空
        }
    }

    /// <summary>
    /// Same bracketing as FireBullet, applied to the semi-automatic shotgun update path.
    /// </summary>
    [HarmonyPatch(typeof(SentryGunInstance_Firing_Bullets), "UpdateFireShotgunSemi")]
    internal static class Patch_Sentry_Shotgun
    {
        static void Prefix(SentryGunInstance_Firing_Bullets __instance)
        {
            SentryFFState.SentryFiring = true;
            SentryFFState.CurrentSentryOwner = __instance.m_core?.Owner;
        }
        static void Postfix()
        {
            SentryFFState.SentryFiring = false;
            SentryFFState.CurrentSentryOwner = null;
        }
    }

    // --- 补丁 3：本地玩家受伤处理 ---
    [HarmonyPatch(typeof(Dam_PlayerDamageLocal), nameof(Dam_PlayerDamageLocal.BulletDamage))]
    internal static class Patch_LocalPlayer_BulletDamage
    {
        static bool Prefix(Dam_PlayerDamageLocal __instance)
        {
            // __instance.Owner 就可以直接读到被打的玩家了
            if (SentryFFState.ShouldBlockDamage(__instance.Owner))
            {
                Plugin.Logger.LogInfo("[SentryNoFF] 成功免疫了一次对【自己】的炮台伤害！");
                // Returning false skips the original BulletDamage, so no damage is applied.
                return false; 
            }
            return true;
        }
    }

    // --- 补丁 4：同步玩家及 Bot 受伤处理 ---
    [HarmonyPatch(typeof(Dam_SyncedDamageBase), nameof(Dam_SyncedDamageBase.BulletDamage))]
    internal static class Patch_Synced_BulletDamage
    {

        static bool Prefix(Dam_SyncedDamageBase __instance)
        {
            // Returns early so the component lookup below only runs during sentry fire.
            if (!SentryFFState.SentryFiring) return true; // 如果炮台没开火，放行

            // 通过组件直接获取这个同步血包的主人
            var damBase = __instance.GetComponent<Dam_PlayerDamageBase>();
            // A target without a Dam_PlayerDamageBase component takes the damage unchanged.
            if (damBase != null)
            {
                // 检查当前炮台是不是自己打的，目标是不是自己
                if (SentryFFState.ShouldBlockDamage(damBase.Owner))
                {
                    Plugin.Logger.LogInfo("[SentryNoFF] 成功免疫了一次对【队友/Bot】的炮台伤害！");
                    return false;
                }
            }
            // Example: in own-only mode with an owner in slot 1 and a target in slot 2,
            // ShouldBlockDamage returns false, so the hit lands.
            return true;
        }
    }
}
