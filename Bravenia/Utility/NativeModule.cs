using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Bravenia.Utility
{
    /// <summary>
    /// Native log writer of the process. Nothing is called through it yet.
    /// </summary>
    internal struct ILogWriterProcess
    {
    }

    /// <summary>
    /// Native power subject: it receives the system's power messages and hands them to the
    /// observers in the list that PowerManager keeps.
    /// </summary>
    internal unsafe struct IPowerSubject
    {
        public PowerProxyNode* m_pProxyList;
    }

    /// <summary>
    /// One attached observer: a GCHandle of the managed IPowerObserverCLI and the next node.
    /// </summary>
    internal unsafe struct PowerProxyNode
    {
        public IntPtr m_pObserver;
        public PowerProxyNode* m_pNext;
    }

    /// <summary>
    /// Native XML parser of the analyzers: a GCHandle of the loaded document, whose target is null
    /// while no XML file is loaded.
    /// </summary>
    internal struct XmlAnalyzer
    {
        public IntPtr m_pDocument;
    }

    /// <summary>
    /// The native functions of the utility module: new and delete of the native classes and the
    /// members reached through their pointers.
    /// </summary>
    internal static unsafe class NativeModule
    {
        private const uint PBT_APMSUSPEND = 0x4;
        private const uint PBT_APMRESUMEAUTOMATIC = 0x12;

        internal static T* New<T>() where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            return p;
        }

        internal static void delete<T>(T* p) where T : unmanaged
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        internal static ILogWriterProcess* CreateLogWriterProcess()
        {
            return New<ILogWriterProcess>();
        }

        #region power
        internal static IPowerSubject* CreatePowerProcess()
        {
            IPowerSubject* pPower = New<IPowerSubject>();
            SystemPower.Register(pPower);
            return pPower;
        }

        internal static void delete(IPowerSubject* pPower)
        {
            SystemPower.Unregister(pPower);
            Marshal.FreeHGlobal((IntPtr)pPower);
        }

        internal static PowerProxyNode* CreatePowerProxyNode(IPowerObserverCLI observer)
        {
            PowerProxyNode* pNode = New<PowerProxyNode>();
            pNode->m_pObserver = (IntPtr)GCHandle.Alloc(observer);
            return pNode;
        }

        internal static void delete(PowerProxyNode* pNode)
        {
            ((GCHandle)pNode->m_pObserver).Free();
            Marshal.FreeHGlobal((IntPtr)pNode);
        }

        internal static IPowerObserverCLI GetObserver(PowerProxyNode* pNode)
        {
            return (IPowerObserverCLI)((GCHandle)pNode->m_pObserver).Target;
        }

        /// <summary>
        /// WM_POWERBROADCAST: every observer is notified; a suspend also reaches SleepOn and the
        /// resume SleepRecover. The change is allowed only if every observer allows it.
        /// </summary>
        internal static bool PowerBroadcast(IPowerSubject* pPower, uint wParam)
        {
            bool allow = true;
            PowerProxyNode* pNext;
            for (PowerProxyNode* pNode = pPower->m_pProxyList; pNode != null; pNode = pNext)
            {
                // An observer may detach itself in its callback, which frees its node.
                pNext = pNode->m_pNext;
                IPowerObserverCLI observer = GetObserver(pNode);
                allow &= observer.Notify(wParam);
                if (wParam == PBT_APMSUSPEND)
                {
                    observer.SleepOn();
                }
                else if (wParam == PBT_APMRESUMEAUTOMATIC)
                {
                    observer.SleepRecover();
                }
            }
            return allow;
        }

        /// <summary>
        /// WM_ENDSESSION: the session ends, so every observer's ShutDownOn is called.
        /// </summary>
        internal static void EndSession(IPowerSubject* pPower)
        {
            PowerProxyNode* pNext;
            for (PowerProxyNode* pNode = pPower->m_pProxyList; pNode != null; pNode = pNext)
            {
                pNext = pNode->m_pNext;
                GetObserver(pNode).ShutDownOn();
            }
        }
        #endregion

        #region XmlAnalyzer
        internal static XmlAnalyzer* CreateXmlAnalyzer()
        {
            XmlAnalyzer* pParser = New<XmlAnalyzer>();
            pParser->m_pDocument = (IntPtr)GCHandle.Alloc(null);
            return pParser;
        }

        internal static void delete(XmlAnalyzer* pParser)
        {
            ((GCHandle)pParser->m_pDocument).Free();
            Marshal.FreeHGlobal((IntPtr)pParser);
        }

        /// <summary>
        /// Loads the file as XML; a file that is not XML leaves no document loaded.
        /// </summary>
        internal static bool Load(XmlAnalyzer* pParser, string fileName)
        {
            GCHandle document = (GCHandle)pParser->m_pDocument;
            document.Target = null;
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(fileName);
                document.Target = xml;
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        internal static XmlDocument GetDocument(XmlAnalyzer* pParser)
        {
            return (XmlDocument)((GCHandle)pParser->m_pDocument).Target;
        }
        #endregion
    }
}
