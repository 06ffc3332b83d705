/*
 * Declares how project files of several formats are read and saved, and how the project's data,
 * contents model and disc model are handed out. Reads and saves report a PROJECT_ERROR, and
 * reading reports its progress to an IReadProjectCallBack.
 */
using System;
using System.Collections;
using System.Windows.Threading;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// プロジェクトファイルの読込・保存とプロジェクトデータの管理
    /// </summary>
    public interface IProjectManager
    {
        /// <summary>
        /// Because the list is passed by ref, an implementation may replace the caller's list as
        /// well as add to it.
        /// </summary>
        PROJECT_ERROR ReadOnimushaProject(String filePath, ref ArrayList needConvertedFileList);
        PROJECT_ERROR ReadCtdeProject(String filePath, ref ArrayList needConvertedFileList);
        PROJECT_ERROR ReadCtdProject(String filePath, ref ArrayList needConvertedFileList);
        PROJECT_ERROR ReadCtdProjectVEC(String filePath, PlaylistData playlist, ref ArrayList needConvertedFileList);
        ArrayList GetVECData();
        void CreateAnotherProject();
        PROJECT_ERROR SaveProject(string filePath);
        BraveniaProjectData GetProjectData();
        ContentsModel GetContentsModel();
        DiscModel GetDiscModel();
        bool IsHavingProjectData();
        bool ManageConvertedFile(Hashtable fileTable);
        bool IfVecFile(string filePath);
        bool SetDispatcher(Dispatcher uiDispatcher);
        /// <summary>
        /// Receives the object that is told of read progress through NotifyProgressValue.
        /// </summary>
        void AttachProgressObj(IReadProjectCallBack progressObj);
        void SetReadState(bool isCancel);
        void GetOnlinePlaylist(ArrayList onlinePlaylistList);
    }

    /// <summary>
    /// プロジェクト読込の進捗の通知先（ユーザーインターフェースが実装する）
    /// </summary>
    public interface IReadProjectCallBack
    {
        void NotifyProgressValue(int value);
    }

    /// <summary>
    /// プロジェクトの読込・保存の結果。読込クラスと書込みクラスの返す値がそのまま変換される。
    /// </summary>
    public enum PROJECT_ERROR
    {
        SUCCESS = 0,
        CANT_ACCESS_AND_WRITE_FOLDER = 1,
        NOT_ENOUGH_SPACE_FOR_PROJECT_FILE = 2,
        CANT_OPEN_FILES = 3,
        CANT_FIND_FILES = 4,
        DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN = 5,
        /// <summary>
        /// No member has the value 6, so a 6 cast to PROJECT_ERROR compiles but matches no named
        /// case.
        /// </summary>
        PROJECT_ERROR_UNKNOWN = 7
    }
}
