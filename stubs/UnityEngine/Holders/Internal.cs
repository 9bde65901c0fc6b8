// Helpers shared by the holder stand-ins (not Unity API): a per-frame hook for holders that are
// not MonoBehaviours (CullingGroup, NavMeshAgent), run from the main-thread pump at the start of
// each frame, and the CRC-32 that PNG chunks and Animator.StringToHash use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class FrameHooks
    {
        private static readonly List<Func<bool>> Hooks = new List<Func<bool>>();
        private static bool _posted;

        /// <summary>Calls the hook once a frame until it returns false.</summary>
        internal static void Add(Func<bool> hook)
        {
            Hooks.Add(hook);
            PostIfNeeded();
        }

        private static void PostIfNeeded()
        {
            if (_posted || Hooks.Count == 0) return;
            _posted = true;
            Host.MainThreadContext.Instance.Post(_ => Run(), null);
        }

        private static void Run()
        {
            _posted = false;
            foreach (var hook in Hooks.ToArray())
            {
                bool keep;
                try
                {
                    keep = hook();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (!keep) Hooks.Remove(hook);
            }
            PostIfNeeded();
        }
    }

    internal static class Crc32
    {
        private static readonly uint[] Table = MakeTable();

        private static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        internal static uint Compute(byte[] data, int offset, int count, uint crc = 0)
        {
            crc = ~crc;
            for (var i = offset; i < offset + count; i++) crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }
}
