/*
 * exception_ptr is an 8-byte sequential struct. Its assignment and destructor operators pass raw
 * pointers to Module1.__ExceptionPtrCopy and __ExceptionPtrDestroy.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct exception_ptr
    {
		[SpecialName]
		public unsafe static void op_Assign(exception_ptr* A_0, exception_ptr* A_1)
		{
			Module1.__ExceptionPtrCopy((void*)A_0, (void*)A_1);
		}

		[SpecialName]
		public static unsafe void op_Destructor(exception_ptr* A_0)
		{
			Module1.__ExceptionPtrDestroy((void*)A_0);
		}
	}
}
