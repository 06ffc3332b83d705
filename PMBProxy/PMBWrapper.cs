/*
 * Wraps one native photo-library factory that the constructor creates and Dispose deletes. Content
 * infos are built per file path and given that same factory pointer, and label lookups go through
 * them. The batch method runs the single-file lookup for each path, records each path's labels in
 * the caller's map and returns a new map from each label to the paths carrying it.
 */
namespace PMBProxy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class PMBWrapper : IDisposable
    {
        /// <summary>
        /// Native factory pointer, set to null after deletion so a second release does nothing.
        /// </summary>
        private unsafe PmbInstanceFactory* m_pFactory;

        public unsafe PMBWrapper()
        {
            this.m_pFactory = PmbInstanceFactory.Create();
        }

        /// <summary>
        /// Releases the photo-library instance; the content infos made from it can no longer read.
        /// </summary>
        private unsafe void ReleaseManaged()
        {
            if (null != this.m_pFactory)
            {
                PmbInstanceFactory.Delete(this.m_pFactory);
                this.m_pFactory = null;
            }
        }

        private void ReleaseUnmanaged()
        {
        }

        public ArrayList GetOneContentLabelName(string mainfilepath)
        {
            ArrayList labellist = new ArrayList();
            PmbContentInfo info = this.CreateContentInfoByPath(mainfilepath);
            // A false lookup yields null rather than a list; a successful lookup with no labels
            // returns an empty list.
            if ((null != info) && info.GetLabelNameListByFilePath(labellist))
            {
                return labellist;
            }
            return null;
        }

        public Dictionary<string, ArrayList> GetAllContentLabelNames(ArrayList filepathList, Dictionary<string, ArrayList> pathlabelmap)
        {
            string fullfilepath = null;
            ArrayList labellist = null;
            Dictionary<string, ArrayList> labelpathlist = new Dictionary<string, ArrayList>();
            for (int i = 0; i < filepathList.Count; i++)
            {
                fullfilepath = (string) filepathList[i];
                labellist = this.GetOneContentLabelName(fullfilepath);
                // Only the first occurrence of a path is stored in the caller's map, and that
                // entry may be null.
                if (!pathlabelmap.ContainsKey(fullfilepath))
                {
                    pathlabelmap.Add(fullfilepath, labellist);
                }
                if (null != labellist)
                {
                    // For example, a.jpg with labels X and Y and b.jpg with X give X→[a.jpg,
                    // b.jpg] and Y→[a.jpg]; a path listed twice is added twice.
                    for (int j = 0; j < labellist.Count; j++)
                    {
                        string key = (string) labellist[j];
                        if (!labelpathlist.ContainsKey(key))
                        {
                            ArrayList list = new ArrayList();
                            list.Add(fullfilepath);
                            labelpathlist.Add(key, list);
                        }
                        else
                        {
                            labelpathlist[key].Add(fullfilepath);
                        }
                    }
                }
            }
            return labelpathlist;
        }

        public unsafe PmbContentInfo CreateContentInfoByPath(string mainfilepath)
        {
            PmbContentInfo info = new PmbContentInfo(mainfilepath);
            // Every info made here shares this one factory pointer rather than owning its own.
            info.SetInstance(this.m_pFactory);
            return info;
        }

        /// <summary>
        /// Only a true argument deletes the factory; false calls ReleaseUnmanaged, which does
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
