// Harmony itself is the real Lib.Harmony package; this hands HarmonyX's PatchAll(Type) overload,
// which src/ calls and Lib.Harmony lacks, on to Lib.Harmony's class processor.
using System;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
