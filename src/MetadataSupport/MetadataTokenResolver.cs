/*
 * Turns integer metadata tokens into runtime type and field handles, resolving them only against
 * the first module of the assembly that declares this class.
 */
using System;

namespace MetadataSupport
{
internal class MetadataTokenResolver
	{
		/// <summary>
		/// Set once by the static initializer, so tokens passed to either method must come from
		/// this same module.
		/// </summary>
		internal static ModuleHandle CurrentModule = typeof(MetadataTokenResolver).Assembly.GetModules()[0].ModuleHandle;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			return CurrentModule.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle GetFieldHandle(int token)
		{
			return CurrentModule.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MetadataTokenResolver()
		{
		}
	};
}
