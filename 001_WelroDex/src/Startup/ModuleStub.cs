/*
 * Declares a class whose static constructor, instance constructor and Prepare method are all
 * empty; NoInlining keeps each one a distinct call.
 */
using System.Management;
using System.Runtime.CompilerServices;
using Startup;

namespace Startup
{
    internal class ModuleStub
    {
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Prepare()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModuleStub()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModuleStub()
        {

        }
    }
}
