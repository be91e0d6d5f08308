/*
 * One shared do-nothing IDisposable; the private constructor makes Instance its only object.
 */
using System;

namespace Minoza.Model.Tool
{
    class NullDisposable : IDisposable
    {
        public static NullDisposable Instance = new NullDisposable();
        private NullDisposable()
        {
        }

        public void Dispose()
        {
        }
    }
}
