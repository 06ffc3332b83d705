using System;
using System.Runtime.InteropServices;
using Bravenia.Logic.ProjectManagement;
using Bravenia.Model;
using Bravenia.Utility;
using ASProxy;

namespace Bravenia.Logic.DiscExportor {
	/// <summary>
	/// Holds one drive's disk-space shortfall from a space check; GetErrorDriveInfo copies it field
	/// by field into a caller-supplied instance.
	/// </summary>
	public class DiskSpaceCheckErrorInfo {
		public int driveId;
		public uint freeDiskSpace;
		public uint requiredDiskSpace;
	}

	public partial class DiscExport : IDiscExport, IDiscExportCallbackRef, IPowerObserverCLI, IDisposable {
		/// <summary>
		/// Upper bound on wait attempts; static but not const, so it could be changed at run time.
		/// </summary>
		private static int MAX_WAIT_TIMES = 10;

		private IAuthoringServerProxy m_pAuthoringServerProxy;
		private IDiscImageProxy m_pDiscImageProxy;
		private IBurningProxy m_pBurningProxy;
		private IEstimateProxy m_pEstimateProxy;
		private IDriveProxy m_pDriveProxy;
		private IUpdateProxy m_pUpdateProxy;
		private IHardwareTranscoderProxy m_pHardwareTranscoderProxy;
		/// <summary>
		/// Raw native pointers: the garbage collector never frees what they point to, so release
		/// must happen explicitly through Dispose.
		/// </summary>
		private unsafe CDeviceDetector* m_pDeviceDetector;
		private unsafe DeviceDetectCallbackImpl* m_pDeviceCallback;
		private unsafe DiscExportCallbackImpl* m_discExportCallback;
		private unsafe FileConvertCallbackImpl* m_pFileConvertCallback;
		private IBurningCallbackRef m_pBurningCallback;
		private IProjectConverter m_pProjectConverter;
		private DISC_FORMAT m_discFormat;
		private PowerManager m_powerManager;
		private const string m_type = "DiscExport";
		private IInfoOnDiscProxy m_pInfoOnDiscProxy;
		private DiskSpaceCheckErrorInfo m_pDiscSpaceCheckErrorInfo;
		private int m_errorDriveCount;
		private uint m_LastErrorID;
		/// <summary>
		/// Drive letter kept as a signed byte to match the sbyte drive arguments used across the
		/// export interface.
		/// </summary>
		private sbyte m_drive;
		private System.Threading.Thread m_pEjectThread;

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetAuthoringServerInterface(IAuthoringServerProxy pAuthoringServerProxy) {
			bool result;
			if (pAuthoringServerProxy != null) {
				this.m_pAuthoringServerProxy = pAuthoringServerProxy;
				// Order matters: the burning, estimate, info-on-disc and update proxies all come
				// from the disc image proxy, so it must be fetched first.
				this.m_pDiscImageProxy = this.m_pAuthoringServerProxy.GetDiscImageProxyInterface();
				this.m_pBurningProxy = this.m_pDiscImageProxy.GetBurningProxyInterface();
				this.m_pEstimateProxy = this.m_pDiscImageProxy.GetEstimateProxyInterface();
				this.m_pInfoOnDiscProxy = this.m_pDiscImageProxy.GetInfoOnDiscInterface();
				this.m_pDriveProxy = this.m_pAuthoringServerProxy.GetDriveProxyInterface();
				this.m_pUpdateProxy = this.m_pDiscImageProxy.GetUpdateInterface();
				this.m_pHardwareTranscoderProxy = this.m_pAuthoringServerProxy.GetHardwareTranscoderInterface();
				result = true;
			}
			else {
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetProjectConverterInterface(IProjectConverter projectConverter) {
			bool result;
			if (projectConverter != null) {
				this.m_pProjectConverter = projectConverter;
				result = true;
			}
			else {
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool CreateAuthoringServer2(LangType language) {
			bool result;
			if (this.m_pAuthoringServerProxy != null) {
				this.m_pAuthoringServerProxy.CreateAuthoringServer2(language);
				result = true;
			}
			else {
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool StopDiscWatcher() {
			bool result;
			// Returns false rather than throwing when no detector exists, so callers can stop the
			// watcher before CreateDetector has run.
			if (this.m_pDeviceDetector != null) {
				DeviceDetectorNative.Stop(this.m_pDeviceDetector);
				result = true;
			}
			else {
				result = false;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool StartDiscWatcher() {
			bool result;
			if (this.m_pDeviceDetector != null) {
				DeviceDetectorNative.Start(this.m_pDeviceDetector);
				result = true;
			}
			else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Assumes SetAuthoringServerInterface succeeded and a burning callback was stored; either
		/// field being null throws here.
		/// </summary>
		public virtual void StartAuthoring(uint transcoderCaps) {
			this.m_pBurningProxy.StartAuthoring(this.m_pBurningCallback, transcoderCaps);
		}

		/// <summary>
		/// Despite the name, this only detaches from power management and lets the screen and timer
		/// power down again after a burn; it always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool DeleteTempFile() {
			bool result = true;
			this.m_powerManager.Detach(this);
			this.m_powerManager.AllowScreen();
			this.m_powerManager.AllowTimerPower(true);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Notify(uint wParam) {
			bool result = true;
			return result;
		}

		public virtual string GetModelName() {
			string result = "DiscExport";
			return result;
		}

		public virtual int GetErrorDriveCount() {
			int result = this.m_errorDriveCount;
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetErrorDriveInfo(int nIndex, DiskSpaceCheckErrorInfo info) {
			// The requested index is overwritten, so every call reports the single stored entry
			// whatever index is asked for.
			nIndex = 0;
			// With zero error drives or no stored entry, info is left untouched and true is still
			// returned.
			if (this.m_errorDriveCount != 0) {
				if (this.m_pDiscSpaceCheckErrorInfo != null) {
					info.driveId = this.m_pDiscSpaceCheckErrorInfo.driveId;
					info.freeDiskSpace = this.m_pDiscSpaceCheckErrorInfo.freeDiskSpace;
					info.requiredDiskSpace = this.m_pDiscSpaceCheckErrorInfo.requiredDiskSpace;
				}
			}
			bool result = true;
			return result;
		}

		public virtual uint GetLastError() {
			uint result = this.m_LastErrorID;
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetProjectData() {
			bool result;
			bool updateSensitiveAreas = false;
			bool disablePasteSensitiveAreas = false;
			// Fills m_discFormat in place; the two sensitive-area flags are read into locals and
			// then dropped.
			this.m_pProjectConverter.GetDiscData(ref this.m_discFormat, ref updateSensitiveAreas, ref disablePasteSensitiveAreas);
			result = true;
			return result;
		}

		/// <summary>
		/// Managed cleanup runs only when disposing is true; there is no finalizer path that frees
		/// the native pointers.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				this.ReleaseResources();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
