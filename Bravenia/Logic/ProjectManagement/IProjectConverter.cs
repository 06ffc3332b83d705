/*
 * Declares how project data is handed in with SetProjectData and read back as video lists, disc
 * format values, an update file and estimate inputs.
 */
using System.Collections;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// プロジェクトデータをオーサリング用のデータに変換する
    /// </summary>
    public interface IProjectConverter
    {
        void SetProjectData(BraveniaProjectData projectData);
        bool GetVideoList(ArrayList videoList);
        bool SetVideoList(ArrayList videoList);
        /// <summary>
        /// The three values come back through ref parameters, so the caller must assign them before
        /// the call.
        /// </summary>
        void GetDiscData(ref DISC_FORMAT format, ref bool IfNtsc, ref bool onlyOne);
        bool MakeUpdateFile(ref string filePath);
        bool GetEstimateData(ArrayList videoData, ArrayList pictureData);
    }
}
