/*
 * Bit flags for the shell file dialog's options. They are combined with | and then OR-ed into the
 * options the dialog already has when VistaDialog.ShowDialog runs, so a flag here can add a
 * default but never clear one.
 */
namespace VistaFileOpenDialog
{
        //vista 打开文件差不多是调用的这个结构的值
#pragma warning disable 1591
	/// <summary>
	/// vista 打开文件
	/// </summary>
	/// <remarks>vista 打开文件多选时调用此定义</remarks>
	public enum FILEOPENDIALOGOPTIONS
	{
        FOS_OVERWRITEPROMPT = 0x00000002,
        FOS_STRICTFILETYPES = 0x00000004,
        FOS_NOCHANGEDIR = 0x00000008,
        FOS_PICKFOLDERS = 0x00000020,
        /// <summary>
        /// The open path in VistaFileDialgEx always sets this flag together with PATHMUSTEXIST and
        /// FILEMUSTEXIST.
        /// </summary>
        FOS_FORCEFILESYSTEM = 0x00000040,
        FOS_ALLNONSTORAGEITEMS = 0x00000080,
        FOS_NOVALIDATE = 0x00000100,
        /// <summary>
        /// Added only when FileDialogOption.m_bMutiSelect is true.
        /// </summary>
        FOS_ALLOWMULTISELECT = 0x00000200,
        FOS_PATHMUSTEXIST = 0x00000800,
        FOS_FILEMUSTEXIST = 0x00001000,
        FOS_CREATEPROMPT = 0x00002000,
        FOS_SHAREAWARE = 0x00004000,
        FOS_NOREADONLYRETURN = 0x00008000,
        FOS_NOTESTFILECREATE = 0x00010000,
        FOS_HIDEMRUPLACES = 0x00020000,
        FOS_HIDEPINNEDPLACES = 0x00040000,
        FOS_NODEREFERENCELINKS = 0x00100000,
        FOS_OKBUTTONNEEDSINTERACTION = 0x00200000,
        FOS_DONTADDTORECENT = 0x02000000,
        FOS_FORCESHOWHIDDEN = 0x10000000,
        FOS_DEFAULTNOMINIMODE = 0x20000000,
        FOS_FORCEPREVIEWPANEON = 0x40000000,
	}
#pragma warning restore 1591
}
