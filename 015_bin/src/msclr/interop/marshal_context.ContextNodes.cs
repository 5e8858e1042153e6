/*
 * Two disposable nodes each hold one unmanaged buffer and release it when disposed.
 * context_node_ansi passes its _ptr to Module1.wdn. context_node_unicode allocates a UTF-16 copy
 * of a string in its constructor and frees it with Marshal.FreeHGlobal. In both classes the
 * disposing and non-disposing paths call the same release, and the public Dispose suppresses
 * finalization once that release has run.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr
{
    namespace interop
    {
        internal class context_node_ansi : context_node_base, IDisposable
        {
            private unsafe sbyte* _ptr;

            private unsafe void Destroy()
            {
                Module1.wdn((void*)_ptr);
            }

            private unsafe void have_finialize()
            {
                Module1.wdn((void*)_ptr);
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual unsafe void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Module1.wdn((void*)this._ptr);
                }
                else
                {
                    this.have_finialize();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        internal class context_node_unicode : context_node_base, IDisposable
        {
            private IntPtr _ip;

            /// <summary>
            /// The caller's char* slot receives the address of the unmanaged copy, which stays
            /// valid only until this node releases it. For a null string, StringToHGlobalUni
            /// returns IntPtr.Zero, so the slot gets null and the release step frees nothing.
            /// </summary>
            public unsafe context_node_unicode(char** _to_object, string _from_object)
            {
                IntPtr ip = Marshal.StringToHGlobalUni(_from_object);
                this._ip = ip;

                *_to_object = (char*)this._ip.ToPointer();
            }

            private void Destroy()
            {
                have_finialize();
            }

            private void have_finialize()
            {
                // This check skips the free when the allocation produced IntPtr.Zero.
                if (this._ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this._ip);
                }
            }

            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.have_finialize();
                }
                else
                {
                    this.have_finialize();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
