/*
 * Holds the settings of a disc slideshow: one SlideShowData per slide carries its transition
 * index, name and file path and reports each change through PropertyChanged, while
 * SlideShowCollection keeps the show-wide options, the ordered slide list and the audio file list.
 * The collection owns its two lists for its whole life and refills them in place rather than
 * swapping in new instances, so anything holding the lists returned by GetSlideShowCollection or
 * GetAudioFile keeps seeing current contents. The current transition index is kept apart from the
 * slides and is not checked against their count.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Bravenia.Logic.DiscEditor
{
    public class SlideShowData : INotifyPropertyChanged
    {
        /// <summary>
        /// These strings are the names sent in PropertyChanged, so they must stay equal to the
        /// property names for listeners that match by name.
        /// </summary>
        private const string TRANSITIONINDEX = "TransitionIndex";
        private const string TRANSITIONNAME = "TransitionName";
        private const string TRANSITIONFILEPATH = "TransitionFilePath";

        public SlideShowData()
        {
            m_transitionIndex = 0;
            m_transitionName = null;
            m_transitionFilePath = null;
        }

        public uint TransitionIndex
        {
            get
            {
                return m_transitionIndex;
            }
            set
            {
                m_transitionIndex = value;
                OnPropertyChanged(TRANSITIONINDEX);
            }
        }
        public string TransitionName
        {
            get
            {
                return m_transitionName;
            }
            set
            {
                m_transitionName = value;
                OnPropertyChanged(TRANSITIONNAME);
            }
        }

        public string TransitionFilePath
        {
            get
            {
                return m_transitionFilePath;
            }
            set
            {
                m_transitionFilePath = value;
                OnPropertyChanged(TRANSITIONFILEPATH);
            }
        }
        /// <summary>
        /// Starting the event with an empty handler lets OnPropertyChanged invoke it without a null
        /// check, even when nobody has subscribed.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged = delegate { };
        protected void OnPropertyChanged(String info)
        {
            // A null name raises no event at all.
            if (info != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Fields
        private uint m_transitionIndex;
        private string m_transitionName;
        private string m_transitionFilePath; 
        #endregion
    }

    public class SlideShowCollection
    {
        /// <summary>
        /// Random transitions start on while the other flags start off; m_isUseShuf is not set here
        /// and so starts false. Both lists are created here, so neither getter returns null.
        /// </summary>
        public SlideShowCollection()
        {
            m_pictureSpan = 0;
            m_isUseCaption = false;
            m_useAutoAdjust = false;
            m_useRandomTransition = true;
            m_slideShowCollection = null;
            m_currentTransitionIndex = 0;
            m_audioFileList = null;

            m_slideShowCollection = new ObservableCollection<SlideShowData>();
            m_audioFileList = new ArrayList();
        }

        public uint PictureSpan
        {
            get
            {
                return m_pictureSpan;
            }
            set
            {
                m_pictureSpan = value;
            }
        }
        public bool UseCaption
        {
            // These attributes make the bool cross to unmanaged code as a single byte.
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_isUseCaption;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                m_isUseCaption = value;
            }
        }

        public bool AutoAdjust
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_useAutoAdjust;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                m_useAutoAdjust = value;
            }
        }
        public bool RandomTransition
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_useRandomTransition;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                m_useRandomTransition = value;
            }
        }
        public bool ShufValue
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_isUseShuf;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                m_isUseShuf = value;
            }
        }

        /// <summary>
        /// Replaces rather than appends: with three slides stored, passing a list of two leaves
        /// exactly those two, in the same order, and passing null leaves the list empty. The
        /// SlideShowData objects themselves are shared with the caller's list, so later edits to
        /// them show up here.
        /// </summary>
        public void AddItem(ObservableCollection<SlideShowData> slideShowList)
        {
            m_slideShowCollection.Clear();
            if (slideShowList != null)
            {
                for (int i = 0; i < slideShowList.Count; i++)
                {
                    m_slideShowCollection.Add(slideShowList[i]);
                }
            }
        }

        /// <summary>
        /// The index is handed back as stored; nothing here keeps it inside the slide count.
        /// </summary>
        public uint GetCurrentTransitionIndex()
        {
            return m_currentTransitionIndex;
        }
        public void SetCurrentTransitionIndex(uint index)
        {
            m_currentTransitionIndex = index;
        }
        /// <summary>
        /// Returns the live collection, not a copy, so changes made through it change this object.
        /// </summary>
        public ObservableCollection<SlideShowData> GetSlideShowCollection()
        {
            return m_slideShowCollection;
        }
        /// <summary>
        /// Also the live list, not a copy.
        /// </summary>
        public ArrayList GetAudioFile()
        {
            return m_audioFileList;
        }
        public void SetAudioFile(ArrayList audioList)
        {
            // Unlike AddItem, a null list keeps the current audio files instead of clearing them.
            // Passing the stored list itself keeps it as it is.
            if (audioList != null && audioList != m_audioFileList)
            {
                // Clearing first makes the stored list equal the given one.
                m_audioFileList.Clear();
                for (int i = 0; i < audioList.Count; i++)
                {
                    m_audioFileList.Add(audioList[i]);
                }
            }
        }

        #region Fields
        private uint m_pictureSpan;
        private bool m_isUseCaption;
        private bool m_useAutoAdjust;
        private bool m_useRandomTransition;
        private bool m_isUseShuf;
        /// <summary>
        /// This instance is only cleared and refilled, never replaced, so bindings or references to
        /// it stay valid.
        /// </summary>
        private ObservableCollection<SlideShowData> m_slideShowCollection;
        private uint m_currentTransitionIndex;

        private ArrayList m_audioFileList;
        #endregion
    }
}
