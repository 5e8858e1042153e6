/*
 * Connects native callers to managed services through chains of 4-byte heap blocks. The service
 * Construct* calls get blocks from @new. The innermost block holds a GCHandle to a newly created
 * service object, and each outer block stores the address of the block inside it in its first 4
 * bytes. Operations follow that chain through the Get*Service readers and forward to the service,
 * returning a fixed value when a slot holds zero. Destroy* and Delete* calls clean up from the
 * outer block inward, and bit 0 of their flag argument decides whether the block itself is
 * released. Free functions convert byte strings and forward finance, printing and helper calls,
 * mapping bool results to 1 or 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using lorvoRa;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using std;
using System.Security.Policy;
using System.Net.Http;
using Microsoft.Win32;
using msclr;
using msclr.interop.details;
using System.Security.Authentication;

internal partial class Module1
{
    /// <summary>
    /// Kernel32 conversion entry point declared with raw pointers; SetLastError = true keeps the
    /// Win32 error code for Marshal.GetLastWin32Error after a zero return.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// MethodImplOptions.Unmanaged marks these declarations as having no managed body. The buffer
    /// helpers below obtain memory from AllocateMemory and pass it back to FreeMemory.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMemory(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

    /// <summary>
    /// With a null output pointer and zero size it returns the number of wide characters needed.
    /// GetWideCharCount uses that form; ConvertToWideChar uses the writing form.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// Allocation routine for the 4-byte blocks. Each caller in this class tests the result for
    /// null before writing into the block.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* p0, uint p1);

    /// <summary>
    /// Single-argument release used by the character-buffer helpers, ToWideString's counterpart
    /// helpers and the array cleanup functions.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    /// <summary>
    /// Returns the current locale's maximum number of bytes per multibyte character. ToWideString
    /// passes it to mbtowc as the byte limit for each step.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ___mb_cur_max_func();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wctomb_s(int* p0, sbyte* p1, uint p2, [MarshalAs(UnmanagedType.U2)] char p3);

    /// <summary>
    /// Converts one multibyte character to a wide character, reading at most the given number of
    /// bytes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int mbtowc(char* p0, sbyte* p1, uint p2);

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* s)
    {
        __ExceptionPtrDestroy(s);
    }

    /// <summary>
    /// Copies the exception_ptr state through the runtime helper, with s as the first argument, and
    /// returns s.
    /// </summary>
    [SpecialName]
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* s, std.exception_ptr* r)
    {
        __ExceptionPtrCopy(s, r);
        return s;
    }

    /// <summary>
    /// Writes zero into the first 4 bytes of s and returns s. _Right is never read, so the result
    /// does not depend on the source.
    /// </summary>
    [SpecialName]
    internal static unsafe _Container_base12* AssignContainerBase(_Container_base12* s, _Container_base12* _Right)
    {
        *(int*)s = 0;
        return s;
    }

    /// <summary>
    /// Copies the first 4 bytes of _Parent into s. With a null parent s is left untouched, so the
    /// caller must already have initialised it.
    /// </summary>
    internal static unsafe void InitIteratorBase(_Iterator_base12* s, _Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(int*)s = *(int*)_Parent;
        }
    }

    /// <summary>
    /// Returns the wide-character buffer size, terminator included, needed for _count bytes of
    /// _str. Example: the 5 bytes of "hello" make the API report 5, so 6 is returned. A _count of 0
    /// makes the API return 0 without an error, so 1 is returned, which leaves room for the
    /// terminator only.
    /// </summary>
    internal static unsafe uint GetWideCharCount(sbyte* _str, uint _count)
    {
        // The API takes an int length. Counts above int.MaxValue are rejected before the cast
        // could turn them negative.
        if (_count > 2147483647U)
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
        // Code page 3 is the Windows constant for the calling thread's ANSI code page. Passing
        // null and 0 asks only for the required length.
        uint num = (uint)Module1.MultiByteToWideChar(3U, 0U, _str, (int)_count, null, 0);
        // A zero result for non-empty input means the bytes could not be converted. For empty
        // input, zero is the expected answer.
        if (num == 0U && _count != 0U)
        {
            throw new ArgumentException("Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings.");
        }
        return num + 1U;
    }

    /// <summary>
    /// Converts _count bytes of _src into _dest, whose capacity _size is counted in chars, and then
    /// writes a terminator. The converted length must leave room for it: with _size 6 and 5 input
    /// bytes the API writes 5 chars and _dest[5] becomes 0. With _size 5, the result 5 is not below
    /// 5 and the method throws.
    /// </summary>
    internal static unsafe void ConvertToWideChar(char* _dest, uint _size, sbyte* _src, uint _count)
    {
        if (_size <= 2147483647U && _count <= 2147483647U)
        {
            uint num = (uint)Module1.MultiByteToWideChar(3U, 0U, _src, (int)_count, _dest, (int)_size);
            // Zero converted chars counts as failure unless _size is 1, in which case the
            // terminator goes to _dest[0]. An empty source with a buffer larger than one char
            // therefore also reaches the throw.
            if (num < _size && (num != 0U || _size == 1U))
            {
                *(short*)(_dest + num) = 0;
                return;
            }
            throw new ArgumentException("Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings.");
        }
        throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
    }

    /// <summary>
    /// Zeroes 60 bytes at s as two 30-byte halves in one loop. r starts 30 bytes in, and each pass
    /// clears the byte at r-30 (s+i) and the byte at r (s+30+i), for i from 0 to 29.
    /// </summary>
    internal static unsafe tagEposRefNo* InitEposRefNo(tagEposRefNo* s)
    {
        tagEposRefNo* r = (tagEposRefNo*)((int)s + 30);
        uint num = 30U;
        do
        {
            *(sbyte*)((int)r - 30) = 0;
            *(sbyte*)r = 0;
            r = (tagEposRefNo*)((int)r + 1);
            num -= 1U;
        }
        while (num > 0U);
        return s;
    }

    /// <summary>
    /// Copies 60 bytes from _Right into s in two runs of 30 bytes each and returns s.
    /// </summary>
    internal static unsafe tagEposRefNo* CopyEposRefNo(tagEposRefNo* s, tagEposRefNo* _Right)
    {
        tagEposRefNo* s2 = s;
        uint num = 30U;
        do
        {
            *(sbyte*)s2 = *(sbyte*)((int)_Right - (int)s + (int)s2);
            s2 = (tagEposRefNo*)((int)s2 + 1);
            num -= 1U;
        }
        while (num > 0U);
        // The second run starts 30 bytes into s and copies bytes 30 to 59 in the same way.
        tagEposRefNo* ptr = (tagEposRefNo*)((int)s + 30);
        num = 30U;
        do
        {
            *(sbyte*)ptr = *(sbyte*)((int)ptr + (int)_Right - (int)s);
            ptr = (tagEposRefNo*)((int)ptr + 1);
            num -= 1U;
        }
        while (num > 0U);
        return s;
    }

    /// <summary>
    /// Returns s without reading _Right, so no state is copied.
    /// </summary>
    internal static unsafe FinanceCtrl* CopyFinanceCtrl(FinanceCtrl* s, FinanceCtrl* _Right)
    {
        return s;
    }

    internal static unsafe AbacusBridge* ConstructAbacusBridge(AbacusBridge* s)
    {
        ai* ptr = (ai*)Module1.@new(4U);
        bool flag = false;
        AbacusBridge* result;
        try
        {
            // GCHandle.Alloc creates a normal handle, which keeps the service reachable until the
            // handle is freed. Its IntPtr is stored as a 32-bit int to fit the 4-byte block.
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new AbacusService()));
                result = (AbacusBridge*)ptr;
            }
            else
            {
                result = null;
            }
            // flag is set only after the block has been filled. The catch below therefore sees
            // false for any exception thrown by the AbacusService constructor or by the handle
            // allocation.
            flag = true;
        }
        catch
        {
            // The block is released and the exception rethrown, and s is never written.
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    internal static unsafe void DestroyAbacusBridge(AbacusBridge* s)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AbacusBridgeConvert(AbacusBridge* s, sbyte* pAbacusKDPath, sbyte* pAbacusRGPath)
    {
        return Module1.GetAbacusService((al*)(*(int*)s)).Convert(pAbacusKDPath, pAbacusRGPath);
    }

    /// <summary>
    /// Builds a temporary AbacusBridge, runs Convert once on the two paths and releases the outer
    /// 4-byte block. The return value is 1 on every path that does not throw.
    /// </summary>
    internal static unsafe int ConvertAbacus(void* pAbacusKDPath, void* pAbacusRGPath)
    {
        AbacusBridge* ptr = (AbacusBridge*)Module1.@new(4U);
        bool flag = false;
        AbacusBridge* s;
        try
        {
            if (ptr != null)
            {
                s = Module1.ConstructAbacusBridge(ptr);
            }
            else
            {
                s = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        // The first 4 bytes of s are followed without a null check, so this call relies on both
        // @new calls having returned blocks.
        Module1.GetAbacusService((al*)(*(int*)s)).Convert((sbyte*)pAbacusKDPath, (sbyte*)pAbacusRGPath);
        // Only the outer block is passed to delete here. The block written by
        // ConstructAbacusBridge is not.
        Module1.delete(s, 4U);
        return 1;
    }

    /// <summary>
    /// Runs no cleanup of its own. If bit 0 of e is set, the 4-byte block at s is released: e = 1
    /// or 3 releases it, while e = 0 or 2 does not. s is returned in both cases.
    /// </summary>
    internal static unsafe void* DeleteAbacusBridge(AbacusBridge* s, uint e)
    {
        if ((e & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Reads the handle stored in the first 4 bytes at s. The pointer is only reinterpreted as the
    /// other type.
    /// </summary>
    internal static unsafe AbacusService GetAbacusServiceFromAutoRoot(ai* s)
    {
        return Module1.GetAbacusService((al*)s);
    }

    /// <summary>
    /// Allocates a normal GCHandle for _ptr and stores it as an int in the first 4 bytes at s. Any
    /// earlier value there is overwritten without being freed.
    /// </summary>
    internal static unsafe ai* InitAbacusAutoRoot(ai* s, AbacusService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Returns the stored buffer address and clears the slot. A later FreeCharBuffer on the same s
    /// therefore passes zero to FreeMemory instead of the returned buffer.
    /// </summary>
    internal static unsafe sbyte* ReleaseCharBuffer(aj* s)
    {
        int result = *(int*)s;
        *(int*)s = 0;
        return (sbyte*)((ulong)result);
    }

    /// <summary>
    /// Returns the stored address and leaves it in the slot.
    /// </summary>
    internal static unsafe sbyte* GetCharBuffer(aj* s)
    {
        return (sbyte*)((ulong)(*(int*)s));
    }

    /// <summary>
    /// Releases the stored buffer with FreeMemory but leaves its address in the slot, so the slot
    /// must not be read or freed again afterwards.
    /// </summary>
    internal static unsafe void FreeCharBuffer(aj* s)
    {
        FreeMemory((void*)(*(int*)s));
    }

    /// <summary>
    /// Allocates _size bytes with AllocateMemory and stores the address in the first 4 bytes at s,
    /// overwriting any earlier address.
    /// </summary>
    internal static unsafe aj* AllocCharBuffer(aj* s, uint _size)
    {
        *(int*)s = (int)((ulong)AllocateMemory(_size));
        return s;
    }

    /// <summary>
    /// Returns the stored wide-character buffer address and leaves the slot unchanged.
    /// </summary>
    internal static unsafe char* GetWideCharBuffer(ak* s)
    {
        int result = *(int*)s;
        return (char*)((ulong)result);
    }

    /// <summary>
    /// Releases the stored wide buffer with FreeMemory and leaves the address in the slot.
    /// </summary>
    internal static unsafe void FreeWideCharBuffer(ak* s)
    {
        FreeMemory((void*)(*(int*)s));
    }

    /// <summary>
    /// _size counts wide chars of two bytes each, so 10 chars request 20 bytes. Counts above
    /// int.MaxValue request uint.MaxValue bytes instead of letting the doubling wrap around; for
    /// example, 2147483648 would otherwise double to 0.
    /// </summary>
    internal static unsafe ak* AllocWideCharBuffer(ak* s, uint _size)
    {
        uint size = (_size > 2147483647U) ? uint.MaxValue : (_size << 1);
        *(int*)s = (int)((ulong)AllocateMemory(size));
        return s;
    }

    /// <summary>
    /// Turns the int in the first 4 bytes at s back into a GCHandle and casts its Target. Zero in
    /// the slot makes the GCHandle conversion throw, and a handle to a different type makes the
    /// cast throw.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe AbacusService GetAbacusService(al* s)
    {
        return (AbacusService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    /// <summary>
    /// Frees the handle, so the service can be collected once nothing else refers to it. The slot
    /// is then zeroed so the freed value is not read as a live handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeAbacusRoot(al* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    /// <summary>
    /// Stores a new normal handle for _ptr in the same way as InitAbacusAutoRoot, through the other
    /// pointer type.
    /// </summary>
    internal static unsafe al* InitAbacusRoot(al* s, AbacusService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Measures the null-terminated byte string and passes the pointer and byte count to iy. A null
    /// pointer yields null without calling iy. Example: "abc" scans to the zero after c, so 3 is
    /// passed; an empty string passes 0.
    /// </summary>
    internal static unsafe string ToManagedString(sbyte* _from_object)
    {
        string result;
        if (_from_object == null)
        {
            result = null;
        }
        else
        {
            sbyte* ptr = _from_object;
            // The first byte is tested before the do-loop, so an empty string leaves ptr at the
            // start and gives length 0.
            if (*_from_object != 0)
            {
                do
                {
                    ptr++;
                }
                while (*(byte*)ptr != 0);
            }
            int num = (int)(ptr - _from_object);
            result = iy(_from_object, (uint)num);
        }
        return result;
    }

    /// <summary>
    /// Clears s first, so s still holds zero if anything below throws. It then builds a 4-byte
    /// block holding a handle to a new OneProcessAtATimeCtrlService and stores the block's address
    /// in s.
    /// </summary>
    internal static unsafe OneProcessAtATimeCtrlBridge* ConstructOneProcessAtATimeBridge(OneProcessAtATimeCtrlBridge* s)
    {
        *(int*)s = 0;
        bn* ptr = (bn*)Module1.@new(4U);
        bool flag = false;
        bn* pThis;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new OneProcessAtATimeCtrlService()));
                pThis = ptr;
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Passes the inner block to lu and releases it, then zeroes s in every case. A second call on
    /// the same s therefore finds zero and does nothing.
    /// </summary>
    internal static unsafe void DestroyOneProcessAtATimeBridge(OneProcessAtATimeCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            bn* ptr = (bn*)(num);
            Module1.lu(ptr);
            Module1.delete(ptr, 4U);
        }
        *(int*)s = 0;
    }

    /// <summary>
    /// Passes s to lu whatever the flag is. Bit 0 of A_1 then decides whether the 4-byte block
    /// itself is released.
    /// </summary>
    internal static unsafe void* DeleteOneProcessAtATimeAutoRoot(bn* s, uint A_1)
    {
        Module1.lu(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// An empty slot gives false without touching the service. Otherwise the service's Lock result
    /// is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OneProcessAtATimeLock(OneProcessAtATimeCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetOneProcessAtATimeService((bs*)num).Lock();
    }

    /// <summary>
    /// An empty slot makes this a no-op. Otherwise the service's Release runs.
    /// </summary>
    internal static unsafe void OneProcessAtATimeRelease(OneProcessAtATimeCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetOneProcessAtATimeService((bs*)num).Release();
        }
    }

    /// <summary>
    /// Same construction as ConstructOneProcessAtATimeBridge, with an EposEftService behind the
    /// handle.
    /// </summary>
    internal static unsafe EposEftBridge* ConstructEposEftBridge(EposEftBridge* s)
    {
        *(int*)s = 0;
        bo* ptr = (bo*)Module1.@new(4U);
        bool flag = false;
        bo* pThis;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new EposEftService()));
                pThis = ptr;
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Cleans up the inner block through lr, releases it and zeroes s. Repeated calls are harmless,
    /// as in DestroyOneProcessAtATimeBridge.
    /// </summary>
    internal static unsafe void DestroyEposEftBridge(EposEftBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            bo* ptr = (bo*)(num);
            Module1.lr(ptr);
            Module1.delete(ptr, 4U);
        }
        *(int*)s = 0;
    }

    /// <summary>
    /// Passes s to lr; bit 0 of A_1 then decides whether the block itself is freed.
    /// </summary>
    internal static unsafe void* DeleteEposEftAutoRoot(bo* s, uint A_1)
    {
        Module1.lr(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Forwards the debit to the service behind s. An empty slot returns 0 without any call, so
    /// callers cannot tell that case from a service result of 0.
    /// </summary>
    internal static unsafe int EposEftDebit(EposEftBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Debit(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    /// <summary>
    /// Same empty-slot rule as EposEftDebit: 0 without a service call.
    /// </summary>
    internal static unsafe int EposEftCredit(EposEftBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Credit(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    /// <summary>
    /// RefNo here is a plain byte string passed as it is, not a tagEposRefNo pointer as in Debit
    /// and Credit.
    /// </summary>
    internal static unsafe int EposEftVoid(EposEftBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, sbyte* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Void(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    /// <summary>
    /// Returns 0 for an empty slot, otherwise the service's Balance result for the terminal and
    /// cashier.
    /// </summary>
    internal static unsafe int EposEftBalance(EposEftBridge* s, int Tid, int CashierId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Balance(Tid, CashierId);
        }
        return result;
    }

    /// <summary>
    /// Returns 0 for an empty slot, otherwise the service's Open result.
    /// </summary>
    internal static unsafe int EposEftOpen(EposEftBridge* s, int Tid, int CashierId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Open(Tid, CashierId);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns int.MaxValue here rather than the 0 used by the other EposEft
    /// forwarders.
    /// </summary>
    internal static unsafe int EposEftInterrupt(EposEftBridge* s)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = int.MaxValue;
        }
        else
        {
            result = Module1.GetEposEftService((br*)num).Interrupt();
        }
        return result;
    }

    internal static unsafe EposEftCtrl* ConstructEposEftCtrl(EposEftCtrl* s, sbyte* Caption, sbyte* Message)
    {
        *(int*)s = 0;
        EposEftBridge* ptr = (EposEftBridge*)Module1.@new(4U);
        bool flag = false;
        EposEftBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructEposEftBridge(ptr);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Tears down the bridge chain, frees the bridge block and then clears s. An s that is already
    /// zero is left alone.
    /// </summary>
    internal static unsafe void DestroyEposEftCtrl(EposEftCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            EposEftBridge* ptr = (EposEftBridge*)(num);
            Module1.DestroyEposEftBridge(ptr);
            Module1.delete(ptr, 4U);
            *(int*)s = 0;
        }
    }

    /// <summary>
    /// Runs DestroyEposEftBridge on s; bit 0 of A_1 then decides whether the block at s is
    /// released.
    /// </summary>
    internal static unsafe void* DeleteEposEftBridge(EposEftBridge* s, uint A_1)
    {
        Module1.DestroyEposEftBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Reports only whether s holds a bridge address: zero gives 0 and any other value gives
    /// int.MaxValue. The service is never asked.
    /// </summary>
    internal static unsafe int EposEftIsConnected(EposEftCtrl* s)
    {
        int result;
        if (*(int*)s == 0)
        {
            result = 0;
        }
        else
        {
            result = int.MaxValue;
        }
        return result;
    }

    /// <summary>
    /// Mirrors ConstructEposEftBridge, with an EposAtmService behind the handle.
    /// </summary>
    internal static unsafe EposAtmBridge* ConstructEposAtmBridge(EposAtmBridge* s)
    {
        *(int*)s = 0;
        bp* ptr = (bp*)Module1.@new(4U);
        bool flag = false;
        bp* pThis;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new EposAtmService()));
                pThis = ptr;
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Cleans up through lo, frees the inner block and zeroes s, so repeated calls do nothing.
    /// </summary>
    internal static unsafe void DestroyEposAtmBridge(EposAtmBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            bp* ptr = (bp*)(num);
            Module1.lo(ptr);
            Module1.delete(ptr, 4U);
        }
        *(int*)s = 0;
    }

    /// <summary>
    /// Passes s to lo; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteEposAtmAutoRoot(bp* s, uint A_1)
    {
        Module1.lo(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Empty slot gives 0, otherwise the EposAtmService result. The same rule holds for Credit,
    /// Void, Balance and Open below.
    /// </summary>
    internal static unsafe int EposAtmDebit(EposAtmBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Debit(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    internal static unsafe int EposAtmCredit(EposAtmBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, tagEposRefNo* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Credit(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    internal static unsafe int EposAtmVoid(EposAtmBridge* s, int Tid, int Amount, sbyte* Currency, int CashierId, sbyte* RefNo)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Void(Tid, Amount, Currency, CashierId, RefNo);
        }
        return result;
    }

    internal static unsafe int EposAtmBalance(EposAtmBridge* s, int Tid, int CashierId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Balance(Tid, CashierId);
        }
        return result;
    }

    internal static unsafe int EposAtmOpen(EposAtmBridge* s, int Tid, int CashierId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Open(Tid, CashierId);
        }
        return result;
    }

    /// <summary>
    /// As with EposEftInterrupt, an empty slot returns int.MaxValue instead of 0.
    /// </summary>
    internal static unsafe int EposAtmInterrupt(EposAtmBridge* s)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = int.MaxValue;
        }
        else
        {
            result = Module1.GetEposAtmService((bq*)num).Interrupt();
        }
        return result;
    }

    /// <summary>
    /// Same three-level layout as ConstructEposEftCtrl, with an EposAtmBridge in the middle.
    /// </summary>
    internal static unsafe EposAtmCtrl* ConstructEposAtmCtrl(EposAtmCtrl* s, sbyte* Caption, sbyte* Message)
    {
        *(int*)s = 0;
        EposAtmBridge* ptr = (EposAtmBridge*)Module1.@new(4U);
        bool flag = false;
        EposAtmBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructEposAtmBridge(ptr);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Destroys the bridge, frees its block and clears s only when s was non-zero.
    /// </summary>
    internal static unsafe void DestroyEposAtmCtrl(EposAtmCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            EposAtmBridge* ptr = (EposAtmBridge*)(num);
            Module1.DestroyEposAtmBridge(ptr);
            Module1.delete(ptr, 4U);
            *(int*)s = 0;
        }
    }

    /// <summary>
    /// Runs DestroyEposAtmBridge; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteEposAtmBridge(EposAtmBridge* s, uint A_1)
    {
        Module1.DestroyEposAtmBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Checks only whether s holds an address: 0 if empty, int.MaxValue otherwise.
    /// </summary>
    internal static unsafe int EposAtmIsConnected(EposAtmCtrl* s)
    {
        int result;
        if (*(int*)s == 0)
        {
            result = 0;
        }
        else
        {
            result = int.MaxValue;
        }
        return result;
    }

    internal static unsafe void* CreateEposEftCtrl(sbyte* Caption, sbyte* Message)
    {
        EposEftCtrl* ptr = (EposEftCtrl*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = 0;
                EposEftBridge* ptr2 = (EposEftBridge*)Module1.@new(4U);
                bool flag2 = false;
                EposEftBridge* ptr3;
                try
                {
                    if (ptr2 != null)
                    {
                        ptr3 = Module1.ConstructEposEftBridge(ptr2);
                    }
                    else
                    {
                        ptr3 = null;
                    }
                    flag2 = true;
                }
                catch
                {
                    // A failure inside the inner try releases only the bridge block and rethrows.
                    // The outer catch then releases the outer block too, because its flag is still
                    // false.
                    if (!flag2)
                    {
                        Module1.delete(ptr2, 4U);
                    }
                    throw;
                }
                *(int*)ptr = (int)ptr3;
                result = ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    /// <summary>
    /// Null is accepted and ignored. Otherwise the chain is destroyed and the outer block freed, so
    /// the pointer must not be used afterwards.
    /// </summary>
    internal static unsafe void DeleteEposEftCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyEposEftCtrl((EposEftCtrl*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    internal static unsafe void* DeleteEposEftCtrlObject(EposEftCtrl* s, uint A_1)
    {
        Module1.DestroyEposEftCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// A null pointer returns int.MaxValue, the same value EposEftInterrupt gives for an empty
    /// slot. A non-null pointer is handed to kq.
    /// </summary>
    internal static unsafe int InterruptEposEftCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.kq((EposEftCtrl*)pCtrl);
        }
        return int.MaxValue;
    }

    /// <summary>
    /// Null gives 0. Otherwise it applies the same slot test as EposEftIsConnected: 0 for an empty
    /// slot and int.MaxValue for a filled one.
    /// </summary>
    internal static unsafe int IsConnectedEposEftCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            int result;
            if (*(int*)pCtrl == 0)
            {
                result = 0;
            }
            else
            {
                result = int.MaxValue;
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Same as CreateEposEftCtrl with the EposAtm types: null if the outer allocation fails, and an
    /// outer block holding zero if only the bridge allocation fails.
    /// </summary>
    internal static unsafe void* CreateEposAtmCtrl(sbyte* Caption, sbyte* Message)
    {
        EposAtmCtrl* ptr = (EposAtmCtrl*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = 0;
                EposAtmBridge* ptr2 = (EposAtmBridge*)Module1.@new(4U);
                bool flag2 = false;
                EposAtmBridge* ptr3;
                try
                {
                    if (ptr2 != null)
                    {
                        ptr3 = Module1.ConstructEposAtmBridge(ptr2);
                    }
                    else
                    {
                        ptr3 = null;
                    }
                    flag2 = true;
                }
                catch
                {
                    if (!flag2)
                    {
                        Module1.delete(ptr2, 4U);
                    }
                    throw;
                }
                *(int*)ptr = (int)ptr3;
                result = ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    /// <summary>
    /// Null is ignored. Otherwise the chain is destroyed and the outer block freed.
    /// </summary>
    internal static unsafe void DeleteEposAtmCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyEposAtmCtrl((EposAtmCtrl*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    internal static unsafe void* DeleteEposAtmCtrlObject(EposAtmCtrl* s, uint A_1)
    {
        Module1.DestroyEposAtmCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Null returns int.MaxValue; a non-null pointer is handed to lk.
    /// </summary>
    internal static unsafe int InterruptEposAtmCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.lk((EposAtmCtrl*)pCtrl);
        }
        return int.MaxValue;
    }

    /// <summary>
    /// Null gives 0. Otherwise the result is 0 for an empty slot and int.MaxValue for a filled one.
    /// </summary>
    internal static unsafe int IsConnectedEposAtmCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            int result;
            if (*(int*)pCtrl == 0)
            {
                result = 0;
            }
            else
            {
                result = int.MaxValue;
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Unlike the EposEft and EposAtm creators, there is no extra outer level here. The returned
    /// pointer is the bridge block itself, whose first 4 bytes point to the handle block.
    /// </summary>
    internal static unsafe void* CreateProcessOneProcessAtATimeCtrl()
    {
        OneProcessAtATimeCtrlBridge* ptr = (OneProcessAtATimeCtrlBridge*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                result = Module1.ConstructOneProcessAtATimeBridge(ptr);
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    /// <summary>
    /// Null is ignored. Otherwise the bridge's cleanup runs, which zeroes its slot, and then the
    /// bridge block is freed.
    /// </summary>
    internal static unsafe void DeleteProcessOneProcessAtATimeCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyOneProcessAtATimeBridge((OneProcessAtATimeCtrlBridge*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    /// <summary>
    /// Runs DestroyOneProcessAtATimeBridge; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteOneProcessAtATimeBridge(OneProcessAtATimeCtrlBridge* s, uint A_1)
    {
        Module1.DestroyOneProcessAtATimeBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// A null pointer or an empty slot both give false. Only a filled chain reaches Lock.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LockProcessOneProcessAtATimeCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            uint num = (uint)(*(int*)pCtrl);
            byte b;
            if (num != 0U)
            {
                b = (byte)(Module1.GetOneProcessAtATimeService((bs*)num).Lock() ? 1 : 0);
            }
            else
            {
                b = 0;
            }
            return b != 0;
        }
        return false;
    }

    /// <summary>
    /// Both a null pointer and an empty slot make this a no-op.
    /// </summary>
    internal static unsafe void ReleaseProcessOneProcessAtATimeCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            uint num = (uint)(*(int*)pCtrl);
            if (num != 0U)
            {
                Module1.GetOneProcessAtATimeService((bs*)num).Release();
            }
        }
    }

    /// <summary>
    /// Reinterprets s and reads the EposAtmService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe EposAtmService GetEposAtmServiceFromAutoRoot(bp* s)
    {
        return Module1.GetEposAtmService((bq*)s);
    }

    /// <summary>
    /// Stores a new normal handle for _ptr as an int in the first 4 bytes at s, overwriting any
    /// earlier handle.
    /// </summary>
    internal static unsafe bp* InitEposAtmAutoRoot(bp* s, EposAtmService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    internal static unsafe EposEftService GetEposEftServiceFromAutoRoot(bo* s)
    {
        return Module1.GetEposEftService((br*)s);
    }

    internal static unsafe bo* InitEposEftAutoRoot(bo* s, EposEftService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    internal static unsafe OneProcessAtATimeCtrlService GetOneProcessAtATimeServiceFromAutoRoot(bn* s)
    {
        return Module1.GetOneProcessAtATimeService((bs*)s);
    }

    internal static unsafe bn* InitOneProcessAtATimeAutoRoot(bn* s, OneProcessAtATimeCtrlService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the int in the slot back to a GCHandle and casts its Target. A zero slot makes the
    /// conversion throw.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe EposAtmService GetEposAtmService(bq* s)
    {
        return (EposAtmService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    /// <summary>
    /// Frees the handle and then zeroes the slot, so the freed value is not read as a live handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeEposAtmRoot(bq* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe bq* InitEposAtmRoot(bq* s, EposAtmService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// Returns true when the handle's Target is non-null. An empty slot does not yield false; it
    /// makes the handle conversion inside GetEposAtmService throw.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasEposAtmService(bp* s)
    {
        int b;
        if (Module1.GetEposAtmService((bq*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    /// <summary>
    /// Same conversion as GetEposAtmService, for the EposEftService handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe EposEftService GetEposEftService(br* s)
    {
        return (EposEftService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeEposEftRoot(br* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe br* InitEposEftRoot(br* s, EposEftService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws inside GetEposEftService instead of
    /// returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasEposEftService(bo* s)
    {
        int b;
        if (Module1.GetEposEftService((br*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    /// <summary>
    /// Same conversion, for the OneProcessAtATimeCtrlService handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe OneProcessAtATimeCtrlService GetOneProcessAtATimeService(bs* s)
    {
        return (OneProcessAtATimeCtrlService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeOneProcessAtATimeRoot(bs* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe bs* InitOneProcessAtATimeRoot(bs* s, OneProcessAtATimeCtrlService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws instead of returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasOneProcessAtATimeService(bn* s)
    {
        int b;
        if (Module1.GetOneProcessAtATimeService((bs*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    internal static unsafe ESR3Bridge* ConstructESR3Bridge(ESR3Bridge* s, HWND__* hWnd)
    {
        cc* ptr = (cc*)Module1.@new(4U);
        bool flag = false;
        ESR3Bridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new ESR3Service(hWnd)));
                result = (ESR3Bridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    internal static unsafe void DestroyESR3Bridge(ESR3Bridge* s)
    {
    }

    /// <summary>
    /// pDBKeys is reinterpreted and handed to ESR3Service.Copy, and the dialog receives Copy's
    /// result. s must hold a non-zero block address, because it is not checked.
    /// </summary>
    internal static unsafe void ESR3BridgeShowDialog(ESR3Bridge* s, void* pDBKeys)
    {
        Module1.GetESR3Service((ce*)(*(int*)s)).ShowDialog(ESR3Service.Copy((cb*)pDBKeys));
    }

    internal static unsafe int OpenESR3Dialog(HWND__* hWnd, void* pDBKeys)
    {
        ESR3Bridge* ptr = (ESR3Bridge*)Module1.@new(4U);
        bool flag = false;
        ESR3Bridge* ptr2;
        try
        {
            if (ptr != null)
            {
                ptr2 = Module1.ConstructESR3Bridge(ptr, hWnd);
            }
            else
            {
                ptr2 = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        // The dialog and the delete both depend on the bridge having been allocated. A null bridge
        // skips them both.
        if (ptr2 != null)
        {
            Module1.GetESR3Service((ce*)(*(int*)ptr2)).ShowDialog(ESR3Service.Copy((cb*)pDBKeys));
            Module1.delete(ptr2, 4U);
        }
        return 1;
    }

    /// <summary>
    /// Runs no cleanup of its own; bit 0 of A_1 alone decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteESR3Bridge(ESR3Bridge* s, uint A_1)
    {
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe ESR3Service GetESR3ServiceFromAutoRoot(cc* s)
    {
        return Module1.GetESR3Service((ce*)s);
    }

    internal static unsafe cc* InitESR3AutoRoot(cc* s, ESR3Service _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Reads the first 4 bytes at s as a base address and adds 4 bytes per position: base 1000 and
    /// _Pos 3 give 1012. _Pos is not compared with VectorSize, so callers must keep it below that
    /// count.
    /// </summary>
    internal static unsafe uint* VectorElementAt(cb* s, uint _Pos)
    {
        return (uint*)(*(int*)s + (int)(_Pos * 4U));
    }

    /// <summary>
    /// Subtracts the first stored address from the second and shifts right by 2, since each element
    /// is 4 bytes; in C# the shift applies after the subtraction. Example: addresses 1000 and 1016
    /// give 16 bytes, which is 4 elements.
    /// </summary>
    internal static unsafe uint VectorSize(cb* s)
    {
        return (uint)(*(uint*)((int)s + 4) - *(uint*)s >> 2);
    }

    [SecuritySafeCritical]
    internal static unsafe ESR3Service GetESR3Service(ce* s)
    {
        return (ESR3Service)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeESR3Root(ce* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe ce* InitESR3Root(ce* s, ESR3Service t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// Returns the address 4 bytes into s, which is where VectorSize reads its end address.
    /// </summary>
    internal static unsafe uint** VectorLastPointer(cf* s)
    {
        return (uint**)((ulong)((int)s + 4));
    }

    /// <summary>
    /// Returns s itself, the slot that VectorElementAt and VectorSize read as the base address.
    /// </summary>
    internal static unsafe uint** VectorFirstPointer(cf* s)
    {
        return (uint**)s;
    }

    internal static unsafe uint** VectorFirstPointerConst(cf* s)
    {
        return (uint**)s;
    }

    /// <summary>
    /// These return s unchanged under another pointer type; nothing is read or written.
    /// </summary>
    internal static unsafe ci* VectorData(cf* s)
    {
        return (ci*)s;
    }

    internal static unsafe ci* VectorDataConst(cf* s)
    {
        return (ci*)s;
    }

    /// <summary>
    /// Also returns s unchanged, as a different pointer type.
    /// </summary>
    internal static unsafe ci* CompressedPairData(ck* s)
    {
        return (ci*)s;
    }

    internal static unsafe ci* CompressedPairDataConst(ck* s)
    {
        return (ci*)s;
    }

    internal static unsafe ExportCtrlBridge* ConstructExportCtrlBridge(ExportCtrlBridge* s, HWND__* hWnd, int EmployeeId, [MarshalAs(UnmanagedType.U1)] bool woDialog)
    {
        cu* ptr = (cu*)Module1.@new(4U);
        bool flag = false;
        ExportCtrlBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new ExportCtrlService(hWnd, EmployeeId, woDialog)));
                result = (ExportCtrlBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up the handle block through nj and frees it. Unlike the EposEft and OneProcessAtATime
    /// destroyers, it leaves s holding the old address, so each bridge must be destroyed only once.
    /// </summary>
    internal static unsafe void DestroyExportCtrlBridge(ExportCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            cu* ptr = (cu*)(num);
            Module1.nj(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Calls Show on the service only when the slot is non-zero.
    /// </summary>
    internal static unsafe void ExportCtrlShow(ExportCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetExportService((cv*)num).Show();
        }
    }

    /// <summary>
    /// An empty slot returns -1. Otherwise the service's Automation result for mode is returned
    /// unchanged.
    /// </summary>
    internal static unsafe int ExportCtrlAutomation(ExportCtrlBridge* s, int mode)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetExportService((cv*)num).Automation(mode);
        }
        return result;
    }

    /// <summary>
    /// Passes s to nj; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteExportAutoRoot(cu* s, uint A_1)
    {
        Module1.nj(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe ExportCtrl* ConstructExportCtrl(ExportCtrl* s, HWND__* hWnd, int EmployeeId, [MarshalAs(UnmanagedType.U1)] bool woDialog)
    {
        *(int*)s = 0;
        ExportCtrlBridge* ptr = (ExportCtrlBridge*)Module1.@new(4U);
        bool flag = false;
        ExportCtrlBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructExportCtrlBridge(ptr, hWnd, EmployeeId, woDialog);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block. s is not cleared, so the same ExportCtrl must not
    /// be destroyed twice.
    /// </summary>
    internal static unsafe void DestroyExportCtrl(ExportCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            ExportCtrlBridge* ptr = (ExportCtrlBridge*)(num);
            Module1.DestroyExportCtrlBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Runs DestroyExportCtrlBridge; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteExportCtrlBridge(ExportCtrlBridge* s, uint A_1)
    {
        Module1.DestroyExportCtrlBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Runs DestroyExportCtrl; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteExportCtrlObject(ExportCtrl* s, uint A_1)
    {
        Module1.DestroyExportCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Reinterprets s and reads the ExportCtrlService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe ExportCtrlService GetExportServiceFromAutoRoot(cu* s)
    {
        return Module1.GetExportService((cv*)s);
    }

    internal static unsafe cu* InitExportAutoRoot(cu* s, ExportCtrlService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ExportCtrlService GetExportService(cv* s)
    {
        return (ExportCtrlService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeExportRoot(cv* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe cv* InitExportRoot(cv* s, ExportCtrlService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws inside GetExportService rather than
    /// returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasExportService(cu* s)
    {
        int b;
        if (Module1.GetExportService((cv*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    internal static unsafe AccountBridge* ConstructAccountBridge(AccountBridge* s)
    {
        dd* ptr = (dd*)Module1.@new(4U);
        bool flag = false;
        AccountBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new AccountService()));
                result = (AccountBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through ph and frees the inner block. s is not cleared, so each bridge must be
    /// destroyed once.
    /// </summary>
    internal static unsafe void DestroyAccountBridge(AccountBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            dd* ptr = (dd*)(num);
            Module1.ph(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// rpNo, rpTx and rpNc are passed to the service as pointers to byte-string slots. With an
    /// empty slot, 0 is returned without a call, and the three slots are not touched here.
    /// </summary>
    internal static unsafe int AccountFindAccount(AccountBridge* s, int Code, sbyte** rpNo, sbyte** rpTx, sbyte** rpNc)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetAccountService((de*)num).FindAccount(Code, rpNo, rpTx, rpNc);
        }
        return result;
    }

    /// <summary>
    /// An empty slot gives false. Otherwise the service's AnyDebitCards result is returned;
    /// HasDebitCards below follows the same rule.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AccountAnyDebitCards(AccountBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetAccountService((de*)num).AnyDebitCards();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AccountHasDebitCards(AccountBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetAccountService((de*)num).HasDebitCards();
    }

    /// <summary>
    /// pszId is passed through as it is. An empty slot returns 0 without a service call.
    /// </summary>
    internal static unsafe int AccountFindStdDebitCardAccountId(AccountBridge* s, int Code, sbyte* pszId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetAccountService((de*)num).FindStdDebitCardAccountId(Code, pszId);
        }
        return result;
    }

    /// <summary>
    /// The window handle and account id go to the service's dialog. An empty slot gives false
    /// without showing anything.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AccountShowCardTypeDialog(AccountBridge* s, HWND__* hWnd, int AccId)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetAccountService((de*)num).ShowCardTypeDialog(hWnd, AccId);
    }

    /// <summary>
    /// An empty slot gives false. Otherwise the service's EnableDebitCard result for AccId is
    /// returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AccountEnableDebitCard(AccountBridge* s, int AccId)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetAccountService((de*)num).EnableDebitCard(AccId);
    }

    /// <summary>
    /// Passes s to ph; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteAccountAutoRoot(dd* s, uint A_1)
    {
        Module1.ph(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Each Finance* function forwards straight to the static FinanceService. No bridge or handle
    /// is involved, so these work without any Construct call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceIsSale(void* pVf)
    {
        return FinanceService.IsSale(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceIsInvoice(void* pVf)
    {
        return FinanceService.IsInvoice(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceIsVoid(void* pVf)
    {
        return FinanceService.IsVoid(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceIsReversal(void* pVf)
    {
        return FinanceService.IsReversal(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceIsPayment(void* pVf)
    {
        return FinanceService.IsPayment(pVf);
    }

    /// <summary>
    /// AuditReceipt and bStrict are passed through unchanged, and the service's int is returned as
    /// it is.
    /// </summary>
    internal static unsafe int FinanceCheckFinalBalanceExists(bool* AuditReceipt, int bStrict)
    {
        return FinanceService.CheckFinalBalanceExists(AuditReceipt, bStrict);
    }

    internal static unsafe int FinanceCreateStandardChartOfAccounts(HWND__* hWnd)
    {
        return FinanceService.CreateStandardChartOfAccounts(hWnd);
    }

    /// <summary>
    /// Forwards to FindTaxRateAsIntWith2DecimalPlaces, with the date passed as separate day, month
    /// and year values.
    /// </summary>
    internal static int FinanceFindTaxRateAsInt(int Code, int Day, int Month, int Year)
    {
        return FinanceService.FindTaxRateAsIntWith2DecimalPlaces(Code, Day, Month, Year);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FinanceIsAnyTaxOptionDefined()
    {
        return FinanceService.IsAnyTaxOptionDefined();
    }

    /// <summary>
    /// Forwards the option and date parts to FindTaxRateByOption and returns its result unchanged.
    /// </summary>
    internal static int FinanceFindTaxRateByOption(int Option, int Day, int Month, int Year)
    {
        return FinanceService.FindTaxRateByOption(Option, Day, Month, Year);
    }

    /// <summary>
    /// FinanceCtrl holds no state here. Construction and destruction do nothing, and the
    /// FinanceCtrl* forwarders below call the static service directly.
    /// </summary>
    internal static unsafe FinanceCtrl* ConstructFinanceCtrl(FinanceCtrl* s)
    {
        return s;
    }

    internal static unsafe void DestroyFinanceCtrl(FinanceCtrl* s)
    {
    }

    /// <summary>
    /// A second set of names for the same static FinanceService forwards as the Finance* functions
    /// above, with identical results.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceCtrlIsSale(void* pVf)
    {
        return FinanceService.IsSale(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceCtrlIsPayment(void* pVf)
    {
        return FinanceService.IsPayment(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceCtrlIsInvoice(void* pVf)
    {
        return FinanceService.IsInvoice(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceCtrlIsVoid(void* pVf)
    {
        return FinanceService.IsVoid(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FinanceCtrlIsReversal(void* pVf)
    {
        return FinanceService.IsReversal(pVf);
    }

    /// <summary>
    /// Parameters named A_0 to A_3 are passed in the same order as in
    /// FinanceCheckFinalBalanceExists and the tax-rate forwarders.
    /// </summary>
    internal static unsafe int FinanceCtrlCheckFinalBalanceExists(bool* A_0, int A_1)
    {
        return FinanceService.CheckFinalBalanceExists(A_0, A_1);
    }

    internal static unsafe int FinanceCtrlCreateStandardChartOfAccounts(HWND__* A_0)
    {
        return FinanceService.CreateStandardChartOfAccounts(A_0);
    }

    internal static int FinanceCtrlFindTaxRateAsInt(int A_0, int A_1, int A_2, int A_3)
    {
        return FinanceService.FindTaxRateAsIntWith2DecimalPlaces(A_0, A_1, A_2, A_3);
    }

    internal static int FinanceCtrlFindTaxRateByOption(int Option, int A_1, int A_2, int A_3)
    {
        return FinanceService.FindTaxRateByOption(Option, A_1, A_2, A_3);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FinanceCtrlIsAnyTaxOptionDefined()
    {
        return FinanceService.IsAnyTaxOptionDefined();
    }

    internal static unsafe AccountCtrl* ConstructAccountCtrl(AccountCtrl* s)
    {
        *(int*)s = 0;
        AccountBridge* ptr = (AccountBridge*)Module1.@new(4U);
        bool flag = false;
        AccountBridge* pThis;
        try
        {
            if (ptr != null)
            {
                pThis = Module1.ConstructAccountBridge(ptr);
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block but does not clear s, so the control must be
    /// destroyed only once.
    /// </summary>
    internal static unsafe void DestroyAccountCtrl(AccountCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            AccountBridge* ptr = (AccountBridge*)(num);
            Module1.DestroyAccountBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Runs DestroyAccountBridge; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteAccountBridge(AccountBridge* s, uint A_1)
    {
        Module1.DestroyAccountBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// A third set of names for the static FinanceService forwards, equivalent to the Finance* and
    /// FinanceCtrl* versions except where noted.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsAnyTaxOptionDefined()
    {
        return FinanceService.IsAnyTaxOptionDefined();
    }

    internal static int FindTaxRateAsIntWith2DecimalPlaces(int Code, int Day, int Month, int Year)
    {
        return FinanceService.FindTaxRateAsIntWith2DecimalPlaces(Code, Day, Month, Year);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFinancialSale(void* pVf)
    {
        return FinanceService.IsSale(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFinancialInvoice(void* pVf)
    {
        return FinanceService.IsInvoice(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFinancialVoid(void* pVf)
    {
        return FinanceService.IsVoid(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFinancialReversal(void* pVf)
    {
        return FinanceService.IsReversal(pVf);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFinancialPayment(void* pVf)
    {
        return FinanceService.IsPayment(pVf);
    }

    internal static unsafe int CheckFinalBalanceExists(bool* AuditReceipt, int bStrict)
    {
        return FinanceService.CheckFinalBalanceExists(AuditReceipt, bStrict);
    }

    /// <summary>
    /// Unlike FinanceCreateStandardChartOfAccounts and FinanceCtrlCreateStandardChartOfAccounts,
    /// this entry point calls Environment.Startup(true) first. Changes to one of the three do not
    /// carry over to the others.
    /// </summary>
    internal static unsafe int CreateStandardChartOfAccounts(HWND__* hWnd)
    {
        lorvoRa.wellatra.Environment.Startup(true);
        return FinanceService.CreateStandardChartOfAccounts(hWnd);
    }

    internal static unsafe void* CreateAccCtrl()
    {
        AccountCtrl* ptr = (AccountCtrl*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                result = Module1.ConstructAccountCtrl(ptr);
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    /// <summary>
    /// Null is ignored. Otherwise the chain is destroyed and the outer block freed.
    /// </summary>
    internal static unsafe void DeleteAccCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyAccountCtrl((AccountCtrl*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    /// <summary>
    /// Runs DestroyAccountCtrl; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteAccountCtrlObject(AccountCtrl* s, uint A_1)
    {
        Module1.DestroyAccountCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Null gives false; otherwise the control is handed to pb and its result returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AnyDebitCards(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.pb((AccountCtrl*)pCtrl);
        }
        return false;
    }

    /// <summary>
    /// Null gives false; otherwise the control is handed to pc and its result returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasDebitCards(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.pc((AccountCtrl*)pCtrl);
        }
        return false;
    }

    internal static int FindTaxRateByOption(int Option, int Day, int Month, int Year)
    {
        return FinanceService.FindTaxRateByOption(Option, Day, Month, Year);
    }

    /// <summary>
    /// Reinterprets s and reads the AccountService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe AccountService GetAccountServiceFromAutoRoot(dd* s)
    {
        return Module1.GetAccountService((de*)s);
    }

    internal static unsafe dd* InitAccountAutoRoot(dd* s, AccountService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe AccountService GetAccountService(de* s)
    {
        return (AccountService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeAccountRoot(de* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe de* InitAccountRoot(de* s, AccountService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws rather than returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasAccountService(dd* s)
    {
        int b;
        if (Module1.GetAccountService((de*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    internal static unsafe GoBDBridge* ConstructGoBDBridge(GoBDBridge* s, HWND__* hWnd)
    {
        lorvoRa.wellatra.Environment.Mailslot.Debug("Entering GoBDBridge");
        dm* ptr = (dm*)Module1.@new(4U);
        bool flag = false;
        GoBDBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new GoBDService(hWnd)));
                result = (GoBDBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through qj and frees the inner block. s is not cleared.
    /// </summary>
    internal static unsafe void DestroyGoBDBridge(GoBDBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            dm* ptr = (dm*)(num);
            Module1.qj(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Calls Show only when the slot is non-zero.
    /// </summary>
    internal static unsafe void GoBDShow(GoBDBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetGoBDService((dq*)num).Show();
        }
    }

    /// <summary>
    /// Passes s to qj; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteGoBDAutoRoot(dm* s, uint A_1)
    {
        Module1.qj(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe GoBDSetup* ConstructGoBDSetup(GoBDSetup* s, HWND__* hWnd)
    {
        *(int*)s = 0;
        lorvoRa.wellatra.Environment.Mailslot.Debug("Entering GoBDSetup");
        GoBDBridge* ptr = (GoBDBridge*)Module1.@new(4U);
        bool flag = false;
        GoBDBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructGoBDBridge(ptr, hWnd);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block without clearing s.
    /// </summary>
    internal static unsafe void DestroyGoBDSetup(GoBDSetup* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            GoBDBridge* ptr = (GoBDBridge*)(num);
            Module1.DestroyGoBDBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Runs DestroyGoBDBridge; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteGoBDBridge(GoBDBridge* s, uint A_1)
    {
        Module1.DestroyGoBDBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Same layout as ConstructGoBDBridge without the log line, holding a SaftService created for
    /// hWnd.
    /// </summary>
    internal static unsafe SaftBridge* ConstructSaftBridge(SaftBridge* s, HWND__* hWnd)
    {
        dn* ptr = (dn*)Module1.@new(4U);
        bool flag = false;
        SaftBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new SaftService(hWnd)));
                result = (SaftBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through qg and frees the inner block. s is not cleared.
    /// </summary>
    internal static unsafe void DestroySaftBridge(SaftBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            dn* ptr = (dn*)(num);
            Module1.qg(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Calls Show only when the slot is non-zero.
    /// </summary>
    internal static unsafe void SaftShow(SaftBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetSaftService((dp*)num).Show();
        }
    }

    internal static unsafe void* DeleteSaftAutoRoot(dn* s, uint A_1)
    {
        Module1.qg(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe SaftSetup* ConstructSaftSetup(SaftSetup* s, HWND__* hWnd)
    {
        *(int*)s = 0;
        SaftBridge* ptr = (SaftBridge*)Module1.@new(4U);
        bool flag = false;
        SaftBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructSaftBridge(ptr, hWnd);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block without clearing s.
    /// </summary>
    internal static unsafe void DestroySaftSetup(SaftSetup* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            SaftBridge* ptr = (SaftBridge*)(num);
            Module1.DestroySaftBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    internal static unsafe void* DeleteSaftBridge(SaftBridge* s, uint A_1)
    {
        Module1.DestroySaftBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Converts the path and calls ChartOfAccounts.ConvertFromIniToXml with false as its second
    /// argument. It returns 1 whenever that call does not throw, and a null path reaches the call
    /// as a null string.
    /// </summary>
    internal static unsafe int ExportChartOfAccounts(sbyte* pszExportFile)
    {
        lorvoRa.wellatra.Finance.ChartOfAccounts.ConvertFromIniToXml(Module1.ToManagedString(pszExportFile), false);
        return 1;
    }

    internal static unsafe void* DeleteGoBDSetupObject(GoBDSetup* s, uint A_1)
    {
        Module1.DestroyGoBDSetup(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe void* DeleteSaftSetupObject(SaftSetup* s, uint A_1)
    {
        Module1.DestroySaftSetup(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Reinterprets s and reads the SaftService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe SaftService GetSaftServiceFromAutoRoot(dn* s)
    {
        return Module1.GetSaftService((dp*)s);
    }

    internal static unsafe dn* InitSaftAutoRoot(dn* s, SaftService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    internal static unsafe GoBDService GetGoBDServiceFromAutoRoot(dm* s)
    {
        return Module1.GetGoBDService((dq*)s);
    }

    internal static unsafe dm* InitGoBDAutoRoot(dm* s, GoBDService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaftService GetSaftService(dp* s)
    {
        return (SaftService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSaftRoot(dp* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe dp* InitSaftRoot(dp* s, SaftService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws rather than returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasSaftService(dn* s)
    {
        int b;
        if (Module1.GetSaftService((dp*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    [SecuritySafeCritical]
    internal static unsafe GoBDService GetGoBDService(dq* s)
    {
        return (GoBDService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeGoBDRoot(dq* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe dq* InitGoBDRoot(dq* s, GoBDService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasGoBDService(dm* s)
    {
        int b;
        if (Module1.GetGoBDService((dq*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    /// <summary>
    /// Allocates (length + 1) * 2 bytes with AllocateMemory and fills one wide char per source byte
    /// before terminating. Example: "abc" has length 3, so 8 bytes are requested, chars 0 to 2 are
    /// filled and char 3 is set to 0. The buffer comes from AllocateMemory, which the helpers here
    /// pair with FreeMemory.
    /// </summary>
    internal static unsafe char* ToWideString(sbyte* pSrc)
    {
        int num = 0;
        sbyte* ptr = pSrc;
        if (*pSrc != 0)
        {
            do
            {
                ptr++;
            }
            while (*(byte*)ptr != 0);
        }
        int num2 = (int)(ptr - pSrc);
        uint num3;
        // A length + 1 above int.MaxValue requests uint.MaxValue bytes instead of letting the
        // doubling wrap.
        if ((uint)(num2 + 1) <= 2147483647U)
        {
            num3 = (uint)((ulong)((long)(num2 + 1) << 1));
        }
        else
        {
            num3 = uint.MaxValue;
        }
        char* ptr2 = (char*)((ulong)Module1.AllocateMemory(num3));
        // Each step starts mbtowc at the next source byte and lets it read up to MB_CUR_MAX bytes.
        // The loop advances exactly one byte and one char regardless of how many bytes mbtowc
        // consumed, so the output length equals the byte length.
        if (0 < num2)
        {
            char* ptr3 = ptr2;
            do
            {
                Module1.mbtowc(ptr3, num + pSrc, (uint)Module1.___mb_cur_max_func());
                num++;
                ptr3++;
            }
            while (num < num2);
        }
        *(short*)((ulong)((long)(num * 2) + (long)ptr2)) = 0;
        // num equals the source length at this point, so the zero written just above lands after
        // the last converted char; for an empty string it lands at index 0.
        return ptr2;
    }

    internal static unsafe int CheckEmailAddress(sbyte* pszEmailAddress)
    {
        int result;
        if (Regex.IsMatch(Module1.ToManagedString(pszEmailAddress), "[a-z0-9!#$%&'*+\\/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+\\/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)*[a-z0-9](?:[a-z0-9-]*[a-z0-9])"))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Returns 1 when the per-user registry value read below holds a non-blank string. It returns 0
    /// when the value is missing, empty or whitespace.
    /// </summary>
    internal static int IsNoahInstalled()
    {
        int result;
        // Registry.GetValue returns null here for a missing key or value. A value stored as a
        // non-string type makes the string cast throw.
        if (string.IsNullOrWhiteSpace((string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\GARSAVIK\\Config\\", "NoahPath", null)))
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Copies Size bytes from pData into a new managed array byte by byte. Size 0 gives an empty
    /// array, and a negative Size makes the array allocation throw.
    /// </summary>
    internal static unsafe int TransferBytes(int Command, byte* pData, int Size)
    {
        byte[] array = new byte[Size];
        int i = 0;
        if (0 < Size)
        {
            do
            {
                array[i] = *(pData + i);
                i++;
            }
            while (i < Size);
        }
        // Only Command 1 uses the copied bytes, passing them to PtDevice.GetZvtReceiptNumber with
        // false and returning its result. Every other command returns 0.
        if (Command == 1)
        {
            return wellatra.PtDevice.GetZvtReceiptNumber(array, false);
        }
        return 0;
    }

    internal static unsafe int ValidateXml(sbyte* pszXml, sbyte* pszXsdOrDtd, int WarningAsError)
    {
        // Any non-zero WarningAsError counts as true, so 2 behaves like 1.
        bool warningAsError = WarningAsError != 0;
        int result;
        if (!lorvoRa.wellatra.HelperFunctions.ValidateXml(Module1.ToManagedString(pszXml), Module1.ToManagedString(pszXsdOrDtd), warningAsError))
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Each of the six byte strings becomes a managed string, and null pointers become null. The
    /// helper's bool is returned as 1 or 0.
    /// </summary>
    internal static unsafe int FtpUploadFile(sbyte* pszUser, sbyte* pszPW, sbyte* pszDomain, sbyte* pszBaseAddress, sbyte* pszAddress, sbyte* pszFile)
    {
        int result;
        if (!lorvoRa.wellatra.HelperFunctions.FtpUploadFile(Module1.ToManagedString(pszUser), Module1.ToManagedString(pszPW), Module1.ToManagedString(pszDomain), Module1.ToManagedString(pszBaseAddress), Module1.ToManagedString(pszAddress), Module1.ToManagedString(pszFile)))
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// The port name is converted and passed to EposCfg.OpenDrawerViaUSB, and its bool becomes 1 or
    /// 0.
    /// </summary>
    internal static unsafe int OpenDrawerViaUSB(sbyte* pszComportName)
    {
        int result;
        if (!lorvoRa.wellatra.Finance.EposCfg.OpenDrawerViaUSB(Module1.ToManagedString(pszComportName)))
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// ResourceId is cast to ButtonKind without a range check, so values outside the enum reach the
    /// helper unchanged.
    /// </summary>
    internal static void MemoryMappedImageCollection(int ResourceId)
    {
        try
        {
            lorvoRa.wellatra.HelperFunctions.MemoryMappedImageCollection((lorvoRa.welritra.Resources.ButtonKind)ResourceId);
        }
        catch (Exception ex)
        {
            // Any exception is written to the event log at information level and not rethrown, so
            // the caller gets no sign of failure.
            lorvoRa.wellatra.Environment.EventLog.Information(ex.Message);
        }
    }

    /// <summary>
    /// Failures in the helper are logged as information and swallowed, as in
    /// MemoryMappedImageCollection.
    /// </summary>
    internal static void MemoryMappedGlobalDataPath()
    {
        try
        {
            lorvoRa.wellatra.HelperFunctions.MemoryMappedGlobalDataPath();
        }
        catch (Exception ex)
        {
            lorvoRa.wellatra.Environment.EventLog.Information(ex.Message);
        }
    }

    /// <summary>
    /// Returns nothing, and exceptions from the helper reach the caller, unlike in the two
    /// MemoryMapped wrappers above.
    /// </summary>
    internal static unsafe void CreateProcessViaNetCore(sbyte* pszFileName, sbyte* pszArguments)
    {
        lorvoRa.wellatra.HelperFunctions.CreateProcessViaNetCore(Module1.ToManagedString(pszFileName), Module1.ToManagedString(pszArguments));
    }

    internal static unsafe RkSvCtrlBridge* ConstructRkSvCtrlBridge(RkSvCtrlBridge* s)
    {
        eg* ptr = (eg*)Module1.@new(4U);
        bool flag = false;
        RkSvCtrlBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new RkSvCtrlService()));
                result = (RkSvCtrlBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through sl and frees the inner block. s is not cleared.
    /// </summary>
    internal static unsafe void DestroyRkSvCtrlBridge(RkSvCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            eg* ptr = (eg*)(num);
            Module1.sl(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Calls Open only when the slot is non-zero.
    /// </summary>
    internal static unsafe void RkSvOpen(RkSvCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetRkSvService((eh*)num).Open();
        }
    }

    /// <summary>
    /// An empty slot gives 0. Otherwise the service's bool for StoreId becomes 1 or 0.
    /// </summary>
    internal static unsafe int RkSvStartDataExist(RkSvCtrlBridge* s, int StoreId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else if (Module1.GetRkSvService((eh*)num).StartDataExist(StoreId))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Same mapping as RkSvStartDataExist: 0 for an empty slot, otherwise the service's bool as 1
    /// or 0.
    /// </summary>
    internal static unsafe int RkSvIsValid(RkSvCtrlBridge* s, int StoreId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else if (Module1.GetRkSvService((eh*)num).IsValid(StoreId))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Returns the service's byte buffer, with its length reported through SizeOfSig. An empty slot
    /// returns null, and SizeOfSig is not written here.
    /// </summary>
    internal static unsafe byte* RkSvStartSig(RkSvCtrlBridge* s, int* SizeOfSig, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
    {
        uint num = (uint)(*(int*)s);
        byte* result;
        if (num == 0U)
        {
            result = (byte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).StartSig(SizeOfSig, StoreId, PostingId, Year, Month, Day, Hour, Minute, Second);
        }
        return result;
    }

    /// <summary>
    /// pRawSig and SizeOfRaw describe an input buffer passed through unchanged. The result length
    /// comes back through SizeOfRef, and an empty slot returns null.
    /// </summary>
    internal static unsafe byte* RkSvStartRef(RkSvCtrlBridge* s, int* SizeOfRef, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRawSig, int SizeOfRaw)
    {
        uint num = (uint)(*(int*)s);
        byte* result;
        if (num == 0U)
        {
            result = (byte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).StartRef(SizeOfRef, StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, pRawSig, SizeOfRaw);
        }
        return result;
    }

    /// <summary>
    /// The posting id and date and time parts are passed through. An empty slot returns 0.
    /// </summary>
    internal static unsafe int RkSvRegStartSig(RkSvCtrlBridge* s, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).RegStartSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second);
        }
        return result;
    }

    /// <summary>
    /// Same pass-through as RkSvRegStartSig; an empty slot returns 0.
    /// </summary>
    internal static unsafe int RkSvRegStoppSig(RkSvCtrlBridge* s, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).RegStoppSig(StoreId, PostingId, Year, Month, Day, Hour, Minute, Second);
        }
        return result;
    }

    /// <summary>
    /// Passes every argument through in order, including the reference signature buffer, the 64-bit
    /// Counter and the five amounts. An empty slot returns null without writing SizeOfSig.
    /// </summary>
    internal static unsafe byte* RkSvCreateSig(RkSvCtrlBridge* s, int* SizeOfSig, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRefSig, int SizeOfRef, long Counter, int StdAmt, int Red1Amt, int Red2Amt, int ZeroAmt, int SpecAmt)
    {
        uint num = (uint)(*(int*)s);
        byte* result;
        if (num == 0U)
        {
            result = (byte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).CreateSig(SizeOfSig, StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, pRefSig, SizeOfRef, Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt);
        }
        return result;
    }

    /// <summary>
    /// Like RkSvCreateSig but also passes the raw signature buffer, with the length returned
    /// through SizeOfNxt. An empty slot returns null.
    /// </summary>
    internal static unsafe byte* RkSvCreateRef(RkSvCtrlBridge* s, int* SizeOfNxt, int StoreId, uint PostingId, int Year, int Month, int Day, int Hour, int Minute, int Second, byte* pRefSig, int SizeOfRef, byte* pRawSig, int SizeOfRaw, long Counter, int StdAmt, int Red1Amt, int Red2Amt, int ZeroAmt, int SpecAmt)
    {
        uint num = (uint)(*(int*)s);
        byte* result;
        if (num == 0U)
        {
            result = (byte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).CreateRef(SizeOfNxt, StoreId, PostingId, Year, Month, Day, Hour, Minute, Second, pRefSig, SizeOfRef, pRawSig, SizeOfRaw, Counter, StdAmt, Red1Amt, Red2Amt, ZeroAmt, SpecAmt);
        }
        return result;
    }

    /// <summary>
    /// The four int pointers are handed to the service as output slots, and its bool becomes 1 or
    /// 0. An empty slot returns 0 without any call.
    /// </summary>
    internal static unsafe int RkSvComputeBalances(RkSvCtrlBridge* s, void* pVf, int* RevenueAmountStandardRated, int* RevenueAmountReducedRated, int* RevenueAmountZeroTaxRated, int* RevenueAmountTaxExempt)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else if (Module1.GetRkSvService((eh*)num).ComputeBalances(pVf, RevenueAmountStandardRated, RevenueAmountReducedRated, RevenueAmountZeroTaxRated, RevenueAmountTaxExempt))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns null. Otherwise the service's byte string for pVf is returned as it
    /// is.
    /// </summary>
    internal static unsafe sbyte* RkSvSignatureAsQrc(RkSvCtrlBridge* s, void* pVf)
    {
        uint num = (uint)(*(int*)s);
        sbyte* result;
        if (num == 0U)
        {
            result = (sbyte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).SignatureAsQrc(pVf);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns null, as in RkSvSignatureAsQrc.
    /// </summary>
    internal static unsafe sbyte* RkSvSignatureAsJws(RkSvCtrlBridge* s, void* pVf)
    {
        uint num = (uint)(*(int*)s);
        sbyte* result;
        if (num == 0U)
        {
            result = (sbyte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).SignatureAsJws(pVf);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns 0. Otherwise the service's int is returned unchanged.
    /// </summary>
    internal static unsafe int RkSvIsCertificateAvailable(RkSvCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).IsCertificateAvailable();
        }
        return result;
    }

    /// <summary>
    /// The serial number's length comes back through SizeOfSNo. An empty slot returns null without
    /// writing it.
    /// </summary>
    internal static unsafe byte* RkSvGetSerialNo(RkSvCtrlBridge* s, int* SizeOfSNo, int StoreId)
    {
        uint num = (uint)(*(int*)s);
        byte* result;
        if (num == 0U)
        {
            result = (byte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).GetSerialNo(SizeOfSNo, StoreId);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns null. Otherwise the service's string for StoreId is returned.
    /// </summary>
    internal static unsafe sbyte* RkSvGetAESKeyAsString(RkSvCtrlBridge* s, int StoreId)
    {
        uint num = (uint)(*(int*)s);
        sbyte* result;
        if (num == 0U)
        {
            result = (sbyte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).GetAESKeyAsString(StoreId);
        }
        return result;
    }

    /// <summary>
    /// SerialNo is passed through as a byte string. An empty slot returns null.
    /// </summary>
    internal static unsafe sbyte* RkSvGetStartInfo(RkSvCtrlBridge* s, int StoreId, uint PostingId, sbyte* SerialNo)
    {
        uint num = (uint)(*(int*)s);
        sbyte* result;
        if (num == 0U)
        {
            result = (sbyte*)((ulong)0L);
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).GetStartInfo(StoreId, PostingId, SerialNo);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns 0. Otherwise the service's Resign result for StoreId is returned.
    /// </summary>
    internal static unsafe int RkSvResign(RkSvCtrlBridge* s, int StoreId)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = 0;
        }
        else
        {
            result = Module1.GetRkSvService((eh*)num).Resign(StoreId);
        }
        return result;
    }

    /// <summary>
    /// Passes s to sl; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteRkSvAutoRoot(eg* s, uint A_1)
    {
        Module1.sl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe RkSvCtrl* ConstructRkSvCtrl(RkSvCtrl* s)
    {
        *(int*)s = 0;
        RkSvCtrlBridge* ptr = (RkSvCtrlBridge*)Module1.@new(4U);
        bool flag = false;
        RkSvCtrlBridge* pThis;
        try
        {
            if (ptr != null)
            {
                pThis = Module1.ConstructRkSvCtrlBridge(ptr);
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block without clearing s.
    /// </summary>
    internal static unsafe void DestroyRkSvCtrl(RkSvCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            RkSvCtrlBridge* ptr = (RkSvCtrlBridge*)(num);
            Module1.DestroyRkSvCtrlBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    internal static unsafe void* DeleteRkSvCtrlBridge(RkSvCtrlBridge* s, uint A_1)
    {
        Module1.DestroyRkSvCtrlBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe void* CreateRkSvCtrl()
    {
        RkSvCtrl* ptr = (RkSvCtrl*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                result = Module1.ConstructRkSvCtrl(ptr);
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    internal static unsafe void DeleteRkSvCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyRkSvCtrl((RkSvCtrl*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    internal static unsafe void* DeleteRkSvCtrlObject(RkSvCtrl* s, uint A_1)
    {
        Module1.DestroyRkSvCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Null gives 0; otherwise the control is handed to sf.
    /// </summary>
    internal static unsafe int IsCertificateAvailableRkSvCtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.sf((RkSvCtrl*)pCtrl);
        }
        return 0;
    }

    /// <summary>
    /// Null is ignored; other pointers go to the single-argument FreeMemory.
    /// </summary>
    internal static unsafe void CleanupByteArray(byte* pItems)
    {
        if (pItems != null)
        {
            Module1.FreeMemory((void*)pItems);
        }
    }

    /// <summary>
    /// Same as CleanupByteArray, for byte-string buffers.
    /// </summary>
    internal static unsafe void CleanupCharArray(sbyte* pItems)
    {
        if (pItems != null)
        {
            Module1.FreeMemory((void*)pItems);
        }
    }

    internal static unsafe RkSvCtrlService GetRkSvServiceFromAutoRoot(eg* s)
    {
        return Module1.GetRkSvService((eh*)s);
    }

    internal static unsafe eg* InitRkSvAutoRoot(eg* s, RkSvCtrlService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe RkSvCtrlService GetRkSvService(eh* s)
    {
        return (RkSvCtrlService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot so the freed value is not read as a live handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRkSvRoot(eh* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe eh* InitRkSvRoot(eh* s, RkSvCtrlService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws rather than returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasRkSvService(eg* s)
    {
        int b;
        if (Module1.GetRkSvService((eh*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    internal static unsafe SepaBridge* ConstructSepaBridge(SepaBridge* s)
    {
        ep* ptr = (ep*)Module1.@new(4U);
        bool flag = false;
        SepaBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new SepaService()));
                result = (SepaBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    internal static unsafe void DestroySepaBridge(SepaBridge* s)
    {
    }

    /// <summary>
    /// Shows the dialog only when s holds a non-zero block address. The window handle is wrapped in
    /// an IntPtr, and pDBKeys goes through SepaService.Copy first.
    /// </summary>
    internal static unsafe void SepaBridgeShowDialog(SepaBridge* s, HWND__* hWnd, void* pDBKeys)
    {
        if (*(int*)s != 0)
        {
            Module1.GetSepaService((eq*)(*(int*)s)).ShowDialog(new IntPtr(hWnd), SepaService.Copy((cb*)pDBKeys));
        }
    }

    /// <summary>
    /// Builds a temporary bridge, shows the dialog once and releases the outer block. It returns 1
    /// whenever nothing throws.
    /// </summary>
    internal static unsafe int OpenSepaDialog(HWND__* hWnd, void* pDBKeys)
    {
        SepaBridge* ptr = (SepaBridge*)Module1.@new(4U);
        bool flag = false;
        SepaBridge* ptr2;
        try
        {
            if (ptr != null)
            {
                ptr2 = Module1.ConstructSepaBridge(ptr);
            }
            else
            {
                ptr2 = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        // The first 4 bytes of ptr2 are read directly, so this relies on the @new above having
        // returned a block.
        if (*(int*)ptr2 != 0)
        {
            Module1.GetSepaService((eq*)(*(int*)ptr2)).ShowDialog(new IntPtr(hWnd), SepaService.Copy((cb*)pDBKeys));
        }
        // Only the outer block is released; the handle block created by ConstructSepaBridge is not
        // passed to delete.
        Module1.delete(ptr2, 4U);
        return 1;
    }

    internal static unsafe void* DeleteSepaBridge(SepaBridge* s, uint A_1)
    {
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Same sequence as OpenSepaDialog, except that Copy receives a null key pointer instead of
    /// caller data.
    /// </summary>
    internal static unsafe int OpenSepaArchive(HWND__* hWnd)
    {
        SepaBridge* ptr = (SepaBridge*)Module1.@new(4U);
        bool flag = false;
        SepaBridge* ptr2;
        try
        {
            if (ptr != null)
            {
                ptr2 = Module1.ConstructSepaBridge(ptr);
            }
            else
            {
                ptr2 = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        if (*(int*)ptr2 != 0)
        {
            Module1.GetSepaService((eq*)(*(int*)ptr2)).ShowDialog(new IntPtr(hWnd), SepaService.Copy((cb*)null));
        }
        Module1.delete(ptr2, 4U);
        return 1;
    }

    /// <summary>
    /// Reinterprets s and reads the SepaService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe SepaService GetSepaServiceFromAutoRoot(ep* s)
    {
        return Module1.GetSepaService((eq*)s);
    }

    internal static unsafe ep* InitSepaAutoRoot(ep* s, SepaService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SepaService GetSepaService(eq* s)
    {
        return (SepaService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeSepaRoot(eq* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe eq* InitSepaRoot(eq* s, SepaService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    internal static unsafe int PrintReceiptFromTLV(byte* pTlv, int Size, sbyte* pszDevice)
    {
        return 0;
    }

    /// <summary>
    /// Size is cast to uint, so -1 would arrive as 4294967295. The service's bool becomes 1 or 0.
    /// </summary>
    internal static unsafe int PrintReceiptFromEFT(byte* pTlv, int Size, sbyte* pszDevice)
    {
        int result;
        if (!EFTPrintService.PrintReceiptFromEft(pTlv, (uint)Size, pszDevice))
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Returns the service's array of byte-string pointers unchanged.
    /// </summary>
    internal static unsafe sbyte** GetPrintQueries()
    {
        return PrintService.EnumPrintQueries();
    }

    /// <summary>
    /// Null is ignored; otherwise the single buffer goes to FreeMemory.
    /// </summary>
    internal static unsafe void ClearChar1Array(sbyte* pPrintQuery)
    {
        if (pPrintQuery != null)
        {
            Module1.FreeMemory((void*)pPrintQuery);
        }
    }

    /// <summary>
    /// Only the outer pointer array is passed to FreeMemory. The strings it points to are not
    /// released here.
    /// </summary>
    internal static unsafe void ClearChar2Array(sbyte** pPrintQuery)
    {
        if (pPrintQuery != null)
        {
            Module1.FreeMemory((void*)pPrintQuery);
        }
    }

    internal static unsafe TSEDialogCtrlBridge* ConstructTSEDialogCtrlBridge(TSEDialogCtrlBridge* s, HWND__* hWnd)
    {
        lorvoRa.wellatra.Environment.Mailslot.Debug("Entering GoBDBridge");
        ff* ptr = (ff*)Module1.@new(4U);
        bool flag = false;
        TSEDialogCtrlBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new TSEDialogervice((System.IntPtr)(void*)hWnd)));
                result = (TSEDialogCtrlBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through va and frees the inner block. s is not cleared.
    /// </summary>
    internal static unsafe void DestroyTSEDialogCtrlBridge(TSEDialogCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            ff* ptr = (ff*)(num);
            Module1.va(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// Calls Show only when the slot is non-zero.
    /// </summary>
    internal static unsafe void TSEDialogShow(TSEDialogCtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            Module1.GetTSEDialogService((fi*)num).Show();
        }
    }

    internal static unsafe void* DeleteTSEDialogAutoRoot(ff* s, uint A_1)
    {
        Module1.va(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe TSEDialogCtrl* ConstructTSEDialogCtrl(TSEDialogCtrl* s, HWND__* hWnd)
    {
        *(int*)s = 0;
        lorvoRa.wellatra.Environment.Mailslot.Debug("Entering GoBDSetup");
        TSEDialogCtrlBridge* ptr = (TSEDialogCtrlBridge*)Module1.@new(4U);
        bool flag = false;
        TSEDialogCtrlBridge* pCtrl;
        try
        {
            if (ptr != null)
            {
                pCtrl = Module1.ConstructTSEDialogCtrlBridge(ptr, hWnd);
            }
            else
            {
                pCtrl = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pCtrl;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block without clearing s.
    /// </summary>
    internal static unsafe void DestroyTSEDialogCtrl(TSEDialogCtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            TSEDialogCtrlBridge* ptr = (TSEDialogCtrlBridge*)(num);
            Module1.DestroyTSEDialogCtrlBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    internal static unsafe void* DeleteTSEDialogCtrlBridge(TSEDialogCtrlBridge* s, uint A_1)
    {
        Module1.DestroyTSEDialogCtrlBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe TSECtrlBridge* ConstructTSECtrlBridge(TSECtrlBridge* s)
    {
        fg* ptr = (fg*)Module1.@new(4U);
        bool flag = false;
        TSECtrlBridge* result;
        try
        {
            if (ptr != null)
            {
                *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new TSECtrlService()));
                result = (TSECtrlBridge*)ptr;
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)result;
        return s;
    }

    /// <summary>
    /// Cleans up through ux and frees the inner block. s is not cleared.
    /// </summary>
    internal static unsafe void DestroyTSECtrlBridge(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            fg* ptr = (fg*)(num);
            Module1.ux(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    /// <summary>
    /// The TSE forwarders use -1 as their empty-slot result where most other bridges use 0.
    /// Otherwise the service's TSEInit result is returned.
    /// </summary>
    internal static unsafe int TSEInit(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).TSEInit();
        }
        return result;
    }

    /// <summary>
    /// clientID is passed through as a byte string; an empty slot returns -1.
    /// </summary>
    internal static unsafe int TSEAddClient(TSECtrlBridge* s, sbyte* clientID)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).TSEAddClient(clientID);
        }
        return result;
    }

    /// <summary>
    /// The date comes back as a 64-bit value, with -1 for an empty slot. TSEGetStartDate below
    /// follows the same rule.
    /// </summary>
    internal static unsafe long TSEGetExpirationDate(TSECtrlBridge* s, sbyte* serial)
    {
        uint num = (uint)(*(int*)s);
        long result;
        if (num == 0U)
        {
            result = -1L;
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetTseExpirationDateBySerialNumber(serial);
        }
        return result;
    }

    internal static unsafe long TSEGetStartDate(TSECtrlBridge* s, sbyte* serial)
    {
        uint num = (uint)(*(int*)s);
        long result;
        if (num == 0U)
        {
            result = -1L;
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetTseStartDateBySerialNumber(serial);
        }
        return result;
    }

    /// <summary>
    /// pubkey and pubkey_len are output slots passed to the service unchanged. An empty slot
    /// returns -1 and leaves them as they were.
    /// </summary>
    internal static unsafe int TSEGetPublicKey(TSECtrlBridge* s, sbyte* serial, byte** pubkey, uint* pubkey_len)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetTSEPublicKeyBySerialNumber(serial, pubkey, pubkey_len);
        }
        return result;
    }

    /// <summary>
    /// An empty slot returns -1. Otherwise the service's count is returned.
    /// </summary>
    internal static unsafe int TSEGetNumberOfTSEs(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetNumberOfTSEs();
        }
        return result;
    }

    /// <summary>
    /// cert and cert_len are output slots passed through, as in TSEGetPublicKey. An empty slot
    /// returns -1.
    /// </summary>
    internal static unsafe int TSEGetCertificate(TSECtrlBridge* s, sbyte* serial, byte** cert, uint* cert_len)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetTSECertificateBySerialNumber(serial, cert, cert_len);
        }
        return result;
    }

    /// <summary>
    /// An empty slot gives false. Otherwise the service's status for the serial is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TSEGetStatus(TSECtrlBridge* s, sbyte* serial)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetTSEService((fh*)num).GetStatusTSE(serial);
    }

    /// <summary>
    /// An empty slot returns -1. Otherwise the service's type value for the serial is returned.
    /// </summary>
    internal static unsafe int TSEGetType(TSECtrlBridge* s, sbyte* serial)
    {
        uint num = (uint)(*(int*)s);
        int result;
        if (num == 0U)
        {
            result = unchecked(-1);
        }
        else
        {
            result = Module1.GetTSEService((fh*)num).GetTSEType(serial);
        }
        return result;
    }

    /// <summary>
    /// An empty slot gives false, as it does for TSEIsCloud and TSECtrlBackup below.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TSEIsServerAPI(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetTSEService((fh*)num).IsServerAPI();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TSEIsCloud(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetTSEService((fh*)num).IsCloud();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TSECtrlBackup(TSECtrlBridge* s)
    {
        uint num = (uint)(*(int*)s);
        return num != 0U && Module1.GetTSEService((fh*)num).TseBackup();
    }

    /// <summary>
    /// Passes s to ux; bit 0 of A_1 decides whether the block is released.
    /// </summary>
    internal static unsafe void* DeleteTSEAutoRoot(fg* s, uint A_1)
    {
        Module1.ux(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe TSECtrl* ConstructTSECtrl(TSECtrl* s)
    {
        *(int*)s = 0;
        TSECtrlBridge* ptr = (TSECtrlBridge*)Module1.@new(4U);
        bool flag = false;
        TSECtrlBridge* pThis;
        try
        {
            if (ptr != null)
            {
                pThis = Module1.ConstructTSECtrlBridge(ptr);
            }
            else
            {
                pThis = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        *(int*)s = (int)pThis;
        return s;
    }

    /// <summary>
    /// Destroys the bridge and frees its block without clearing s.
    /// </summary>
    internal static unsafe void DestroyTSECtrl(TSECtrl* s)
    {
        uint num = (uint)(*(int*)s);
        if (num != 0U)
        {
            TSECtrlBridge* ptr = (TSECtrlBridge*)(num);
            Module1.DestroyTSECtrlBridge(ptr);
            Module1.delete(ptr, 4U);
        }
    }

    internal static unsafe void* DeleteTSECtrlBridge(TSECtrlBridge* s, uint A_1)
    {
        Module1.DestroyTSECtrlBridge(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    internal static unsafe void* CreateTSECtrl()
    {
        TSECtrl* ptr = (TSECtrl*)Module1.@new(4U);
        bool flag = false;
        void* result;
        try
        {
            if (ptr != null)
            {
                result = Module1.ConstructTSECtrl(ptr);
            }
            else
            {
                result = null;
            }
            flag = true;
        }
        catch
        {
            if (!flag)
            {
                Module1.delete(ptr, 4U);
            }
            throw;
        }
        return result;
    }

    /// <summary>
    /// Runs DestroyTSEDialogCtrl; bit 0 of A_1 decides whether the block at s is released.
    /// </summary>
    internal static unsafe void* DeleteTSEDialogCtrlObject(TSEDialogCtrl* s, uint A_1)
    {
        Module1.DestroyTSEDialogCtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Null is ignored. Otherwise the chain is destroyed and the outer block freed.
    /// </summary>
    internal static unsafe void DeleteTSECtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            Module1.DestroyTSECtrl((TSECtrl*)pCtrl);
            Module1.delete(pCtrl, 4U);
        }
    }

    internal static unsafe void* DeleteTSECtrlObject(TSECtrl* s, uint A_1)
    {
        Module1.DestroyTSECtrl(s);
        if ((A_1 & 1U) != 0U)
        {
            Module1.delete(s, 4U);
        }
        return s;
    }

    /// <summary>
    /// Null returns -1, matching TSEInit's empty-slot value; otherwise the control is handed to uf.
    /// </summary>
    internal static unsafe int InitTSECtrl(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.uf((TSECtrl*)pCtrl);
        }
        return unchecked(-1);
    }

    /// <summary>
    /// Null returns -1; otherwise the control is handed to un.
    /// </summary>
    internal static unsafe int GetNumberOfTSEs(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.un((TSECtrl*)pCtrl);
        }
        return unchecked(-1);
    }

    /// <summary>
    /// Null gives false; otherwise the result of us is returned. IsCloud and TseBackup below do the
    /// same with ut and uu.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsServerAPI(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.us((TSECtrl*)pCtrl);
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsCloud(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.ut((TSECtrl*)pCtrl);
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TseBackup(void* pCtrl)
    {
        if (pCtrl != null)
        {
            return Module1.uu((TSECtrl*)pCtrl);
        }
        return false;
    }

    /// <summary>
    /// Reinterprets s and reads the TSECtrlService handle from its first 4 bytes.
    /// </summary>
    internal static unsafe TSECtrlService GetTSEServiceFromAutoRoot(fg* s)
    {
        return Module1.GetTSEService((fh*)s);
    }

    internal static unsafe fg* InitTSEAutoRoot(fg* s, TSECtrlService _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Reinterprets s and reads the TSEDialogervice handle from its first 4 bytes.
    /// </summary>
    internal static unsafe TSEDialogervice GetTSEDialogServiceFromAutoRoot(ff* s)
    {
        return Module1.GetTSEDialogService((fi*)s);
    }

    internal static unsafe ff* InitTSEDialogAutoRoot(ff* s, TSEDialogervice _ptr)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(_ptr));
        return s;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target. A zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe TSECtrlService GetTSEService(fh* s)
    {
        return (TSECtrlService)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeTSERoot(fh* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe fh* InitTSERoot(fh* s, TSECtrlService t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws rather than returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTSEService(fg* s)
    {
        int b;
        if (Module1.GetTSEService((fh*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }

    /// <summary>
    /// Converts the slot back to a GCHandle and casts its Target to TSEDialogervice. A zero slot
    /// throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe TSEDialogervice GetTSEDialogService(fi* s)
    {
        return (TSEDialogervice)((GCHandle)new IntPtr(*(int*)s)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeTSEDialogRoot(fi* s)
    {
        ((GCHandle)new IntPtr(*(int*)s)).Free();
        *(int*)s = 0;
    }

    internal static unsafe fi* InitTSEDialogRoot(fi* s, TSEDialogervice t)
    {
        *(int*)s = (int)GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return s;
    }

    /// <summary>
    /// True when the Target is non-null. A zero slot throws rather than returning false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasTSEDialogService(ff* s)
    {
        int b;
        if (Module1.GetTSEDialogService((fi*)s) != null)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return (byte)b != 0;
    }
}
