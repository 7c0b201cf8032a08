// Stand-in for the IL2CPP interop layer (UnhollowerBaseLib and the Il2CppSystem class library):
// here every IL2CPP type is its managed twin, arrays and lists wrap managed ones, delegates
// convert from System delegates, and native pointers are handles into a managed table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnhollowerBaseLib
{
    public class Il2CppObjectBase
    {
        private static readonly Dictionary<IntPtr, object> s_Objects = new Dictionary<IntPtr, object>();
        private static long s_Next = 1;
        private IntPtr m_Pointer;

        // A handle that IL2CPP.ResolveICall's delegates turn back into this object.
        public IntPtr Pointer
        {
            get
            {
                // Unlike UnhollowerBaseLib, where this is the native object's address, the pointer
                // is a counter value made on first read and kept in a static table that holds the
                // object for good.
                if (m_Pointer == IntPtr.Zero)
                {
                    m_Pointer = new IntPtr(s_Next++);
                    s_Objects[m_Pointer] = this;
                }
                return m_Pointer;
            }
        }
        internal static object FromPointer(IntPtr pointer) => s_Objects.TryGetValue(pointer, out object o) ? o : null;

        /// <summary>
        /// A plain CLR cast that returns this same object and throws InvalidCastException on a
        /// wrong type, where UnhollowerBaseLib builds a new wrapper of T around the native pointer.
        /// </summary>
        public T Cast<T>() where T : Il2CppObjectBase => (T)(object)this;
    }

    public class Il2CppArrayBase<T> : Il2CppObjectBase, IEnumerable<T>
    {
        internal readonly T[] m_Array;
        public Il2CppArrayBase(T[] array) { m_Array = array; }
        public Il2CppArrayBase(long size) : this(new T[size]) { }
        public int Length => m_Array.Length;
        public int Count => m_Array.Length;
        public T this[int index] { get => m_Array[index]; set => m_Array[index] = value; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Array).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_Array.GetEnumerator();
        public static implicit operator T[](Il2CppArrayBase<T> array) => array?.m_Array;
    }

    public class Il2CppStructArray<T> : Il2CppArrayBase<T> where T : unmanaged
    {
        public Il2CppStructArray(T[] array) : base(array) { }
        public Il2CppStructArray(long size) : base(size) { }
        public static implicit operator Il2CppStructArray<T>(T[] array) => array == null ? null : new Il2CppStructArray<T>(array);
    }

    public class Il2CppReferenceArray<T> : Il2CppArrayBase<T>
    {
        public Il2CppReferenceArray(T[] array) : base(array) { }
        public Il2CppReferenceArray(long size) : base(size) { }
        public static implicit operator Il2CppReferenceArray<T>(T[] array) => array == null ? null : new Il2CppReferenceArray<T>(array);
    }

    public static class IL2CPP
    {
        // Internal calls of the engine that the host resolves by name.
        public static T ResolveICall<T>(string signature) where T : Delegate
        {
            // Only ImageConversion.LoadImage is known and any other signature throws, where the
            // host resolves every internal call of the engine.
            switch (signature)
            {
                case "UnityEngine.ImageConversion::LoadImage":
                    Func<IntPtr, IntPtr, bool, bool> loadImage = LoadImage;
                    return (T)Delegate.CreateDelegate(typeof(T), loadImage.Target, loadImage.Method);
                default:
                    throw new NotSupportedException("No internal call " + signature);
            }
        }

        // Reads a PNG's width and height into the texture; false when the bytes are no PNG.
        private static bool LoadImage(IntPtr tex, IntPtr data, bool markNonReadable)
        {
            var texture = (UnityEngine.Texture2D)Il2CppObjectBase.FromPointer(tex);
            byte[] bytes = ((Il2CppArrayBase<byte>)Il2CppObjectBase.FromPointer(data)).m_Array;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Unlike Unity, which also decodes JPG and fills in the pixels, anything but a PNG
            // fails here, no pixels are kept and markNonReadable is ignored.
            if (bytes.Length < 24 || !bytes.Take(8).SequenceEqual(signature)) return false;
            texture.width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
            texture.height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            return true;
        }
    }
}

namespace Il2CppSystem
{
    public class Object : UnhollowerBaseLib.Il2CppObjectBase { }

    public class Action : Object
    {
        private readonly System.Action m_Action;
        public Action(System.Action action) { m_Action = action; }
        public void Invoke() => m_Action?.Invoke();
        public static implicit operator Action(System.Action action) => action == null ? null : new Action(action);
    }

    public class Action<T> : Object
    {
        private readonly System.Action<T> m_Action;
        public Action(System.Action<T> action) { m_Action = action; }
        public void Invoke(T arg) => m_Action?.Invoke(arg);
        public static implicit operator Action<T>(System.Action<T> action) => action == null ? null : new Action<T>(action);
    }

    public class Comparison<T> : Object
    {
        internal readonly Func<T, T, int> m_Compare;
        public Comparison(Func<T, T, int> compare) { m_Compare = compare; }
        public static implicit operator Comparison<T>(Func<T, T, int> compare) => compare == null ? null : new Comparison<T>(compare);
    }

    namespace Collections.Generic
    {
        public class List<T> : System.Collections.Generic.List<T>
        {
            public List() { }
            public List(IEnumerable<T> items) : base(items) { }
            public void Sort(Comparison<T> comparison) => Sort(new System.Comparison<T>(comparison.m_Compare));
        }
    }

    namespace IO
    {
        public class BinaryWriter : System.IO.BinaryWriter
        {
            public BinaryWriter(Stream output) : base(output) { }
        }

        public class BinaryReader : System.IO.BinaryReader
        {
            public BinaryReader(Stream input) : base(input) { }
        }
    }

    namespace Reflection
    {
        public class MethodBase : Object { }
    }
}
