/*
 * Holds disc-menu templates for data binding: TemplateInfo describes one template with its name,
 * thumbnail paths, default audio file and flags, and TemplateCollection keeps one long-lived
 * ObservableCollection of them plus the index of the current template. The TemplateInfo properties
 * that feed the view raise PropertyChanged: index, name, both paths, the loaded thumbnail and the
 * audio file. The flags, LGuid and disc type do not. LoadThumbnail turns ThumbnailPath into the
 * TemplateThumbnail image, so ThumbnailPath must be set before it is called.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using ASProxy;
using Bravenia.Model;

namespace Bravenia.Logic.DiscEditor
{
    public class TemplateInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Each name passed to PropertyChanged must equal its property's name exactly; AUDIOFILE is
        /// "Audiofile" with a lower-case f, matching the Audiofile property.
        /// </summary>
        private const string TEMPLATEINDEX = "TemplateIndex";
        private const string TEMPLATENAME = "TemplateName";
        private const string THUMBNAILSTILLPATH = "ThumbnailStillPath";
        private const string TEMPLATETHUMBNAIL = "TemplateThumbnail";
        private const string THUMBNAILPATH = "ThumbnailPath";
        private const string AUDIOFILE = "Audiofile";
        /// <summary>
        /// Pixel size the thumbnail is decoded to in LoadThumbnail; because both width and height
        /// are set, the picture is stretched to exactly 135 by 76 rather than keeping its aspect
        /// ratio.
        /// </summary>
        private const int thumWidth = 135;
        private const int thumHeight = 76;


        /// <summary>
        /// Defaults: IsWideMenu starts true and CanChangeAble false, the disc format is
        /// DISC_FORMAT_MAX, and all paths, the thumbnail and the LGuid are null.
        /// </summary>
        public TemplateInfo()
        {
            m_templateIndex = 0;
            m_pTemplateName = null;
            m_pThumbnailStillPath = null;
            m_pTemplateThumbnail = null;
            m_pThumbnailPath = null;
            m_AudioFilePath = null;
            m_canChangeAble = false;
            m_isWideMenu = true;
            m_guid = null;
            m_discFormat = DISC_FORMAT.DISC_FORMAT_MAX;
        }

        public uint TemplateIndex
        {
            set
            {
                m_templateIndex = value;
                OnPropertyChanged(TEMPLATEINDEX);
            }
            get
            {
                return m_templateIndex;
            }
        }

        public string TemplateName
        {
            set
            {
                m_pTemplateName = value;
                OnPropertyChanged(TEMPLATENAME);
            }
            get
            {
                return m_pTemplateName;
            }
        }

        /// <summary>
        /// Kept separately from ThumbnailPath; LoadThumbnail reads only ThumbnailPath.
        /// </summary>
        public string ThumbnailStillPath
        {
            set
            {
                m_pThumbnailStillPath = value;
                OnPropertyChanged(THUMBNAILSTILLPATH);
            }
            get
            {
                return m_pThumbnailStillPath;
            }
        }

        public BitmapSource TemplateThumbnail
        {
            set
            {
                m_pTemplateThumbnail = value;
                OnPropertyChanged(TEMPLATETHUMBNAIL);
            }
            get
            {
                return m_pTemplateThumbnail;
            }
        }

        public string ThumbnailPath
        {
            set
            {
                m_pThumbnailPath = value;
                OnPropertyChanged(THUMBNAILPATH);
            }
            get
            {
                return m_pThumbnailPath;
            }
        }

        public string Audiofile
        {
            // the default audio file for a certain template
            set
            {
                m_AudioFilePath = value;
                OnPropertyChanged(AUDIOFILE);
            }
            get
            {
                return m_AudioFilePath;
            }
        }

        public bool CanChangeAble
        {
            set
            {
                m_canChangeAble = value;
            }
            get
            {
                return m_canChangeAble;
            }
        }

        public bool IsWideMenu
        {
            set
            {
                m_isWideMenu = value;
            }
            get
            {
                return m_isWideMenu;
            }
        }
        public LGuid TemplateGuid
        {
            set
            {
                m_guid = value;
            }
            get
            {
                return m_guid;
            }
        }

        /// <summary>
        /// Setter only: the value goes to m_discFormat, with no way to read it back here.
        /// </summary>
        public DISC_FORMAT TemplateDiscType
        {
            set
            {
                m_discFormat = value;
            }

        }
        /// <summary>
        /// Loads the picture at ThumbnailPath, shrunk to the thumbnail size, into
        /// TemplateThumbnail; frozen, so any thread may load it. A picture that cannot be read
        /// leaves no thumbnail.
        /// </summary>
        public void LoadThumbnail()
        {
            BitmapSource thumbnail = null;
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // The Uri constructor needs an absolute path or URI; a null or relative
                // ThumbnailPath throws here and ends in the empty catch.
                image.UriSource = new System.Uri(m_pThumbnailPath);
                image.DecodePixelWidth = thumWidth;
                image.DecodePixelHeight = thumHeight;
                // OnLoad reads the whole picture during EndInit, so the file is not kept open
                // afterwards and read errors surface inside this try.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                // Freezing makes the bitmap immutable, so it can be handed to the UI thread from a
                // worker thread.
                image.Freeze();
                thumbnail = image;
            }
            catch (System.Exception)
            {
            }
            // Assigned after the try, so PropertyChanged fires on every call, on the calling
            // thread, and a failed load replaces any earlier thumbnail with null.
            TemplateThumbnail = thumbnail;
        }

        #region INotifyPropertyChanged 成员

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// A null name is ignored, and when there are no subscribers the event is not raised.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (info != null)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private uint m_templateIndex;	// the index of the template

        private string m_pTemplateName; // the name of the template

        private string m_pThumbnailStillPath;    // the path of thumbnail

        private BitmapSource m_pTemplateThumbnail;    // the template thumbnail image

        private string m_pThumbnailPath;


        private string m_AudioFilePath; // the audio file path of the menu template

        private bool m_canChangeAble; // whether the thumbnail of this template can be changed

        private bool m_isWideMenu;	// whether the Menu is widemenu or not
        private LGuid m_guid;

        private DISC_FORMAT m_discFormat;			// which type of disc the current template supports

    }

    public class TemplateCollection
    {
        private ObservableCollection<TemplateInfo> m_templateCollection;
        /// <summary>
        /// Starts at 0 and accepts any uint; it is not checked against the number of templates.
        /// </summary>
        private uint m_currentTemplateIndex;
        public TemplateCollection()
        {
            m_templateCollection = null;
            m_currentTemplateIndex = 0;
            // create a new container to store the templateinfo
            m_templateCollection = new ObservableCollection<TemplateInfo>();
        }

        /// <summary>
        /// Clear runs before the null check, so passing null leaves the list empty. The same
        /// TemplateInfo objects are added, not copies. The collection instance is kept, so bound
        /// views stay attached and see a Reset followed by one Add per template.
        /// </summary>
        public void AddItem(ObservableCollection<TemplateInfo> tempList)
        {
            m_templateCollection.Clear();
            // add the item to the container
            if (tempList != null)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    m_templateCollection.Add(tempList[i]);
                }
            }
        }

        public uint GetCurrentTemplateIndex()
        {
            return m_currentTemplateIndex;
        }

        public void SetCurrentTemplateIndex(uint index)
        {
            m_currentTemplateIndex = index;
        }

        public ObservableCollection<TemplateInfo> GetTemplateCollection()
        {
            return m_templateCollection;
        }
    }
}
