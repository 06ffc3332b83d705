/*
 * Wraps the disc-authoring server proxies and a native disc-insertion detector in one object that
 * estimates sizes, checks space, selects and reads drives and records a project.
 * SetAuthoringServerInterface and SetProjectConverterInterface must run first: each proxy-backed
 * method returns ERROR_INIT_AUTHORING_SERVER while its proxy is null, and the record path also
 * needs the converter. Most server calls pass through Record, so GetLastError holds the latest
 * failure code. StartRecord creates native callback wrappers and attaches to the power manager.
 * Those wrappers are freed by the next StartRecord or by Dispose, and the power attachment is
 * dropped by DeleteTempFile or Dispose.
 */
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
		/// <summary>
		/// driveId is set from the first character of the temp folder's root as a char code, so
		/// "C:\" gives 67; the two space fields hold whole megabytes, rounded down.
		/// </summary>
		public int driveId;
		public uint freeDiskSpace;
		public uint requiredDiskSpace;
	}

	public partial class DiscExport : IDiscExport, IDiscExportCallbackRef, IPowerObserverCLI, IDisposable {
		/// <summary>
		/// Upper bound on wait attempts; static but not const, so it could be changed at run time.
		/// </summary>
		private static int MAX_WAIT_TIMES = 10;

		/// <summary>
		/// All seven proxies are set together by SetAuthoringServerInterface. Each wrapper method
		/// checks only the proxy it uses, so one missing proxy fails only its own group of calls.
		/// </summary>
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
		/// <summary>
		/// The detect-callback wrapper is replaced or deleted only after the detector no longer
		/// points at it, as the attach, detach and destroy methods order their steps.
		/// </summary>
		private unsafe DeviceDetectCallbackImpl* m_pDeviceCallback;
		/// <summary>
		/// These two record wrappers live from StartRecord until the next StartRecord or Dispose,
		/// both going through ReleaseRecordCallbacks; while the file-convert wrapper is non-null,
		/// power events are forwarded to it.
		/// </summary>
		private unsafe DiscExportCallbackImpl* m_discExportCallback;
		private unsafe FileConvertCallbackImpl* m_pFileConvertCallback;
		/// <summary>
		/// Stored by StartRecord and handed to the burning proxy each time StartAuthoring runs.
		/// </summary>
		private IBurningCallbackRef m_pBurningCallback;
		private IProjectConverter m_pProjectConverter;
		private DISC_FORMAT m_discFormat;
		private PowerManager m_powerManager;
		private const string m_type = "DiscExport";
		private IInfoOnDiscProxy m_pInfoOnDiscProxy;
		private DiskSpaceCheckErrorInfo m_pDiscSpaceCheckErrorInfo;
		/// <summary>
		/// Only 0 or 1 in this code: CheckDiskSpace resets it to 0 and sets 1 on a shortfall, so it
		/// always matches the single stored entry.
		/// </summary>
		private int m_errorDriveCount;
		/// <summary>
		/// Written only by Record and never reset, so it keeps the most recent failure even after
		/// later successful calls.
		/// </summary>
		private uint m_LastErrorID;
		/// <summary>
		/// Drive letter kept as a signed byte to match the sbyte drive arguments used across the
		/// export interface.
		/// </summary>
		private sbyte m_drive;
		/// <summary>
		/// Holds the latest eject thread; each Eject starts a new thread and overwrites this
		/// reference.
		/// </summary>
		private System.Threading.Thread m_pEjectThread;
		/// <summary>
		/// m_ifNtsc and m_onlyOne are filled by GetProjectData, which StartRecord and Initialize
		/// call on entry, so both reflect the project as it was at the last such call.
		/// </summary>
		private bool m_ifNtsc;
		private bool m_onlyOne;

		public DiscExport() {
			this.m_powerManager = PowerManager.GetPowermanager();
			// Created up front so CheckDiskSpace can write a shortfall into it without a null
			// check.
			this.m_pDiscSpaceCheckErrorInfo = new DiskSpaceCheckErrorInfo();
		}

		/// <summary>
		/// Keeps a failure of the server for GetLastError, and hands the result on.
		/// </summary>
		private AuthoringServerResult Record(AuthoringServerResult result) {
			// OK results pass through without touching the stored code. Example: SelectDrive
			// fails, then GetMediaType returns OK; GetLastError still returns the SelectDrive
			// failure.
			if (result != AuthoringServerResult.OK) {
				this.m_LastErrorID = (uint)result;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetAuthoringServerInterface(IAuthoringServerProxy pAuthoringServerProxy) {
			bool result;
			// A null argument returns false and keeps any proxies from an earlier successful call.
			if (pAuthoringServerProxy != null) {
				this.m_pAuthoringServerProxy = pAuthoringServerProxy;
				// Order matters: the burning, estimate, info-on-disc and update proxies all come
				// from the disc image proxy, so it must be fetched first.
				this.m_pDiscImageProxy = this.m_pAuthoringServerProxy.GetDiscImageProxyInterface();
				this.m_pBurningProxy = this.m_pDiscImageProxy.GetBurningProxyInterface();
				this.m_pEstimateProxy = this.m_pDiscImageProxy.GetEstimateProxyInterface();
				this.m_pInfoOnDiscProxy = this.m_pDiscImageProxy.GetInfoOnDiscInterface();
				// The drive and hardware transcoder proxies come straight from the server proxy,
				// not from the disc image proxy.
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
				// The server call's outcome is not checked, so true means only that a server proxy
				// had been set.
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
				// Needs CreateDetector first; start and stop can be repeated, and both return
				// false only while no detector exists.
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
			this.m_powerManager.Detach(this);
			this.m_powerManager.AllowScreen();
			this.m_powerManager.AllowTimerPower(true);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Notify(uint wParam) {
			return true;
		}

		public virtual string GetModelName() {
			return m_type;
		}

		public virtual int GetErrorDriveCount() {
			return this.m_errorDriveCount;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetErrorDriveInfo(int nIndex, DiskSpaceCheckErrorInfo info) {
			// The requested index is overwritten, so every call reports the single stored entry
			// whatever index is asked for.
			nIndex = 0;
			// With zero error drives or no stored entry, info is left untouched and true is still
			// returned.
			if (this.m_errorDriveCount != 0) {
				// When an entry is copied, info must be non-null, or the assignment throws
				// NullReferenceException.
				if (this.m_pDiscSpaceCheckErrorInfo != null) {
					info.driveId = this.m_pDiscSpaceCheckErrorInfo.driveId;
					info.freeDiskSpace = this.m_pDiscSpaceCheckErrorInfo.freeDiskSpace;
					info.requiredDiskSpace = this.m_pDiscSpaceCheckErrorInfo.requiredDiskSpace;
				}
			}
			return true;
		}

		public virtual uint GetLastError() {
			return this.m_LastErrorID;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetProjectData() {
			// Fills m_discFormat, the video system and whether the disc holds just one title (the
			// bit rate is fitted to it).
			this.m_pProjectConverter.GetDiscData(ref this.m_discFormat, ref this.m_ifNtsc, ref this.m_onlyOne);
			return true;
		}

		#region drive watcher
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool CreateDetector() {
			if (this.m_pDeviceDetector == null) {
				// Repeated calls keep the existing detector, and the result is always true whether
				// or not one was created on this call.
				this.m_pDeviceDetector = DeviceDetectorNative.Create();
			}
			return true;
		}

		public virtual unsafe void DestroyDetector() {
			if (this.m_pDeviceDetector != null) {
				// Stop, then Detach, then Delete, so the detector is neither running nor holding
				// the callback when freed; the callback wrapper is deleted only after the detector
				// is gone. Setting both pointers to null makes a second call do nothing and makes
				// the watcher methods return false.
				DeviceDetectorNative.Stop(this.m_pDeviceDetector);
				DeviceDetectorNative.Detach(this.m_pDeviceDetector);
				DeviceDetectorNative.Delete(this.m_pDeviceDetector);
				this.m_pDeviceDetector = null;
			}
			if (this.m_pDeviceCallback != null) {
				DeviceDetectCallbackImpl.Delete(this.m_pDeviceCallback);
				this.m_pDeviceCallback = null;
			}
		}

		/// <summary>
		/// One callback at a time is told of discs put in and taken out; a new one replaces it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool AttachDeviceDetectCallback(IDeviceDetectCallbackRef callback) {
			if (this.m_pDeviceDetector == null || callback == null) {
				return false;
			}
			// The new wrapper is attached before the old one is deleted, so the detector never
			// holds a freed wrapper; passing the same callback again still builds a fresh wrapper.
			DeviceDetectCallbackImpl* pOld = this.m_pDeviceCallback;
			this.m_pDeviceCallback = DeviceDetectCallbackImpl.Create(callback);
			DeviceDetectorNative.Attach(this.m_pDeviceDetector, this.m_pDeviceCallback);
			if (pOld != null) {
				DeviceDetectCallbackImpl.Delete(pOld);
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool DetachDeviceDetectCallback(IDeviceDetectCallbackRef callback) {
			// Only the currently attached callback, compared by reference, can be detached; any
			// other callback returns false and leaves the attachment as it was.
			if (this.m_pDeviceDetector == null || this.m_pDeviceCallback == null ||
				DeviceDetectCallbackImpl.GetCallback(this.m_pDeviceCallback) != callback) {
				return false;
			}
			DeviceDetectorNative.Detach(this.m_pDeviceDetector);
			DeviceDetectCallbackImpl.Delete(this.m_pDeviceCallback);
			this.m_pDeviceCallback = null;
			return true;
		}
		#endregion

		#region authoring
		/// <summary>
		/// Starts writing the project: the system is kept awake until DeleteTempFile, a power
		/// event is told to fileConvertCallback, and the record goes through the native callback
		/// to StartAuthoring, whose progress and end reach burningCallback.
		/// </summary>
		public virtual unsafe AuthoringServerResult StartRecord(IFileConvertCallbackRef fileConvertCallback, IBurningCallbackRef burningCallback, uint transcoderCaps) {
			// On these early returns neither the power manager nor any callback is touched.
			if (this.m_pBurningProxy == null || this.m_pProjectConverter == null) {
				return Record(AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER);
			}
			this.GetProjectData();
			// The format is checked after project data is refreshed; DISC_UNKNOWN or the
			// DISC_FORMAT_MAX bound is rejected before any wrapper is created.
			if (this.m_discFormat == DISC_FORMAT.DISC_FORMAT_MAX || this.m_discFormat == DISC_FORMAT.DISC_UNKNOWN) {
				return Record(AuthoringServerResult.ERROR_INVALID_PARAMETER);
			}
			// Frees the previous record's wrappers first, so a second StartRecord does not leave
			// them allocated; from here the old file-convert callback gets no more power events.
			this.ReleaseRecordCallbacks();
			this.m_pBurningCallback = burningCallback;
			this.m_pFileConvertCallback = FileConvertCallbackImpl.Create(fileConvertCallback);
			this.m_discExportCallback = DiscExportCallbackImpl.Create(this);
			// Attaching this object as power observer is what lets SleepOn, SleepRecover and
			// ShutDownOn reach the file-convert wrapper created just above.
			this.m_powerManager.Attcach(this);
			this.m_powerManager.PreventScreen();
			this.m_powerManager.AllowTimerPower(false);
			DiscExportCallbackImpl.StartAuthoring(this.m_discExportCallback, transcoderCaps);
			// This OK skips Record and means only that authoring was started, not that it
			// succeeded.
			return AuthoringServerResult.OK;
		}

		private unsafe void ReleaseRecordCallbacks() {
			// Each wrapper is deleted only if present and then set to null, so a second call does
			// nothing.
			if (this.m_pFileConvertCallback != null) {
				FileConvertCallbackImpl.Delete(this.m_pFileConvertCallback);
				this.m_pFileConvertCallback = null;
			}
			if (this.m_discExportCallback != null) {
				DiscExportCallbackImpl.Delete(this.m_discExportCallback);
				this.m_discExportCallback = null;
			}
		}

		/// <summary>
		/// Prepares the server for the disc type; a DVD with one title is the server's
		/// discTypeDvdVideoJustOne.
		/// </summary>
		public virtual AuthoringServerResult Initialize(DiscType discType, ref string logFilePath, uint logFilePathLen, IInitializeCallbackRef pInitializeCallback) {
			if (this.m_pBurningProxy == null || this.m_pProjectConverter == null) {
				return Record(AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER);
			}
			this.GetProjectData();
			// BDJ is the default for any DiscType other than DVD and HDMV. Example: DVD with
			// m_onlyOne false gives discTypeDvdVideo.
			discType serverDiscType = Bravenia.Logic.DiscExportor.discType.discTypeBDJ;
			if (discType == DiscType.DVD) {
				serverDiscType = this.m_onlyOne ? Bravenia.Logic.DiscExportor.discType.discTypeDvdVideoJustOne : Bravenia.Logic.DiscExportor.discType.discTypeDvdVideo;
			}
			else if (discType == DiscType.HDMV) {
				serverDiscType = Bravenia.Logic.DiscExportor.discType.discTypeHDMV;
			}
			// The enum goes to the server as uint, and the video system comes from m_ifNtsc in the
			// project, not from the caller.
			return Record(this.m_pBurningProxy.Initialize((uint)serverDiscType, this.m_ifNtsc, ref logFilePath, pInitializeCallback));
		}

		public virtual AuthoringServerResult CheckAuthoringServerStatus() {
			// Even the missing-proxy code passes through Record, so GetLastError reports it too.
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.CheckAuthoringServerStatus());
		}

		public virtual AuthoringServerResult Destroy() {
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.Destroy());
		}

		public virtual AuthoringServerResult CancelAuthoring() {
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.CancelAuthoring());
		}

		public virtual AuthoringServerResult BreakAuthoring() {
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.BreakAuthoring());
		}

		public virtual AuthoringServerResult UpdateProgress() {
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.UpdateProgress());
		}

		public virtual AuthoringServerResult ContinueAuthoring() {
			return Record(this.m_pBurningProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pBurningProxy.ContinueAuthoring());
		}
		#endregion

		#region estimate
		public virtual AuthoringServerResult EstimateImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate) {
			return Record(this.m_pEstimateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pEstimateProxy.EstimateImageSize(ref estimatedSpace, ref writableIfAdjustBitrate));
		}

		public virtual AuthoringServerResult EstimateAuthoringTime(ref uint estimatedTime, uint transcoderCaps) {
			return Record(this.m_pEstimateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pEstimateProxy.EstimateAuthoringTime(ref estimatedTime, transcoderCaps));
		}

		public virtual AuthoringServerResult EstimateVirtualImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate) {
			return Record(this.m_pEstimateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pEstimateProxy.EstimateVirtualImageSize(ref estimatedSpace, ref writableIfAdjustBitrate));
		}

		public virtual AuthoringServerResult EstimateImageSizeAndTime(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate, ref uint estimatedTime, uint transcoderCaps) {
			// Stops at the first failure and leaves estimatedTime untouched; the inner calls have
			// already recorded any error, so the result is returned directly.
			AuthoringServerResult result = this.EstimateImageSize(ref estimatedSpace, ref writableIfAdjustBitrate);
			if (result != AuthoringServerResult.OK) {
				return result;
			}
			return this.EstimateAuthoringTime(ref estimatedTime, transcoderCaps);
		}

		/// <summary>
		/// Checks that the drive of the temporary folder has room for the disc image. When it has
		/// not, that drive, its free space and the space needed (in MB) are kept for
		/// GetErrorDriveCount and GetErrorDriveInfo.
		/// </summary>
		public virtual DiscExportResult CheckDiskSpace(uint transcoderCaps) {
			UInt64 required = 0;
			bool writable = false;
			// Reset first, so after any early return GetErrorDriveInfo copies nothing.
			this.m_errorDriveCount = 0;
			if (this.EstimateVirtualImageSize(ref required, ref writable) != AuthoringServerResult.OK) {
				return DiscExportResult.ResultErrorAuthoringServer;
			}
			UInt64 free;
			string root;
			try {
				// The temp path is made absolute before its root is taken, so a relative temp
				// setting still yields a root; any exception from the path or DriveInfo calls
				// returns ResultErrorGetDiscFreeSpace.
				root = System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(System.IO.Path.GetTempPath()));
				free = (UInt64)new System.IO.DriveInfo(root).AvailableFreeSpace;
			}
			catch (Exception) {
				return DiscExportResult.ResultErrorGetDiscFreeSpace;
			}
			// Example: required 5,368,709,120 bytes and free 2,147,483,648 bytes store 5120 MB
			// needed and 2048 MB free and return ResultErrorNotEnoughHddSpace; equal values pass.
			// Dividing before the cast keeps megabyte counts within uint.
			if (free < required) {
				this.m_errorDriveCount = 1;
				this.m_pDiscSpaceCheckErrorInfo.driveId = root[0];
				this.m_pDiscSpaceCheckErrorInfo.freeDiskSpace = (uint)(free / (1024 * 1024));
				this.m_pDiscSpaceCheckErrorInfo.requiredDiskSpace = (uint)(required / (1024 * 1024));
				return DiscExportResult.ResultErrorNotEnoughHddSpace;
			}
			return DiscExportResult.ResultSucess;
		}
		#endregion

		#region drive and media
		public virtual AuthoringServerResult GetNumberOfDrives(ref uint number) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetNumberOfDrives(ref number));
		}

		public virtual AuthoringServerResult GetDriverList(System.Collections.ArrayList driverInfoList) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetDriverList(driverInfoList));
		}

		public virtual AuthoringServerResult GetDBDriverList(System.Collections.ArrayList driverInfoList) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetDBDriverList(driverInfoList));
		}

		public virtual AuthoringServerResult SelectDrive(uint index) {
			// The drive letter is not known from an index, so after success it is read back from
			// the proxy; a failure leaves m_drive unchanged.
			AuthoringServerResult result = Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.SelectDrive(index));
			if (result == AuthoringServerResult.OK) {
				this.m_pDriveProxy.GetCurrentDrive(ref this.m_drive);
			}
			return result;
		}

		public virtual AuthoringServerResult SelectDrive(sbyte driver) {
			AuthoringServerResult result = Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.SelectDrive(driver));
			if (result == AuthoringServerResult.OK) {
				this.m_drive = driver;
			}
			return result;
		}

		public virtual AuthoringServerResult GetCurrentDrive(ref sbyte drive) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetCurrentDrive(ref drive));
		}

		/// <summary>
		/// Ejects on a thread of its own and waits for it MAX_WAIT_TIMES half seconds at the most.
		/// </summary>
		public virtual AuthoringServerResult Eject() {
			if (this.m_pDriveProxy == null) {
				return Record(AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER);
			}
			// result starts as ERROR_NO_DRIVE, and that is what is returned and recorded if the
			// thread has not finished within the waits. Join(500) returns true as soon as the
			// thread ends, so the loop waits at most 10 × 500 ms = 5 seconds.
			AuthoringServerResult result = AuthoringServerResult.ERROR_NO_DRIVE;
			this.m_pEjectThread = new System.Threading.Thread(() => result = this.m_pDriveProxy.Eject());
			this.m_pEjectThread.Start();
			for (int i = 0; i < MAX_WAIT_TIMES && !this.m_pEjectThread.Join(500); i++) {
			}
			return Record(result);
		}

		public virtual AuthoringServerResult GetMediaType(ref MediaType mediaType) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetMediaType(ref mediaType));
		}

		public virtual AuthoringServerResult GetMediaMaxCapacity(ref UInt64 maxCapacity) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetMediaMaxCapacity(ref maxCapacity));
		}

		public virtual AuthoringServerResult GetMediaUsedSpace(ref UInt64 usedSpace) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetMediaUsedSpace(ref usedSpace));
		}

		public virtual AuthoringServerResult GetMediaUsedSpaceByFileSize(ref UInt64 usedSpace) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetMediaUsedSpaceByFileSize(ref usedSpace));
		}

		public virtual AuthoringServerResult GetMediaStatus(ref MediaStatus mediaStatus, ref uint capability) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.GetMediaStatus(ref mediaStatus, ref capability));
		}

		public virtual AuthoringServerResult UpdateMediaInformation(uint timeout) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.UpdateMediaInformation(timeout));
		}

		public virtual AuthoringServerResult UpdateMediaInformationAsync(IMediaInfoCallbackRef callback) {
			return Record(this.m_pDriveProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pDriveProxy.UpdateMediaInformationAsync(callback));
		}
		#endregion

		#region disc in the drive
		public virtual AuthoringServerResult GetDiscTitle(ref string discTitle) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetDiscTitle(ref discTitle));
		}

		public virtual AuthoringServerResult GetNumberOfPlayList(ref uint pNumber) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetNumberOfPlayList(ref pNumber));
		}

		public virtual AuthoringServerResult GetPlayListInfo(uint index, ref ASProxyPlayListInfo playListInfo) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetPlayListInfo(index, ref playListInfo));
		}

		public virtual AuthoringServerResult GetNumberOfMovieChapter(ref uint pNumber) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetNumberOfMovieChapter(ref pNumber));
		}

		public virtual AuthoringServerResult GetNumberOfStillContent(ref uint pNumber) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetNumberOfStillContent(ref pNumber));
		}

		public virtual AuthoringServerResult GetNumberOfMovieContent(ref uint pNumber) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetNumberOfMovieContent(ref pNumber));
		}

		public virtual AuthoringServerResult GetNumberOfOnlinePlayList(ref uint number) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetNumberOfOnlinePlayList(ref number));
		}

		public virtual AuthoringServerResult GetOnlinePlayListInfo(uint index, ref ASProxyOnlinePlayListInfo pASOnlinePlayLIstInfo) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetOnlinePlayListInfo(index, ref pASOnlinePlayLIstInfo));
		}

		public virtual AuthoringServerResult BDJavaCanAdd(ref bool add) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.BDJavaCanAdd(ref add));
		}

		public virtual AuthoringServerResult GetInfoOnDiscVideoSystem(ref VideoSystemValue value) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetInfoOnDiscVideoSystem(ref value));
		}

		public virtual AuthoringServerResult GetInfoOnDiscLanguage(ref LangType value) {
			return Record(this.m_pInfoOnDiscProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pInfoOnDiscProxy.GetInfoOnDiscLanguage(ref value));
		}
		#endregion

		#region BD-J application and hardware transcoder
		public virtual AuthoringServerResult GetBDJApplicationVersion(ref string version) {
			return Record(this.m_pUpdateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pUpdateProxy.GetBDJApplicationVersion(ref version));
		}

		public virtual AuthoringServerResult GetCurrentBDJApplicationVersion(ref string version) {
			return Record(this.m_pUpdateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pUpdateProxy.GetCurrentBDJApplicationVersion(ref version));
		}

		public virtual AuthoringServerResult IsUpdatable(ref bool updatable) {
			return Record(this.m_pUpdateProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pUpdateProxy.IsUpdatable(ref updatable));
		}

		public virtual AuthoringServerResult GetTranscodeCapability(ref uint caps) {
			return Record(this.m_pHardwareTranscoderProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pHardwareTranscoderProxy.GetTranscodeCapability(ref caps));
		}

		public virtual AuthoringServerResult GetFastestTranscodeOptions(ref uint caps, ref uint hardwareBindingSec) {
			return Record(this.m_pHardwareTranscoderProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pHardwareTranscoderProxy.GetFastestTranscodeOptions(ref caps, ref hardwareBindingSec));
		}

		public virtual AuthoringServerResult CanUseTargetTranscoders(uint caps) {
			return Record(this.m_pHardwareTranscoderProxy == null ? AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER : this.m_pHardwareTranscoderProxy.CanUseTargetTranscoders(caps));
		}
		#endregion

		#region IPowerObserverCLI
		/// <summary>
		/// A sleep stops the conversion under way, and a resume lets it go on.
		/// </summary>
		public virtual unsafe void SleepOn() {
			// These handlers act only while a record's file-convert wrapper exists; otherwise the
			// power event is dropped.
			if (this.m_pFileConvertCallback != null) {
				FileConvertCallbackImpl.NotifyStopProgram(this.m_pFileConvertCallback, stopProgram.stopCurrent);
			}
		}

		public virtual unsafe void SleepRecover() {
			if (this.m_pFileConvertCallback != null) {
				FileConvertCallbackImpl.NotifyStopProgram(this.m_pFileConvertCallback, stopProgram.stopCurrentRecover);
			}
		}

		/// <summary>
		/// A shutdown stops the program.
		/// </summary>
		public virtual unsafe void ShutDownOn() {
			if (this.m_pFileConvertCallback != null) {
				FileConvertCallbackImpl.NotifyStopProgram(this.m_pFileConvertCallback, stopProgram.stopProgram);
			}
		}
		#endregion

		private void ReleaseResources() {
			// Releases the detector and its callback, then the record wrappers, then the power
			// attachment, so the power manager no longer calls this object's handlers.
			this.DestroyDetector();
			this.ReleaseRecordCallbacks();
			this.m_powerManager.Detach(this);
		}

		/// <summary>
		/// Managed cleanup runs only when disposing is true; there is no finalizer path that frees
		/// the native pointers.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			// A false argument releases nothing.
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
