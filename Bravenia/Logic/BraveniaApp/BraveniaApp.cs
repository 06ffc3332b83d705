/*
 * Builds the authoring tool's service objects, connects them to one another and owns their
 * lifetime. The constructor puts the DrpEdit library folder at the front of this process's PATH,
 * creates the authoring server proxy, the disc editor and the exporter, hands both the proxy, and
 * loads the disc-type selection template. Initialize must follow: it creates the remaining
 * services, takes the project data and the contents and disc models from the project manager, and
 * passes them to the editors, converter and exporter. The getters return these shared instances,
 * and Dispose releases each one and clears its field.
 */
namespace Bravenia.Logic.BraveniaApp
{
    using System;
    using ASProxy;
    using Bravenia.Logic.Convertor;
    using Bravenia.Logic.DiscEditor;
    using Bravenia.Logic.DiscExportor;
    using Bravenia.Logic.DiscPreview;
    using Bravenia.Logic.Player;
    using Bravenia.Logic.ProjectManagement;
    using Bravenia.Model;
    using Bravenia.Utility;

    /// <summary>
    /// BraveniaAppのラッパークラス
    /// </summary>
    public partial class BraveniaApp : IDisposable
    {
        /// <summary>
        /// The single proxy instance shared by the disc editor, the exporter and the preview. It is
        /// created in the constructor, so it is available before Initialize runs.
        /// </summary>
        private IAuthoringServerProxy m_pASProxy;
        private IDiscEditorManager m_pDiscEditor;
        private IDiscPreview m_pDiscPreview;
        private IDiscExport m_pDiscExporter;
        /// <summary>
        /// This field and those after it, through the mid-file manager, are assigned only in
        /// Initialize, so they stay null until then. After Dispose they are null again.
        /// </summary>
        private IContentsEditor m_pContentsEditor;
        private ProjectManager m_pProjectManager;
        private ProjectConverter m_pProjectConverter;
        private IUndoRedo m_pUndoRedo;
        private MidFileManagerWrapper m_pMidFileManager;
        /// <summary>
        /// Becomes true only as the last step of Initialize, and is cleared again when the object
        /// is disposed or finalized.
        /// </summary>
        private bool m_isInitialize;

        /// <summary>
        /// The language is used only to create the proxy. Every other service is built without it.
        /// </summary>
        public BraveniaApp(LangType language)
        {
            string drpEditPath;
            m_isInitialize = false;

            // ここでPATHにDRPEditを登録する
            // The library path is registered before any service object is created, so that
            // anything those constructors load from it can be found.
            drpEditPath = GetDrpCommonPath("DrpEditPath");
            // When neither the registry value nor the install folder gives a path, PATH is left as
            // it is and the services are still created.
            if (!string.IsNullOrEmpty(drpEditPath))
            {
                // StringToHGlobalUni allocates unmanaged memory that the GC does not track, so
                // the block must be freed with FreeHGlobal after addLibPath returns, or it leaks
                // for the life of the process.
                IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(drpEditPath);
                unsafe
                {
                    // The buffer is written and read as 16-bit characters.
                    ushort* pOutPath = (ushort*)ptr.ToPointer();
                    addLibPath(pOutPath);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)pOutPath);
                    pOutPath = null;
                }
            }

            /* -------------------------------------------------- */
            /* ASProxyのインスタンス生成                          */
            /* -------------------------------------------------- */
            m_pASProxy = new AuthoringServerProxy(language);

            /* -------------------------------------------------- */
            /* オーサリングツールのインスタンス定義               */
            /* -------------------------------------------------- */
            m_pDiscEditor = new DiscEditorManager();
            m_pDiscExporter = new DiscExport();

            /* -------------------------------------------------- */
            /* 	DiscEditor、DiscExportにASProxyのI/F設定          */
            /* -------------------------------------------------- */
            m_pDiscEditor.SetAuthoringServerInterface(m_pASProxy);
            // Both objects get the same proxy instance. Initialize later passes that instance to
            // DiscPreview as well, and GetASProxyInterface returns it.
            m_pDiscExporter.SetAuthoringServerInterface(m_pASProxy);

            /* -------------------------------------------------- */
            /* ディスクタイプ選択画面作成                         */
            /* -------------------------------------------------- */
            m_pDiscEditor.LoadTemplateForDiscTypeSelect();
        }

        /// <summary>
        /// Creates the services that depend on project data and connects them to the objects made
        /// in the constructor. It has to be called once after construction, before any getter whose
        /// object is created here is used.
        /// </summary>
        public void Initialize()
        {
            BraveniaProjectData pData = null;
            ContentsModel pContentsModel = null;
            DiscModel pDiscModel = null;

            m_pContentsEditor = new ContentsEditor();
            m_pProjectManager = new ProjectManager();
            m_pProjectConverter = new ProjectConverter();
            m_pUndoRedo = new UndoRedo();
            m_pMidFileManager = new MidFileManagerWrapper();
            // The preview receives the converter before SetProjectData is called on it further
            // down, so the two share one converter instance.
            m_pDiscPreview = new DiscPreview(m_pASProxy, m_pProjectConverter);

            // プロジェクト、ディスクモデルを取得
            pData = m_pProjectManager.GetProjectData();
            // The project data, the contents model and the disc model all come from the project
            // manager created just above. Editing through the editors therefore changes the data
            // that the converter and exporter read.
            pContentsModel = m_pProjectManager.GetContentsModel();

            // ContentsEditorにContentsModelのI/Fを設定
            m_pContentsEditor.SetContentsModel(pContentsModel);

            // ContentsEditorにUndoRedoのI/Fを設定
            m_pContentsEditor.SetIUndoRedo(m_pUndoRedo);

            // DiscEditorにDiscModelのI/Fを設定
            pDiscModel = m_pProjectManager.GetDiscModel();
            m_pDiscEditor.SetDiscModel(pDiscModel);
            // The disc model is set before the editor's own Initialize is called, in that order.
            m_pDiscEditor.Initialize();

            // ProjectConverterにProjectDataのpointerを設定
            m_pProjectConverter.SetProjectData(pData);
            // Before exporting, the exporter needs both this converter and the proxy it was given
            // in the constructor. It has both only after construction and Initialize have run.
            m_pDiscExporter.SetProjectConverterInterface(m_pProjectConverter);

            // The flag is set last, so it stays false if any step above throws.
            m_isInitialize = true;
        }

        /// <summary>
        /// Runs only when Dispose() was never called, because Dispose suppresses finalization. It
        /// passes false into the shared Dispose path.
        /// </summary>
        ~BraveniaApp()
        {
            Dispose(false);
        }

        /// <summary>
        /// ツールキットの終了処理
        /// </summary>
        private void CleanUp()
        {
            /* -------------------------------------------------- */
            /* ASProxyのオブジェクト破棄                          */
            /* -------------------------------------------------- */
            if (m_pASProxy != null)
            {
                // The proxy is disposed first, before the editor, preview and exporter that hold
                // it. Each service is disposed only if its runtime type implements IDisposable,
                // and its field is nulled either way, so a second CleanUp does nothing.
                IDisposable disposable = m_pASProxy as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pASProxy = null;
            }

            /* -------------------------------------------------- */
            /* DiscEditorManagerのオブジェクト破棄                */
            /* -------------------------------------------------- */
            if (m_pDiscEditor != null)
            {
                IDisposable disposable = m_pDiscEditor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pDiscEditor = null;
            }

            /* -------------------------------------------------- */
            /* DiscPreviewオブジェクト破棄                        */
            /* -------------------------------------------------- */
            if (m_pDiscPreview != null)
            {
                IDisposable disposable = m_pDiscPreview as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pDiscPreview = null;
            }

            /* -------------------------------------------------- */
            /* DiscExporterオブジェクト破棄                       */
            /* -------------------------------------------------- */
            if (m_pDiscExporter != null)
            {
                IDisposable disposable = m_pDiscExporter as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pDiscExporter = null;
            }

            /* -------------------------------------------------- */
            /* ContentsEditorのオブジェクト破棄                   */
            /* -------------------------------------------------- */
            if (m_pContentsEditor != null)
            {
                IDisposable disposable = m_pContentsEditor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pContentsEditor = null;
            }

            /* -------------------------------------------------- */
            /* ProjectManagerのオブジェクト破棄                   */
            /* -------------------------------------------------- */
            if (m_pProjectManager != null)
            {
                // ProjectManager and MidFileManagerWrapper are held as concrete types, so their
                // Dispose is called directly without the IDisposable check.
                m_pProjectManager.Dispose();
                m_pProjectManager = null;
            }

            /* -------------------------------------------------- */
            /* ProjectConverterのオブジェクト破棄                 */
            /* -------------------------------------------------- */
            if (m_pProjectConverter != null)
            {
                IDisposable disposable = m_pProjectConverter as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pProjectConverter = null;
            }

            /* -------------------------------------------------- */
            /* UndoRedoのオブジェクト破棄                         */
            /* -------------------------------------------------- */
            if (m_pUndoRedo != null)
            {
                IDisposable disposable = m_pUndoRedo as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pUndoRedo = null;
            }

            /* -------------------------------------------------- */
            /* MidFileManagerオブジェクト破棄                     */
            /* -------------------------------------------------- */
            if (m_pMidFileManager != null)
            {
                m_pMidFileManager.Dispose();
                m_pMidFileManager = null;
            }
        }

        /// <summary>
        /// プレイヤ用インタフェースを取得する。
        /// </summary>
        /// <returns>プレイヤ用インタフェース</returns>
        public PlayerWrapper GetPlayerInterface()
        {
            // Each call creates a new PlayerWrapper. This class keeps no reference to it and never
            // disposes it, so the caller owns it.
            return new PlayerWrapper();
        }

        /// <summary>
        /// ASProxyインターフェースを取得する。
        /// </summary>
        /// <returns>ASProxyインターフェース</returns>
        public IAuthoringServerProxy GetASProxyInterface()
        {
            return m_pASProxy;
        }

        /// <summary>
        /// DiscEditorManagerインターフェースを取得する。
        /// </summary>
        /// <returns>DiscEditorManagerインターフェース</returns>
        public IDiscEditorManager GetDiscEditorInterface()
        {
            return m_pDiscEditor;
        }

        /// <summary>
        /// DiscPreviewインターフェースを取得する。
        /// </summary>
        /// <returns>DiscPreviewインターフェース</returns>
        public IDiscPreview GetDiscPreviewInterface()
        {
            // Null before Initialize creates the preview and after Dispose clears it, as with the
            // other getters for objects made in Initialize.
            return m_pDiscPreview;
        }

        /// <summary>
        /// DiscExporterインターフェースを取得する。
        /// </summary>
        /// <returns>DiscExporterインターフェース</returns>
        public IDiscExport GetDiscExporterInterface()
        {
            return m_pDiscExporter;
        }

        /// <summary>
        /// ContentsEditorインターフェースを取得する。
        /// </summary>
        /// <returns>ContentsEditorインターフェース</returns>
        public IContentsEditor GetContentsEditorInterface()
        {
            return m_pContentsEditor;
        }

        /// <summary>
        /// ProjectManagerインターフェースを取得する。
        /// </summary>
        /// <returns>ProjectManagerインターフェース</returns>
        public IProjectManager GetProjectManagerInterface()
        {
            // Returns the concrete ProjectManager field through its IProjectManager interface.
            return m_pProjectManager;
        }

        /// <summary>
        /// UndoRedoインターフェースを取得する。
        /// </summary>
        /// <returns>UndoRedoインターフェース</returns>
        public IUndoRedo GetUndoRedoInterface()
        {
            return m_pUndoRedo;
        }

        /// <summary>
        /// MidFileManagerインターフェースを取得する。
        /// </summary>
        /// <returns>MidFileManagerインターフェース</returns>
        public MidFileManagerWrapper GetMidFileMngWrapperInterface()
        {
            return m_pMidFileManager;
        }

        /// <summary>
        /// アクセサ
        /// </summary>
        public bool IsInitialize()
        {
            // Lets callers check whether Initialize has completed and the object has not been
            // disposed since.
            return m_isInitialize;
        }

        /// <summary>
        /// ソニーコンピュータのチェック
        /// </summary>
        public static bool CheckIfSonyComputer()
        {
            // Always passes true, so the manufacturer comparison ignores case.
            return CheckIfSonyComp(true);
        }

        /// <summary>
        /// Returns the registry value stored under name. If that value is null or empty, it falls
        /// back to the install folder with "\Common\DrpEdit" appended, so an install folder X gives
        /// X\Common\DrpEdit. When the install folder is empty as well, that empty result is
        /// returned unchanged.
        /// </summary>
        public string GetDrpCommonPath(string name)
        {
            string strRetPath;
            string strValue = null;
            RegistryEditor registry = null;

            // pelvovan_long0000系マシンの調査
            registry = new RegistryEditor();
            strValue = registry.ReadValue(PelvovanProject.Click_to_Disc_Editor,
                                               BraveniaModule.DiscEditor,
                                               name);

            // pelvovan_long0000系マシン以外なのでここで判定、取得
            if (string.IsNullOrEmpty(strValue))
            {
                // An empty or null install folder gets no suffix, so the caller can recognise the
                // missing path with IsNullOrEmpty.
                strRetPath = this.GetAppPath();
                if (!string.IsNullOrEmpty(strRetPath))
                {
                    // Bravenia本体からの相対パスを作成
                    strRetPath += "\\Common\\DrpEdit";
                }

                // pelvovan_long0000系マシン以外はBravenia本体からの相対パスに
                strValue = strRetPath;
            }

            return strValue;
        }

        /// <summary>
        /// PATHにパスを登録する: the folder goes first in this process's PATH, so the libraries
        /// in it are found.
        /// </summary>
        private static unsafe void addLibPath(ushort* pPath)
        {
            // Reads UTF-16 characters up to the first zero character, so the buffer must be
            // null-terminated, as StringToHGlobalUni makes it.
            string path = new string((char*)pPath);
            string current = Environment.GetEnvironmentVariable("PATH");
            // Prepending lets this folder win over same-named libraries elsewhere on PATH. The
            // change affects only this process and processes it starts later. Each constructed
            // instance prepends again, so repeated construction adds duplicate entries.
            Environment.SetEnvironmentVariable("PATH", string.IsNullOrEmpty(current) ? path : path + System.IO.Path.PathSeparator + current);
        }

        /// <summary>
        /// The folder the disc editor is installed in, as its setup registered it; empty when it
        /// is not installed.
        /// </summary>
        private string GetAppPath()
        {
            // A new RegistryEditor is created for each read. No registry state is kept between
            // calls.
            RegistryEditor registry = new RegistryEditor();
            return registry.ReadValue(PelvovanProject.Click_to_Disc_Editor_InstallPath, BraveniaModule.General, "ApplicationDir");
        }

        /// <summary>
        /// True when the computer's manufacturer, as the system reports it, is the company of the
        /// products; the comparison ignores case when bIgnoreCase is set. A system that cannot
        /// tell gives false.
        /// </summary>
        private static bool CheckIfSonyComp(bool bIgnoreCase)
        {
            try
            {
                // Queries WMI for the manufacturer of the computer system. Every returned instance
                // is checked, and the first match returns true.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT Manufacturer FROM Win32_ComputerSystem"))
                {
                    foreach (System.Management.ManagementObject system in searcher.Get())
                    {
                        // Convert.ToString turns a missing property into an empty string, and Trim
                        // removes padding, before the comparison.
                        string manufacturer = Convert.ToString(system["Manufacturer"]).Trim();
                        // Compares against the name from RegistryEditor.GetCompanyName(),
                        // ordinally, either case-sensitive or case-insensitive depending on
                        // bIgnoreCase.
                        if (string.Equals(manufacturer, RegistryEditor.GetCompanyName(), bIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when no instance matched, when the query returned nothing, or after any
            // exception, such as WMI being unavailable, which the empty catch swallows.
            return false;
        }

        #region IDisposable メンバ

        /// <summary>
        /// 明示的に呼び出された時にマネージ/アンマネージ リソースを開放し、暗黙的に呼び出された時にアンマネージ リソースを開放する
        /// </summary>
        /// <param name="disposing">マネージ/アンマネージ リソースを開放するには true、アンマネージ リソースだけを開放するには false</param>
        protected virtual void Dispose(bool disposing)
        {
            // Both branches end in CleanUp, so the explicit and finalizer paths release the same
            // set of objects.
            if (disposing)
            {
                // 明示的に呼び出された場合はマネージ/アンマネージの両方のリソースを開放する
                this.DisposeResources();
            }
            else
            {
                // 暗黙的に呼び出された場合はアンマネージ リソースのみを開放する
                this.FinalizeResources();
            }
        }

        // 明示的な破棄時の処理
        private void DisposeResources()
        {
            // The flag is cleared before cleanup, so IsInitialize reports false even while the
            // services are being released.
            m_isInitialize = false;
            this.CleanUp();
        }

        // ファイナライズ時の処理
        private void FinalizeResources()
        {
            // Same steps as DisposeResources. On this path the finalizer thread runs them.
            m_isInitialize = false;
            this.CleanUp();
        }

        /// <summary>
        /// リソースの解放を行います。
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the services, and SuppressFinalize then keeps the finalizer
            // from running CleanUp a second time.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
