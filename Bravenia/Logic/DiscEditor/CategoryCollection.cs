/*
 * Holds disc-menu categories for data binding: CategoryInfo describes one category, possibly with
 * its own nested CategoryInfo list, and CategoryCollection keeps one long-lived
 * ObservableCollection of them plus the index and LGuid of the current category. Callers refill
 * the collection with AddItem and read it through GetCategoryCollection. The current index and
 * LGuid are stored apart from the list and are never checked against it. Only CategoryIndex and
 * CategoryName raise PropertyChanged, so only those two refresh bound views when set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ASProxy;
using Bravenia.Model;

namespace Bravenia.Logic.DiscEditor
{
    public class CategoryInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The string must match the CategoryIndex property name exactly, or bindings on that
        /// property never refresh.
        /// </summary>
        private const string CATEGORYINDEX = "CategoryIndex";
        private const string CATEGORYNAME = "CategoryName";

        /// <summary>
        /// Every field starts empty (index 0, no name, no subcategory list, no LGuid), with disc
        /// format DISC_FORMAT_MAX and DVD type DVD_CATEGORY_UNKNOWN until a caller sets them.
        /// </summary>
        public CategoryInfo()
        {
            m_categoryIndex = 0;
            m_pCategoryName = null;
            m_SubCategoryList = null;
            m_hasSubCategory = false;

            m_guid = null;
            m_discFormat = DISC_FORMAT.DISC_FORMAT_MAX;
            m_dvdcategoryType = DVDCATEGORYType.DVD_CATEGORY_UNKNOWN;
        }

        public uint CategoryIndex
        {
            set
            {
                m_categoryIndex = value;
                OnPropertyChanged(CATEGORYINDEX);
            }
            get
            {
                return m_categoryIndex;
            }
        }

        public string CategoryName
        {
            set
            {
                m_pCategoryName = value;
                OnPropertyChanged(CATEGORYNAME);
            }
            get
            {
                return m_pCategoryName;
            }
        }

        /// <summary>
        /// Setting this raises no PropertyChanged, so a view sees a replaced list only when it
        /// binds again; changes inside the list still reach it through ObservableCollection events.
        /// </summary>
        public ObservableCollection<CategoryInfo> SubCategoryList
        {
            set
            {
                m_SubCategoryList = value;
            }
            get
            {
                return m_SubCategoryList;
            }
        }

        /// <summary>
        /// Set independently of SubCategoryList; nothing here keeps the flag in step with whether
        /// that list is null or empty.
        /// </summary>
        public bool HasSubCategory
        {
            set
            {
                m_hasSubCategory = value;
            }
            get
            {
                return m_hasSubCategory;
            }
        }

        public LGuid CategoryGuid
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
        /// Setter only: the value is stored in m_discFormat, but this class offers no way to read
        /// it back.
        /// </summary>
        public DISC_FORMAT CategoryDiscType
        {
            set
            {
                m_discFormat = value;
            }
        }

        public DVDCATEGORYType DVDCategoryType
        {
            set
            {
                m_dvdcategoryType = value;
            }
            get
            {
                return (m_dvdcategoryType);
            }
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

        private uint m_categoryIndex;		//	the index of category

        private string m_pCategoryName;     // the name of the category

        private ObservableCollection<CategoryInfo> m_SubCategoryList; // allocate the subcategory list

        private bool m_hasSubCategory;				//	whether the category has sub category

        private LGuid m_guid;

        private DISC_FORMAT m_discFormat;			// which type of disc the current category items supported

        private DVDCATEGORYType m_dvdcategoryType;

    }

    public class CategoryCollection
    {
        private ObservableCollection<CategoryInfo> m_categoryCollection;
        /// <summary>
        /// Starts at 0 and accepts any uint; it is not checked against the number of categories.
        /// </summary>
        private uint m_currentCategoryIndex;
        private LGuid m_currentCategoryLGuid;
        public CategoryCollection()
        {
            m_categoryCollection = null;
            m_currentCategoryIndex = 0;
            m_currentCategoryLGuid = null;
            // create a new container to store the categoryinfo
            m_categoryCollection = new ObservableCollection<CategoryInfo>();
        }

        /// <summary>
        /// Clear runs before the null check, so passing null leaves the collection empty. The same
        /// CategoryInfo objects are added, not copies. The ObservableCollection instance itself is
        /// kept, so views bound to GetCategoryCollection's result stay attached; for a list of 3
        /// categories they see one Reset and then 3 Add notifications.
        /// </summary>
        public void AddItem(ObservableCollection<CategoryInfo> cateList)
        {
            m_categoryCollection.Clear();
            // add the item to the container
            if (cateList != null && m_categoryCollection != null)
            {
                for (int i = 0; i < cateList.Count; i++)
                {
                    m_categoryCollection.Add(cateList[i]);
                }
            }
        }

        public uint GetCurrentCategoryIndex()
        {
            return m_currentCategoryIndex;
        }

        public void SetCurrentCategoryIndex(uint index)
        {
            m_currentCategoryIndex = index;
        }

        public ObservableCollection<CategoryInfo> GetCategoryCollection()
        {
            return m_categoryCollection;
        }

        public LGuid GetCurrentCategoryLGuid()
        {
            return m_currentCategoryLGuid;
        }

        /// <summary>
        /// Stored as given; null is allowed and is also the starting value.
        /// </summary>
        public void SetCurrentCategoryLGuid(LGuid lguid)
        {
            m_currentCategoryLGuid = lguid;
        }

    }
}
