/*
 * Loads image bytes into a Texture2D through the native UnityEngine.ImageConversion::LoadImage
 * icall.
 */
using UnityEngine;
using System;
using HarmonyLib;
using UnhollowerBaseLib;

namespace TownOfImpostors.Shared
{
    public static class ImageLoader
    {
        internal static LoadImageDelegate loadImageCall;

        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            // Resolved on first use and cached; data becomes an Il2Cpp byte array so its native
            // pointer can be passed.
            if (loadImageCall == null) loadImageCall = IL2CPP.ResolveICall<LoadImageDelegate>("UnityEngine.ImageConversion::LoadImage");
            Il2CppStructArray<byte> array = data;
            return loadImageCall(tex.Pointer, array.Pointer, markNonReadable);
        }

        internal delegate bool LoadImageDelegate(IntPtr tex, IntPtr data, bool markNonReadable);
    }

}
