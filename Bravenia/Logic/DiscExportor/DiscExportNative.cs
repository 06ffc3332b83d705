/*
 * Lets native code call back into managed objects through a raw pointer: each struct is a block of
 * unmanaged memory holding a GCHandle to one managed callback. Create allocates the block and
 * handle, the static forwarders resolve the handle and call the managed method, and Delete
 * releases both. Each pointer from Create needs exactly one Delete, after the last forwarded call.
 */
using System;
using System.Runtime.InteropServices;

namespace Bravenia.Logic.DiscExportor
{
	/// <summary>
	/// Native callback through which a record reaches IDiscExportCallbackRef.StartAuthoring: a
	/// GCHandle of the managed callback.
	/// </summary>
	internal struct DiscExportCallbackImpl
	{
		public IntPtr m_pCallback;

		public static unsafe DiscExportCallbackImpl* Create(IDiscExportCallbackRef callback) {
			DiscExportCallbackImpl* pCallback = (DiscExportCallbackImpl*)Marshal.AllocHGlobal(sizeof(DiscExportCallbackImpl));
			// The default GCHandle keeps the callback object from being collected while native
			// code holds the pointer; only Delete releases it.
			pCallback->m_pCallback = (IntPtr)GCHandle.Alloc(callback);
			return pCallback;
		}

		public static unsafe void Delete(DiscExportCallbackImpl* pCallback) {
			((GCHandle)pCallback->m_pCallback).Free();
			// The handle is read out of the block, so it is freed first; the block goes after, and
			// the pointer is dangling from then on.
			Marshal.FreeHGlobal((IntPtr)pCallback);
		}

		/// <summary>
		/// Resolves the handle's target on every call and casts it back to the callback interface.
		/// </summary>
		public static unsafe void StartAuthoring(DiscExportCallbackImpl* pCallback, uint transcoderCaps) {
			((IDiscExportCallbackRef)((GCHandle)pCallback->m_pCallback).Target).StartAuthoring(transcoderCaps);
		}
	}

	/// <summary>
	/// Native callback through which a record tells IFileConvertCallbackRef to stop: a GCHandle of
	/// the managed callback.
	/// </summary>
	internal struct FileConvertCallbackImpl
	{
		public IntPtr m_pCallback;

		public static unsafe FileConvertCallbackImpl* Create(IFileConvertCallbackRef callback) {
			FileConvertCallbackImpl* pCallback = (FileConvertCallbackImpl*)Marshal.AllocHGlobal(sizeof(FileConvertCallbackImpl));
			pCallback->m_pCallback = (IntPtr)GCHandle.Alloc(callback);
			return pCallback;
		}

		public static unsafe void Delete(FileConvertCallbackImpl* pCallback) {
			((GCHandle)pCallback->m_pCallback).Free();
			Marshal.FreeHGlobal((IntPtr)pCallback);
		}

		public static unsafe void NotifyStopProgram(FileConvertCallbackImpl* pCallback, stopProgram method) {
			((IFileConvertCallbackRef)((GCHandle)pCallback->m_pCallback).Target).NotifyStopProgram(method);
		}
	}
}
