/*
 * Reads and writes NetworkId values as fixed-size elements in a raw byte buffer through the
 * IElementReaderWriter interface, giving each element a 4-byte stride. GetInstance creates the
 * shared instance on its first call, stores it in the static Instance field, and returns that same
 * object afterwards.
 */
namespace Fusion.CodeGen
{
    using Fusion;
    using Fusion.Internal;
    using Fusion.Sockets;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    #pragma warning disable 1591

    [WeaverGeneratedAttribute]
    [PreserveInPluginAttribute]
    internal unsafe struct NetworkIdReaderWriter : Fusion.Internal.IElementReaderWriter<Fusion.NetworkId>
    {
        [WeaverGeneratedAttribute]
        public static Fusion.Internal.IElementReaderWriter<Fusion.NetworkId> Instance;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [PreserveInPluginAttribute]
        [WeaverGeneratedAttribute]
        public Fusion.NetworkId Read(byte* data, int index)
        {
          // Elements are packed at index*4 bytes, so index 3 starts at byte 12. No bounds check is
          // made, so the caller must keep the index inside the buffer.
          return *(Fusion.NetworkId*)(data + index * 4);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [PreserveInPluginAttribute]
        [WeaverGeneratedAttribute]
        public void Write(byte* data, int index, Fusion.NetworkId val)
        {
          *(Fusion.NetworkId*)(data + index * 4) = val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [PreserveInPluginAttribute]
        [WeaverGeneratedAttribute]
        public int GetElementWordCount()
        {
          // One word per element, matching the 4-byte stride that Read and Write use.
          return 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [PreserveInPluginAttribute]
        [WeaverGeneratedAttribute]
        public int GetElementHashCode(Fusion.NetworkId val)
        {
          // Hashing is left to NetworkId's own GetHashCode.
          return val.GetHashCode();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [WeaverGeneratedAttribute]
        public static Fusion.Internal.IElementReaderWriter<Fusion.NetworkId> GetInstance()
        {
          if (Instance == null) {
            Instance = new NetworkIdReaderWriter();
          }
          return Instance;
        }
    }

    #pragma warning restore 1591
}
