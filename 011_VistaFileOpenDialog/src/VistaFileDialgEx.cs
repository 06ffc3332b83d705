using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace VistaFileOpenDialog
{
    //全局函数
    unsafe public class NativeMethods
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)] public static extern UInt16* wcsrchr([In] int ptr01, ushort chr);
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)] public static extern int _wcsicmp([In] UInt16* ptr01, [In]UInt16* ptr02);
    }

    public partial class VistaFileDialgEx
    {
        /// <summary>
        /// Lazily created singleton; the check in GetInstance is not synchronized, so first use
        /// from two threads can create two instances.
        /// </summary>
        private static VistaFileDialgEx m_intance = null;

        public static VistaFileDialgEx GetInstance()
        {
            if (null == m_intance)
            {
				
                m_intance = new VistaFileDialgEx();
            }
            VistaFileDialgEx _VistaFileDialgEx = m_intance;
			
            return _VistaFileDialgEx;
        }

        public IList OpenFileDialog(FileDialogOption option)
        {
			
            // The true flag selects the open dialog; SaveFileDialog passes false to the same
            // overload.
            IList _IList = OpenFileDialog(option, true);
			
            return _IList;
        }
        public string SaveFileDialog(FileDialogOption option)
        {
            string __st = null;
            IList __IList = null;

            __st = null;
            __IList = null;
            __IList = OpenFileDialog(option, false);
            if (null != __IList)
            {
				
                // A save returns at most one path, so only the first entry is taken; a cancelled
                // dialog gives null.
                __st = (string)__IList[0];
            }
            string _string = __st;
		
            return _string;
        }

        private VistaFileDialgEx()
        {
            
        }
        /// <summary>
        /// Reads the native result block by 32-bit byte offsets, so this only works in a 32-bit
        /// process.
        /// </summary>
        private unsafe IList SaveFileResult(tagOFNW* SaveResult)
        {
            UInt16* ptr = null;
            string fileName;
            IList __IList = null;

            fileName = null;
            __IList = null;
            fileName = null;
            UInt32 TempFlixNum;
            UInt16* ptr2;
            IList _IList;

            // A zero first character of the file buffer means nothing was chosen, and null is
            // returned.
            if (*(UInt16*)((void*)((int)(SaveResult) + 56)) == 0)
            {
                _IList = __IList;
            }
            else
            {
                //存储类型
                TempFlixNum = (UInt32)(*(Int32*)((void*)((int)(SaveResult) + 24)));
                ptr = (UInt16*)(*(int*)((int)(SaveResult) + 12));
                while (TempFlixNum != 0)
                {
                    // 41 is ')'; this walks to the end of each "(...)" description in the filter
                    // text.
                    while (41 != *ptr)
                    {
                        ptr = (UInt16*)((int)(ptr) + 2);
                    }
                    TempFlixNum--;
                    ptr = (UInt16*)((int)(ptr) + 2);
                }

                // Stops at '.' (46) unless the previous character is '*' (42); for "Text (*.txt)"
                // it lands on ".txt".
                while (46 != *ptr && 42 != *(UInt16*)((int)(ptr) - 2))
                {

                    ptr = (UInt16*)((int)(ptr) + 2);
                }

                //"(*.*)"

                //后缀名
                ptr2 = (UInt16*)(NativeMethods.wcsrchr((int)(*(Int32*)(((int)(SaveResult) + 28))), (char)46));
                if (ptr2 != null)
                {//后半部份

                    // Case-insensitive match: "a.TXT" against ".txt" keeps the name as typed.
                    if (0 == NativeMethods._wcsicmp((UInt16*)(ptr2), (UInt16*)(ptr)))
                    {
                        fileName = new	 string((char*)(*(Int32*)(((int)(SaveResult) + 28))));
                    }
                    else
                    {
                        // Otherwise the filter text from the dot onward is appended, so "a.doc"
                        // with the ".txt" filter becomes "a.doc.txt".
                        fileName = new	 string((char*)(*(Int32*)(((int)(SaveResult) + 28)))) + new	 string((char*)(ptr));
                    }
                }
                else
                {
                    // No dot at all: "report" with the ".txt" filter becomes "report.txt".
                    fileName = new	 string((char*)(*(Int32*)(((int)(SaveResult) + 28)))) + new	 string((char*)(ptr) );
                }

                __IList = new	 System.Collections.ArrayList();

                __IList.Add(fileName);

                _IList = __IList;
            }
            return _IList;
        }
    };
}
