// Stands in for the 32-bit address space of the native method editor: Module1 keeps object
// pointers in int fields, so every native object, string and BSTR is carved out of one block
// mapped below 2 GiB (mmap with a low hint and MAP_FIXED_NOREPLACE on 64-bit Linux/Mono).
using System;
using System.Runtime.InteropServices;

internal static unsafe class LowMemory
{
    const int Size = 64 << 20;
    static nint next, end;
    static readonly object gate = new object();

    [DllImport("libc", SetLastError = true)]
    static extern nint mmap(nint addr, nint length, int prot, int flags, int fd, nint offset);

    [DllImport("libc")]
    static extern int munmap(nint addr, nint length);

    static void Map()
    {
        if (IntPtr.Size == 4)
        {
            next = Marshal.AllocHGlobal(Size);
            end = next + Size;
            for (long i = 0; i < Size; i += 8) *(long*)(next + (nint)i) = 0;
            return;
        }
        // PROT_READ|PROT_WRITE, MAP_PRIVATE|MAP_ANONYMOUS|MAP_FIXED_NOREPLACE (same on x86-64 and arm64).
        for (long hint = 0x20000000; hint + Size < 0x7FFF0000; hint += Size)
        {
            nint p = mmap((nint)hint, Size, 3, 0x02 | 0x20 | 0x100000, -1, 0);
            if (p == (nint)hint)
            {
                next = p;
                end = p + Size;
                return;
            }
            if (p != -1)
            {
                munmap(p, Size);
            }
        }
        throw new OutOfMemoryException("no free block below 2 GiB");
    }

    /// <summary>Zeroed memory below 2 GiB, 8-byte aligned; the block is never reused.</summary>
    internal static void* Alloc(long bytes)
    {
        lock (gate)
        {
            if (next == 0)
            {
                Map();
            }
            nint p = next;
            next += (nint)((bytes + 7) & ~7L);
            if (next > end)
            {
                throw new OutOfMemoryException("low block exhausted");
            }
            return (void*)p;
        }
    }

    internal static T* New<T>() where T : unmanaged => (T*)Alloc(sizeof(T));

    internal static sbyte* Ansi(string text)
    {
        var p = (sbyte*)Alloc(text.Length + 1);
        for (int i = 0; i < text.Length; i++)
        {
            p[i] = (sbyte)text[i];
        }
        return p;
    }
}
