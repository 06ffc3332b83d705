using System;
using System.Collections;

namespace Bravenia.Model
{
    /// <summary>
    /// The slideshow of the disc: its music, timing and transition.
    /// </summary>
    public class SlideShowInfo
    {
        /// <summary>
        /// Seconds each picture is shown unless the user chooses otherwise.
        /// </summary>
        private const uint DEFAULT_SHOW_PICTURE_SPAN = 5;

        #region member
        private ArrayList m_audioFile;
        private ArrayList m_audioFileAndProperty;
        private bool m_autoAdjustFlag;
        private bool m_showingCaptionCase;
        private bool m_randomtransitionUseCase;
        private bool m_shufState;
        private uint m_showPictureSpan;
        private string m_name;
        private string m_pluginID;
        private string m_transitionFilePath;
        private string m_transitionID;
        #endregion

        public SlideShowInfo()
        {
            m_audioFile = new ArrayList();
            m_audioFileAndProperty = new ArrayList();
            m_showPictureSpan = DEFAULT_SHOW_PICTURE_SPAN;
            m_name = String.Empty;
            m_pluginID = String.Empty;
            m_transitionFilePath = String.Empty;
            m_transitionID = String.Empty;
        }

        #region get/set
        /// <summary>
        /// The music, as MusicInfo objects.
        /// </summary>
        public ArrayList GetAudioFile() { return m_audioFile; }
        /// <summary>
        /// Sets the music, and reads each file's properties for GetAudioFileAndProperty.
        /// </summary>
        public void SetAudioFile(ArrayList audioFile)
        {
            m_audioFile = audioFile;
            m_audioFileAndProperty = new ArrayList();
            foreach (MusicInfo music in audioFile)
            {
                MediaFileProperty property = new MediaFileProperty();
                MediaFileManager.GetInstance().GetMediaFileProperty(music.MusicPath, property, true);
                m_audioFileAndProperty.Add(property);
            }
        }
        /// <summary>
        /// The music as MediaFileProperty objects, in the order of GetAudioFile.
        /// </summary>
        public ArrayList GetAudioFileAndProperty() { return m_audioFileAndProperty; }
        /// <summary>
        /// True when the pictures' time is fitted to the music.
        /// </summary>
        public bool GetAutoAdjustFlag() { return m_autoAdjustFlag; }
        public void SetAutoAdjustFlag(bool flag) { m_autoAdjustFlag = flag; }
        /// <summary>
        /// True when the date and time are shown as a caption.
        /// </summary>
        public bool GetShowingCaptionCase() { return m_showingCaptionCase; }
        public void SetShowingCaptionCase(bool flag) { m_showingCaptionCase = flag; }
        public bool GetRandomtransitionUseCase() { return m_randomtransitionUseCase; }
        public void SetRandomtransitionUseCase(bool flag) { m_randomtransitionUseCase = flag; }
        public bool GetShufState() { return m_shufState; }
        public void SetShufState(bool flag) { m_shufState = flag; }
        public uint GetShowPictureSpan() { return m_showPictureSpan; }
        public void SetShowPictureSpan(uint span) { m_showPictureSpan = span; }
        public string GetName() { return m_name; }
        public void SetName(string name) { m_name = name; }
        public string GetPluginID() { return m_pluginID; }
        public void SetPluginID(string pluginID) { m_pluginID = pluginID; }
        public string GetTransitionFilePath() { return m_transitionFilePath; }
        public void SetTransitionFilePath(string path) { m_transitionFilePath = path; }
        public string GetTransitionID() { return m_transitionID; }
        public void SetTransitionID(string transitionID) { m_transitionID = transitionID; }
        #endregion
    }
}
