/*
 * Provides an Initialize entry point and constructors, all with empty bodies and each marked
 * NoInlining.
 */
namespace ModuleSupport
{
    internal class ModuleInitializer
    {
        private static bool initialized = false;
        /// <summary>
        /// NoInlining keeps each call to this empty method as a real call, so the JIT cannot inline
        /// it away.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModuleInitializer()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ModuleInitializer()
        {
        }
    }
}
