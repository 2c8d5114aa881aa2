// Adds to the real Lib.Harmony the PatchAll(Type) form that the loader's own Harmony has.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void PatchAll(this Harmony harmony, System.Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
