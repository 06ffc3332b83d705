/*
 * Wraps a native file divider for managed callers, with fixed-size struct shells standing in for
 * native types whose copy, destroy and move helpers all forward to Module1. The
 * MidFileManagerWrapper constructor creates the divider and a native callback object bound to the
 * wrapper, then registers that callback as the divider's notify sink. Callers then set the managed
 * callback, the input file list and the three paths, and call StartConvert and StopConvert. Native
 * status reports arrive in OnNotifyStatus, which unpacks the raw 36-byte argument into msNotifyArg
 * and passes it to the managed callback. Dispose deletes the divider first and the callback
 * second.
 */
namespace ATL
{
    /// <summary>
    /// Size 4 matches the single int that SetMidFilePath allocates and zeroes, and the slot that
    /// tagMSNotifyArg holds at offset 28.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
    internal unsafe struct CString
    {
        public static void CStringCopy(CString* destination, CString* source)
        {
            Module1.CopyString(destination, source);
        }

        public static void CStringDestroy(CString* target)
        {
            Module1.DestroyString(target);
        }
    }
}

namespace std
{
    internal unsafe struct NativeAssignable
    {
        public static void NativeAssignableCopy(NativeAssignable* destination, NativeAssignable* source)
        {
            Module1.CopyNativeAssignable(destination, source);
        }
    }
}

/// <summary>
/// Opaque 52-byte block whose contents are copied and reset only through Module1.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 52)]
internal unsafe struct FILE_OUTPUT_FORMAT
{
    public static void OutputFormatCopy(FILE_OUTPUT_FORMAT* destination, FILE_OUTPUT_FORMAT* source)
    {
        Module1.CopyOutputFormat(destination, source);
    }

    public static void OutputFormatDestroy(FILE_OUTPUT_FORMAT* target)
    {
        Module1.ResetOutputFormat(target);
    }
};

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
internal unsafe struct FILE_INPUT_FORMAT
{
    public static void InputFormatCopy(FILE_INPUT_FORMAT* destination, FILE_INPUT_FORMAT* source)
    {
        Module1.CopyInputFormat(destination, source);
    }

    public static void InputFormatDestroy(FILE_INPUT_FORMAT* target)
    {
        Module1.ResetInputFormat(target);
    }
}

/// <summary>
/// OnNotifyStatus reads this 36-byte block by offset: seven uints at 0 through 24, a CString at 28
/// and a flag byte at 32.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
public unsafe struct tagMSNotifyArg
{
    public static void NotifyArgCopy(tagMSNotifyArg* destination, tagMSNotifyArg* source)
    {
        Module1.CopyNotifyArg(destination, source);
    }

    public static void NotifyArgDestroy(tagMSNotifyArg* target)
    {
        Module1.DestroyNotifyArg(target);
    }
};

namespace Bravenia.Logic.Convertor
{
    using System;
    using System.Runtime.InteropServices;
    using Bravenia.Utility;

    public class MidFileManagerWrapper : IDisposable
    {
        /// <summary>
        /// Stays null until SetMidFileManageCallback is called, and while it is null OnNotifyStatus
        /// discards every native report.
        /// </summary>
        private IMidFileManageCallbackWrapper m_pNotify;

        /// <summary>
        /// Native callback object bound to this wrapper, which the divider uses as its IMSNotify
        /// sink; UnInit deletes it after the divider.
        /// </summary>
        private unsafe MidFileManageCallback* m_pCallback;

        private unsafe CFileDivider* m_pFileDivider;

        private PowerManager m_powerManager;

        /// <summary>
        /// 创建中间文件管理器
        /// </summary>
        public unsafe MidFileManagerWrapper()
        {
            // The divider and the callback both exist before SetDividerNotify links them, so a
            // report can reach OnNotifyStatus as soon as the divider starts sending.
            m_powerManager = PowerManager.GetPowermanager();
            m_pFileDivider = Module1.NewFileDivider();
            m_pCallback = Module1.NewMidFileCallback(this);
            Module1.SetDividerNotify(m_pFileDivider, (IMSNotify*)m_pCallback);
        }

        /// <summary>
        /// 设置回调
        /// </summary>
        public void SetMidFileManageCallback(IMidFileManageCallbackWrapper callback)
        {
            m_pNotify = callback;
        }

        /// <summary>
        /// 设置输入文件
        /// </summary>
        public unsafe uint SetInputFileList(System.Collections.ArrayList fileList)
        {
            // The 12 bytes are zeroed so that the native vector starts empty before any item is
            // pushed; an empty ArrayList passes that empty vector through unchanged.
            std.StringVector* pList = (std.StringVector*)Marshal.AllocHGlobal(12);
            Module1.memset(pList, 0, 12u);
            foreach (string file in fileList)
            {
                // Each unmanaged copy of a file name exists only for the duration of its
                // PushBackListItem call and is freed straight after.
                ushort* pFile = GetUnmanagedString(file);
                Module1.PushBackListItem(pList, pFile);
                Marshal.FreeHGlobal((IntPtr)pFile);
            }
            // The vector is destroyed and its memory freed whatever the divider returns, and the
            // result goes back to the caller as-is.
            uint result = Module1.SetDividerInputList(m_pFileDivider, pList);
            Module1.DestroyVector(pList);
            Marshal.FreeHGlobal((IntPtr)pList);
            return result;
        }

        /// <summary>
        /// 设置路径
        /// </summary>
        public unsafe void SetMidFilePath(string midFilePath, string movieXmlFilePath, string stillXmlFilePath)
        {
            // One CString buffer is reused for all three paths; zeroing its single int gives an
            // empty starting state, each SetCString call overwrites it, and it is destroyed once
            // at the end.
            ATL.CString* pPath = (ATL.CString*)Marshal.AllocHGlobal(4);
            *(int*)pPath = 0;
            SetCString(pPath, midFilePath);
            Module1.SetMidFilePath(m_pFileDivider, pPath);
            SetCString(pPath, movieXmlFilePath);
            Module1.SetMovieXmlFilePath(m_pFileDivider, pPath);
            SetCString(pPath, stillXmlFilePath);
            Module1.SetStillXmlFilePath(m_pFileDivider, pPath);
            Module1.DestroyString(pPath);
            Marshal.FreeHGlobal((IntPtr)pPath);
        }

        /// <summary>
        /// Converts s to a temporary unmanaged buffer, hands it to SetString and frees the buffer,
        /// so pCString must already be initialized.
        /// </summary>
        private unsafe void SetCString(ATL.CString* pCString, string s)
        {
            ushort* pString = GetUnmanagedString(s);
            Module1.SetString(pCString, pString);
            Marshal.FreeHGlobal((IntPtr)pString);
        }

        /// <summary>
        /// 通知状态
        /// </summary>
        internal unsafe void OnNotifyStatus(tagMSNotifyArg* pArg)
        {
            // Without a managed callback nothing in pArg is read.
            if (m_pNotify == null)
            {
                return;
            }
            msNotifyArg arg = new msNotifyArg();
            // The fields follow the native layout in 4-byte steps, so the fourth uint, at offset
            // 12, becomes ulWholePercent.
            arg.ulStatus = *(uint*)pArg;
            arg.ulErrorCode = *(uint*)((nint)pArg + 4);
            arg.ulSinglePercent = *(uint*)((nint)pArg + 8);
            arg.ulWholePercent = *(uint*)((nint)pArg + 12);
            arg.ulFilesNum = *(uint*)((nint)pArg + 16);
            arg.ulFinishedFilesNum = *(uint*)((nint)pArg + 20);
            arg.ulRemainTime = *(uint*)((nint)pArg + 24);
            // new string(char*) copies characters up to the null terminator, so the managed string
            // does not depend on the native CString after this line.
            arg.fileConverting = new string((char*)Module1.GetString((ATL.CString*)((nint)pArg + 28)));
            // Any nonzero byte at offset 32 is read as true.
            arg.bGifRight = *(byte*)((nint)pArg + 32) != 0;
            m_pNotify.OnNotifyStatus(arg);
        }

        /// <summary>
        /// 销毁中间文件管理器
        /// </summary>
        /// <returns></returns>
        private unsafe void UnInit()
        {
            // The null checks and the reset to null let UnInit run more than once without deleting
            // anything twice.
            if (null != m_pFileDivider)
            {
                // The divider, which holds the callback as its notify sink, is deleted before the
                // callback itself.
                Module1.DeleteFileDivider(m_pFileDivider, 1u);
                m_pFileDivider = null;
            }

            if (null != m_pCallback)
            {
                Module1.DeleteMidFileCallback(m_pCallback, 1u);
                m_pCallback = null;
            }
        }

        /// <summary>
        /// 开始转换。
        /// </summary>
        public unsafe void StartConvert()
        {
            // Screen prevention comes before Start, and StopConvert undoes it only after Stop, so
            // the two calls mirror each other.
            m_powerManager.PreventScreen();
            m_pFileDivider->Start();
        }

        /// <summary>
        /// 停止转换。
        /// </summary>
        public unsafe void StopConvert()
        {
            m_pFileDivider->Stop();
            m_powerManager.AllowScreen();
        }

        /// <summary>
        /// 分配非托管字串空间
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private unsafe ushort* GetUnmanagedString(string s)
        {
            // StringToHGlobalAuto allocates memory that the caller must release with
            // Marshal.FreeHGlobal, which every caller in this class does right after use.
            return (ushort*)Marshal.StringToHGlobalAuto(s).ToPointer();
        }

        /// <summary>
        /// Dispose(bool disposing)由用户的代码直接调用Dispose时disposing值为true，此时托管和非托管的资源都可以被释放。
        /// </summary>
        /// <param name="disposing">Specifies whether or not managed objects should be released.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Native objects are released only on this path, when disposing is true.
            if (disposing)
            {
                //
                // Call UnInit() to perform resource cleanup on managed objects
                // This section is executing because the method was explicitly invoked
                //
                UnInit();
            }
        }

        /// <summary>
        /// Public explicit implementation of Dispose method.
        /// Cleanly shuts down of all resources associated with this master block
        /// </summary>
        public void Dispose()
        {
            // Cleanup is already done at this point, so SuppressFinalize stops the garbage
            // collector from queuing this object for finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace std
{
    internal unsafe struct NativeRelocatable
    {
        /// <summary>
        /// Moves a native value from source to destination through Module1.
        /// </summary>
        public static void NativeRelocatableMove(NativeRelocatable* destination, NativeRelocatable* source)
        {
            Module1.MoveNativeRelocatable(destination, source);
        }
    }
}

namespace Bravenia.Logic.Convertor
{
    using System;

    #region 中间文件管理器回调包装器

    /// <summary>
    /// 通知参数
    /// </summary>
    public struct msNotifyArg
    {
        /// <summary>
        /// 根据通知类型解释此参数
        /// </summary>
        public UInt32 ulStatus;

        /// <summary>
        /// 错误代码
        /// </summary>
        public UInt32 ulErrorCode;

        /// <summary>
        /// 当前文件进度值 0~1000
        /// </summary>
        public UInt32 ulSinglePercent;

        /// <summary>
        /// 总进度值 0~1000
        /// </summary>
        public UInt32 ulWholePercent;

        /// <summary>
        /// 文件总数
        /// </summary>
        public UInt32 ulFilesNum;

        /// <summary>
        /// 已完成文件数
        /// </summary>
        public UInt32 ulFinishedFilesNum;

        /// <summary>
        /// 剩余时间
        /// </summary>
        public UInt32 ulRemainTime;

        /// <summary>
        /// 转换中的原始文件名
        /// </summary>
        public string fileConverting;

        /// <summary>
        /// 设置进度是否向右
        /// </summary>
        public bool bGifRight;
    };

    /// <summary>
    /// 中间文件管理器回调包装器接口
    /// </summary>
    public interface IMidFileManageCallbackWrapper
    {
        /// <summary>
        /// 状态已发生变化，请立即刷新
        /// </summary>
        /// <param name="arg">参数</param>
        void OnNotifyStatus(msNotifyArg arg);
    };
    #endregion
}
