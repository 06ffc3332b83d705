/*
 * Declares the contracts between the native file-selection code and the managed hosts, and
 * CFileOpenManager implements all four. The native side calls IFileOpenManagerUpdate with native
 * strings when a list or tree item is selected or double-clicked. The two HwndHost wrappers call
 * the position interfaces when WPF moves them. ICFileOpenManager is the surface callers use to
 * load, navigate and filter.
 */
using System;
using System.Windows;

public interface IFileOpenManagerUpdate
{
    unsafe void OnChangeSelectedItemList(std.StdString* strSelectedItem);
    unsafe void OnDoubleClickItemList(std.StdString* strSelectedItem);
    unsafe void OnChangeSelectedItemTree(std.StdString* strSelectedItem, HICON__* hIcon);
    unsafe void OnDoubleClickStackItem(std.StdString* strStackItem);
}

public interface IWindowListUpdate
{
    void OnWindowListPositionChanged(ref Rect rcList);
}

public interface IWindowTreeUpdate
{
    void OnWindowTreePositionChanged(ref Rect rcTree);
}

namespace Lanletec.FileSelect
{
    public interface ICFileOpenManager
    {
        CFileTree FileTree
        {
            get;
        }
        CFileList FileList
        {
            get;
        }
        void SearchFile();
        void ChangeDirectory(IntPtr pidl);
        void ChangeDirectory(string path);
        void ChangeFileFilter(string filterString);
        void LoadFileOpenManager(string initDirectory, string initFilterString);
        void SelectFolder();
        void SelectAll();
        void SetTreeBackground(ValueType color);
    }
}
