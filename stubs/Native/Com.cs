// Stands in for COM support (oleaut32 BSTR and VARIANT calls, comsupp's _com_issue_error and
// _bstr_t assignment) and ATL's AtlThrow and CComBSTR::Copy. A BSTR is a 4-byte byte length, the
// UTF-16 text and a terminating null, allocated below 2 GiB; LiveBstrs holds those not yet freed.
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static readonly HashSet<int> LiveBstrs = new HashSet<int>();

    internal unsafe static char* SysAllocStringByteLen(void* psz, uint len)
    {
        byte* p = (byte*)LowMemory.Alloc(len + 6);
        *(uint*)p = len;
        for (uint i = 0; psz != null && i < len; i++)
        {
            p[4 + i] = ((byte*)psz)[i];
        }
        LiveBstrs.Add((int)(p + 4));
        return (char*)(p + 4);
    }

    internal unsafe static char* SysAllocStringByteLen(int psz, uint len) => SysAllocStringByteLen((void*)psz, len);

    internal unsafe static int SysAllocString(char* psz)
    {
        if (psz == null)
        {
            return 0;
        }
        uint n = 0;
        while (psz[n] != 0)
        {
            n++;
        }
        return (int)SysAllocStringByteLen(psz, n * 2);
    }

    internal unsafe static uint SysStringByteLen(int bstr) => bstr == 0 ? 0 : *(uint*)(bstr - 4);

    internal static void SysFreeString(int bstr) => LiveBstrs.Remove(bstr);

    internal unsafe static string BstrText(int bstr) => bstr == 0 ? null : new string((char*)bstr, 0, (int)SysStringByteLen(bstr) / 2);

    internal unsafe static void VariantInit(tagVARIANT* pvarg) => *(ushort*)pvarg = 0;

    /// <summary>Clears the destination, then copies; a BSTR is duplicated. Types past VT_UINT,
    /// VT_ERROR's neighbour 15 and by-ref/array types give DISP_E_BADVARTYPE.</summary>
    internal unsafe static int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc)
    {
        ushort vt = *(ushort*)pvargSrc;
        if (vt > 23 || vt == 15)
        {
            return unchecked((int)0x80020008);
        }
        if (*(ushort*)pvargDest == 8)
        {
            SysFreeString(*(int*)((nint)pvargDest + 8));
        }
        *pvargDest = *pvargSrc;
        if (vt == 8)
        {
            int bstr = *(int*)((nint)pvargSrc + 8);
            *(int*)((nint)pvargDest + 8) = bstr == 0 ? 0 : (int)SysAllocStringByteLen(bstr, SysStringByteLen(bstr));
        }
        return 0;
    }

    internal static void _com_issue_error(int hr) => throw new COMException("_com_error", hr);

    // AtlThrow in an MFC module.
    internal static void AtlThrow(int hr) => ThrowHResult(hr);

    // CComBSTR::Copy
    internal unsafe static int bpk(ATL.CComBSTR* src) => (int)ComBstrCopy(src);

    // _bstr_t::operator=(const wchar_t*): drops the old data block, builds a new one.
    internal unsafe static void AssignBstr(_bstr_t* dest, char* text)
    {
        int old = *(int*)dest;
        if (old != 0 && InterlockedDecrement((int*)(old + 8)) == 0)
        {
            SysFreeString(*(int*)old);
        }
        *(int*)dest = (int)BstrDataConstruct(LowMemory.New<_bstr_t.Data_t>(), text);
    }
}
