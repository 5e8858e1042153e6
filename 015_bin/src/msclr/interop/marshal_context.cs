/*
 * marshal_context owns the unmanaged memory made by its conversions. marshal_as hands its cleanup
 * list to marshal_helper. Dispose then walks that list and disposes every entry that implements
 * IDisposable, skipping all other entries. Dispose(false) releases nothing.
 */
using System;
using System.Collections.Generic;

namespace msclr
{
    namespace interop
    {
        internal partial class marshal_context : IDisposable
        {
            /// <summary>
            /// This list is the only link from the context to the nodes that hold unmanaged
            /// buffers, so entries must stay here until the context is disposed.
            /// </summary>
            internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

            public marshal_context()
            {
            }

            private void Cleanup()
            {
                foreach (var item in _clean_up_list)
                {
                    if (item is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.Cleanup();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Returns an unmanaged byte string and passes _clean_up_list to the helper, so the
            /// memory behind the result is meant to live as long as this context.
            /// </summary>
            public unsafe sbyte* marshal_as(string* _from)
            {
                return marshal_helper.marshal_as(_from, _clean_up_list);
            }

            public partial class marshal_helper
            {
            }

            public class marshal_node
            {
            }
        }
    }
}
