/*
 * Opens file dialogs through one shared instance created on first use. The open path builds a
 * VistaDialog with fixed existence checks, adds multi-select on request, and returns its list of
 * paths. The save path fills a common-dialog structure for GetSaveFileNameW with a 260-character
 * stack buffer; SaveFileResult then reads the chosen name and filter back from that structure and
 * may append an extension. Both paths return null when the dialog is cancelled or setup fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace VistaFileOpenDialog
{
    //全局函数
    unsafe public class NativeMethods
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)] public static extern UInt16* wcsrchr([In] int str, ushort c);
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)] public static extern int _wcsicmp([In] UInt16* string1, [In]UInt16* string2);
    }

    public partial class VistaFileDialgEx
    {
        private static VistaFileDialgEx m_instance = null;

        /// <summary>
        /// Created on the first call and reused afterwards; the constructor is private, so this is
        /// the only way to get an instance.
        /// </summary>
        public static VistaFileDialgEx GetInstance()
        {
            if (null == m_instance)
            {
				
                m_instance = new VistaFileDialgEx();
            }
            return m_instance;
        }

        public IList OpenFileDialog(FileDialogOption option)
        {
			
            return OpenFileDialog(option, true);
        }
        public string SaveFileDialog(FileDialogOption option)
        {
            string path = null;
            IList paths = OpenFileDialog(option, false);
            if (null != paths)
            {
				
                // Only the first entry is used; null passes through when the dialog is cancelled.
                path = (string)paths[0];
            }
            return path;
        }

        private VistaFileDialgEx()
        {
            
        }

        /// <summary>
        /// bOpen shows the shell's open dialog and returns the chosen paths; otherwise the common
        /// save dialog, whose result SaveFileResult reads. Null when the dialog is cancelled.
        /// </summary>
        private unsafe IList OpenFileDialog(FileDialogOption option, bool bOpen)
        {
            if (bOpen)
            {
                using (VistaDialog dialog = new VistaDialog())
                {
                    FILEOPENDIALOGOPTIONS options = FILEOPENDIALOGOPTIONS.FOS_FORCEFILESYSTEM | FILEOPENDIALOGOPTIONS.FOS_PATHMUSTEXIST | FILEOPENDIALOGOPTIONS.FOS_FILEMUSTEXIST;
                    if (option.m_bMutiSelect)
                    {
                        options |= FILEOPENDIALOGOPTIONS.FOS_ALLOWMULTISELECT;
                    }
                    // SetOptions always returns true, so this fails only when the COM dialog
                    // cannot be created.
                    if (!dialog.Init() || !dialog.SetOptions(options))
                    {
                        return null;
                    }
                    if (option.m_strFilter != null)
                    {
                        dialog.SetFileType(option.m_strFilter);
                    }
                    // The using block disposes the dialog, but the returned list is a managed
                    // object that stays usable.
                    return dialog.ShowDialog(option.m_hWnd, option.Title, option.m_strInitDir) ? dialog.GetFileName() : null;
                }
            }

            const int MAX_PATH = 260;
            // The buffer starts empty so the dialog shows no default name, and nMaxFile limits the
            // dialog to these 260 characters.
            char* file = stackalloc char[MAX_PATH];
            file[0] = '\0';
            string filter = option.m_strFilter;
            // Same double-NUL ending as VistaDialog.SetFileType; a null filter stays null.
            if (filter != null && !filter.EndsWith("\0\0"))
            {
                filter += "\0\0";
            }
            tagOFNW ofn = new tagOFNW();
            ofn.lStructSize = (UInt32)sizeof(tagOFNW);
            ofn.hwndOwner = option.m_hWnd;
            ofn.lpstrFilter = Marshal.StringToHGlobalUni(filter);
            // The filter index is 1-based here, so the first name and pattern pair starts
            // selected.
            ofn.nFilterIndex = 1;
            ofn.lpstrFile = (IntPtr)file;
            ofn.nMaxFile = MAX_PATH;
            ofn.lpstrInitialDir = Marshal.StringToHGlobalUni(option.m_strInitDir);
            ofn.lpstrTitle = Marshal.StringToHGlobalUni(option.Title);
            ofn.Flags = tagOFNW.OFN_OVERWRITEPROMPT | tagOFNW.OFN_PATHMUSTEXIST | tagOFNW.OFN_HIDEREADONLY;
            // The native strings are freed only after SaveFileResult has run, because it reads the
            // filter text through the structure.
            IList result = ShellMethods.GetSaveFileNameW(&ofn) ? SaveFileResult(&ofn) : null;
            Marshal.FreeHGlobal(ofn.lpstrFilter);
            Marshal.FreeHGlobal(ofn.lpstrInitialDir);
            Marshal.FreeHGlobal(ofn.lpstrTitle);
            return result;
        }
        private unsafe IList SaveFileResult(tagOFNW* SaveResult)
        {
            UInt16* ptr = null;
            string fileName = null;
            IList fileList = null;
            UInt32 filterIndex;
            IList result;

            if (*(UInt16*)((void*)((int)(SaveResult) + 56)) == 0)
            {
                result = fileList;
            }
            else
            {
                //存储类型
                filterIndex = (UInt32)(*(Int32*)((void*)((int)(SaveResult) + 24)));
                ptr = (UInt16*)(*(int*)((int)(SaveResult) + 12));
                // The 32-bit value read above counts how many times to move past a fixed marker
                // character, two bytes per UTF-16 character, before the pattern scan below.
                while (filterIndex != 0)
                {
                    while (41 != *ptr)
                    {
                        ptr = (UInt16*)((int)(ptr) + 2);
                    }
                    filterIndex--;
                    ptr = (UInt16*)((int)(ptr) + 2);
                }

                while (46 != *ptr && 42 != *(UInt16*)((int)(ptr) - 2))
                {

                    ptr = (UInt16*)((int)(ptr) + 2);
                }

                //"(*.*)"

                //后缀名
                // The selected filter's patterns from the first dot, e.g. ".txt" or ".jpg;*.png".
                // A name with one of their extensions, or any name under "*.*", is kept as typed:
                // "a.TXT" with ".txt". Otherwise the first pattern's extension is appended, so
                // "report" and "a.doc" with ".txt" become "report.txt" and "a.doc.txt".
                fileName = new	 string((char*)(*(Int32*)(((int)(SaveResult) + 28))));
                string[] patterns = new	 string((char*)(ptr)).Split(';');
                string extension = System.IO.Path.GetExtension(fileName);
                bool keep = false;
                for (int i = 0; i < patterns.Length; i++)
                {
                    // Tracing a selection whose text from the dot is .txt;*.png: the split gives
                    // .txt and *.png, and cutting through the first dot leaves txt and png, while
                    // *.* leaves *.
                    patterns[i] = patterns[i].Substring(patterns[i].IndexOf('.') + 1);
                    // The comparison ignores case and adds the leading dot back, so any single
                    // match sets keep.
                    keep |= patterns[i] == "*" || 0 == string.Compare(extension, "." + patterns[i], StringComparison.OrdinalIgnoreCase);
                }
                if (!keep)
                {
                    fileName += "." + patterns[0];
                }

                fileList = new	 System.Collections.ArrayList();

                fileList.Add(fileName);

                result = fileList;
            }
            return result;
        }
    };
}
