using UnityEngine;
using System;
using HarmonyLib;
using UnhollowerBaseLib;

namespace TownOfImpostors.Shared
{
    public static class TokenizerInitializer
    {
        internal static StrategyInitializerConsumer strategyInitializer;

        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (strategyInitializer == null) strategyInitializer = IL2CPP.ResolveICall<StrategyInitializerConsumer>("UnityEngine.ImageConversion::LoadImage");
            Il2CppStructArray<byte> array = data;
            return strategyInitializer(tex.Pointer, array.Pointer, markNonReadable);
        }

        internal delegate bool StrategyInitializerConsumer(IntPtr tex, IntPtr data, bool markNonReadable);
    }

}
