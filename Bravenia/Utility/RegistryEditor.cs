/*
 * Turns a product selector and a module enum into one registry subkey path, and reads named values
 * from that path as text. ReadValue builds the path with CreateRegistryPath and looks in the
 * current user's hive before the local machine hive, so a per-user value hides a machine-wide one
 * of the same name. The two GetRegEdit methods read the user's regional short date and time format
 * strings from a fixed key. Every lookup opens and closes its keys within the call, and nothing is
 * cached between calls.
 */
using System;
using Microsoft.Win32;

namespace Bravenia.Utility
{
    public partial class RegistryEditor
    {
        #region private member

        /// <summary>
        /// Fixed pieces of every path: Software, the company key, then one product key. VERSION is
        /// the subkey under which the disc editor keeps its settings.
        /// </summary>
        private const string SOFTWARE                   = "Software";
        private const string COMPANYNAME                = "Sony Corporation";
        private const string PELVOVAN_VP_Common             = "PELVOVAN VP Common";
        private const string Click_to_Disc_Editor       = "Click to Disc Editor";
        private const string PELVOVAN_Disc_AuthoringServer  = "PELVOVAN Disc Authoring Server";
        private const string STR_PELVOVAN_Disc_AuthoringServer_Menu_Data  = "PELVOVAN Disc Authoring Server Menu Data";
        private const string VERSION                    = "1.0";

        /// <summary>
        /// Module keys written with a backslash nest two levels, so UI_MainWindow ends the path in
        /// ...\UI\MainWindow.
        /// </summary>
        private const string UI_MainWindow              = @"UI\MainWindow";
        private const string UI_ContentPlay             = @"UI\ContentPlay";
        private const string UI_ListPlay                = @"UI\ListPlay";
        private const string UI_OnlineAlbumList         = @"UI\OnlineAlbumList";
        private const string UI_ChapterThumbnailEditor  = @"UI\ChapterThumbnailEditor";
        private const string UI_TemplateSelectBDJ       = @"UI\TemplateSelectBDJ";
        private const string UI_TemplateSelectDVD       = @"UI\TemplateSelectDVD";
        private const string UI_DiscPreviewEditor       = @"UI\DiscPreviewEditor";
        private const string UI_ContentEditor           = @"UI\ContentEditor";
        private const string UI_VideoEditor             = @"UI\VideoEditor";
        private const string UI_MaterialTray            = @"UI\MaterialTray";
        private const string Common                     = "Common";

        private const string UI                         = "UI";
        /// <summary>
        /// Key names for BD_J and DVD_Video, which differ from the enum member names.
        /// </summary>
        private const string BDJ_STR                    = "BD-J";
        private const string DVD_STR                    = "DVD-Video";
        /// <summary>
        /// PATH joins every pair of path parts. ReadValue appends ENTER after each entry of a
        /// multi-string value.
        /// </summary>
        private const string PATH                       = @"\";
        private const string ENTER                      = "\n";
        

        private const string ApplicationDir             = "ApplicationDir";
        private const string App                        = "App";
        /// <summary>
        /// The fixed subkey path Control Panel\International and the two value names that the
        /// GetRegEdit methods read.
        /// </summary>
        private const string CONTROL_PANEL              = "Control Panel";
        private const string INTERNATIONAL              = @"International";
        private const string S_SHORT_DATE               = @"sShortDate";
        private const string S_TIME_FORMAT              = "sTimeFormat";
        #endregion
        #region Constructor
        public RegistryEditor()
        {
        }
        #endregion

        #region private method
        /// <summary>
        /// The company under which the products keep their settings.
        /// </summary>
        internal static string GetCompanyName()
        {
            return COMPANYNAME;
        }

        /// <summary>
        /// Builds the key path that both hives share:
        /// Software\company\project[\version][\module]. The disc editor's settings sit under its
        /// version key, its install path at the product key itself; General adds no module key.
        /// </summary>
        internal void CreateRegistryPath(PelvovanProject pelvovanProject, Enum braveniaModule, ref string sSubhKey)
        {
            // Each case below appends only one product part after this prefix. A project value
            // with no case appends none.
            sSubhKey = SOFTWARE + PATH + COMPANYNAME + PATH;
            switch (pelvovanProject)
            {
                case PelvovanProject.PELVOVAN_VP_Common:
                    sSubhKey += PELVOVAN_VP_Common;
                    break;
                case PelvovanProject.Click_to_Disc_Editor:
                    // For example, Click_to_Disc_Editor with UI_MainWindow gives
                    // Software\<company>\<editor>\1.0\UI\MainWindow, while
                    // Click_to_Disc_Editor_InstallPath with General stops at
                    // Software\<company>\<editor>.
                    sSubhKey += Click_to_Disc_Editor + PATH + VERSION;
                    break;
                case PelvovanProject.Click_to_Disc_Editor_InstallPath:
                    sSubhKey += Click_to_Disc_Editor;
                    break;
                case PelvovanProject.PELVOVAN_Disc_AuthoringServer:
                    sSubhKey += PELVOVAN_Disc_AuthoringServer;
                    break;
                case PelvovanProject.PELVOVAN_Disc_AuthoringServer_Menu_Data:
                    sSubhKey += STR_PELVOVAN_Disc_AuthoringServer_Menu_Data;
                    break;
            }

            // The default is the member's own name. Values of other enum types, and the
            // BraveniaModule members without a case (Message, CommonDialog, SlideShow, HDMV,
            // DvdAttributes, HdTheme, DvdTheme, DiscEditor), therefore become keys named as in
            // code. A null braveniaModule throws here.
            string sModule = braveniaModule.ToString();
            // Only BraveniaModule values are mapped; the is-test keeps the cast below from
            // throwing on another enum type.
            if (braveniaModule is BraveniaModule)
            {
                switch ((BraveniaModule)braveniaModule)
                {
                    case BraveniaModule.General:                    sModule = String.Empty; break;
                    case BraveniaModule.UI_MainWindow:              sModule = UI_MainWindow; break;
                    case BraveniaModule.UI_ContentPlay:             sModule = UI_ContentPlay; break;
                    case BraveniaModule.UI_ListPlay:                sModule = UI_ListPlay; break;
                    case BraveniaModule.UI_OnlineAlbumList:         sModule = UI_OnlineAlbumList; break;
                    case BraveniaModule.UI_ChapterThumbnailEditor:  sModule = UI_ChapterThumbnailEditor; break;
                    case BraveniaModule.UI_TemplateSelectBDJ:       sModule = UI_TemplateSelectBDJ; break;
                    case BraveniaModule.UI_TemplateSelectDVD:       sModule = UI_TemplateSelectDVD; break;
                    case BraveniaModule.UI_DiscPreviewEditor:       sModule = UI_DiscPreviewEditor; break;
                    case BraveniaModule.UI_ContentEditor:           sModule = UI_ContentEditor; break;
                    case BraveniaModule.UI_VideoEditor:             sModule = UI_VideoEditor; break;
                    case BraveniaModule.UI_MaterialTray:            sModule = UI_MaterialTray; break;
                    case BraveniaModule.UI:                         sModule = UI; break;
                    case BraveniaModule.Common:                     sModule = Common; break;
                    case BraveniaModule.App:                        sModule = App; break;
                    case BraveniaModule.BD_J:                       sModule = BDJ_STR; break;
                    case BraveniaModule.DVD_Video:                  sModule = DVD_STR; break;
                }
            }
            // The separator is added together with the module, so an empty module leaves no
            // trailing backslash.
            if (sModule.Length > 0)
            {
                sSubhKey += PATH + sModule;
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// Returns the value called name at the built path, or an empty string when neither hive
        /// has it. The user key is searched first. The machine key is opened read-only and searched
        /// only when the user key is absent or lacks the name. Names are matched ignoring case.
        /// name must be non-null whenever a key has values, because every comparison upper-cases
        /// it.
        /// </summary>
        public string ReadValue(PelvovanProject pelvovanProject, Enum braveniaModule, string name)
        {
            RegistryKey rKey;
            string retValue = null;
            string[] sSubKeyNames, sValueNames;
            int i, j, n, h, q;
            string[] multiStrings;
            RegistryKey currentUser;
            RegistryKey localMachine = null;

            rKey = null;
            sSubKeyNames = null;
            sValueNames = null;
            multiStrings = null;

            // Empty rather than null is the not-found result, and a multi-string match appends its
            // entries onto it.
            retValue = String.Empty;
            string sSubhKey = String.Empty;

            CreateRegistryPath(pelvovanProject, braveniaModule, ref sSubhKey);
            currentUser = Registry.CurrentUser;
            localMachine = Registry.LocalMachine;
            // A null result means the user key is absent, which sends the lookup straight to the
            // machine hive in the else branch.
            rKey = currentUser.OpenSubKey(sSubhKey, true);

            if (rKey != null)
            {
                sSubKeyNames = rKey.GetSubKeyNames();
                sValueNames = rKey.GetValueNames();

                // A user key with neither subkeys nor values skips the scan and falls through to
                // the machine hive.
                if (sSubKeyNames.Length > 0 || sValueNames.Length > 0)
                {
                    i = 0;

                    while(i < sValueNames.Length)
                    {
                        // Upper-casing both sides makes "path" match a stored "Path". GetValueKind
                        // and GetValue then take name as given, which works because registry value
                        // names are case-insensitive.
                        if (sValueNames[i].ToUpper() == name.ToUpper())
                        {
                            RegistryValueKind rKind = rKey.GetValueKind(name);

                            // Each entry is followed by ENTER, so {"a","b"} returns "a\nb\n" and
                            // an empty array returns "".
                            if( rKind == RegistryValueKind.MultiString )
                            {
                                multiStrings = (string[])rKey.GetValue(name);
                                for (h = 0; h < multiStrings.Length; h++)
                                {
                                    retValue += multiStrings[h];
                                    retValue += ENTER;
                                }
                            }
                            else
                            {
                                // Any other kind is converted with ToString, so a DWORD holding 5
                                // returns "5".
                                retValue = rKey.GetValue(name).ToString();
                            }
                            // Closed here because this return skips the Close at the end of the
                            // method.
                            rKey.Close();
                            return retValue;
                        }
                        i++;
                    }
                }

                // No match in the user key: the user key is closed, and rKey is reused for the
                // machine key so that the final Close releases that one.
                rKey.Close();
                rKey = localMachine.OpenSubKey(sSubhKey, false);
                if( rKey != null )
                {
                    sSubKeyNames = rKey.GetSubKeyNames();
                    sValueNames = rKey.GetValueNames();
                    j = 0;
                    // This scan has no subkey/value count guard; an empty value list simply skips
                    // the loop.
                    while( j < sValueNames.Length )
                    {
                        if (sValueNames[j].ToUpper() == name.ToUpper())
                        {
                            RegistryValueKind rKind = rKey.GetValueKind(name);

                            if (rKind == RegistryValueKind.MultiString)
                            {
                                multiStrings = (string[])rKey.GetValue(name);
                                for (n = 0; n < multiStrings.Length; n++)
                                {
                                    retValue += multiStrings[n];
                                    retValue += ENTER;
                                }
                            }
                            else
                            {
                                retValue = rKey.GetValue(name).ToString();
                            }
                            rKey.Close();
                            return retValue;
                        }
                        j++;
                    }
                }
            }
            else
            {
                // No user key at all, so the machine key, opened read-only, is the only source.
                rKey = localMachine.OpenSubKey(sSubhKey, false);
                if (rKey != null)
                {
                    sSubKeyNames = rKey.GetSubKeyNames();
                    sValueNames = rKey.GetValueNames();

                    if (sSubKeyNames.Length > 0 || sValueNames.Length > 0)
                    {
                        q = 0;
                        while( q < sValueNames.Length )
                        {
                            if (sValueNames[q].ToUpper() == name.ToUpper())
                            {
                                RegistryValueKind rKind = rKey.GetValueKind(name);

                                if (rKind == RegistryValueKind.MultiString)
                                {
                                    multiStrings = (string[])rKey.GetValue(name);
                                    for (int i1 = 0; i1 < multiStrings.Length; i1++)
                                    {
                                        retValue += multiStrings[i1];
                                        retValue += ENTER;
                                    }
                                }
                                else
                                {
                                    retValue = rKey.GetValue(name).ToString();
                                }
                                rKey.Close();
                                return retValue;
                            }
                            q++;
                        }
                    }
                }
            }
            // At this point rKey is the machine key after a scan that found no match, or null when
            // the machine key was absent. The user key has already been closed.
            if (rKey != null)
            {
                rKey.Close();
            }
            return retValue;
        }

        /// <summary>
        /// Reads sShortDate under Control Panel\International in the current user's hive. Returns
        /// an empty string when either key is missing. Returns null when the keys exist but the
        /// value does not, because casting a missing value yields null.
        /// </summary>
        public string GetRegEditCurrentSystemShortDate()
        {
            RegistryKey intKey, userKey, rKey = null;
            string sShortDate;
            userKey = null;
            intKey = null;
            sShortDate = null;

            rKey = Registry.CurrentUser;
            userKey = rKey.OpenSubKey(CONTROL_PANEL);
            if (userKey != null)
            {
                intKey = userKey.OpenSubKey(INTERNATIONAL);
            }
            // The empty default is set here, so a missing key gives "" rather than the null
            // assigned above.
            sShortDate = String.Empty;
            if (intKey != null)
            {
                sShortDate = (string)intKey.GetValue(S_SHORT_DATE);
                // Keys are closed inner first, and each only if it was opened.
                intKey.Close();
            }
            if (userKey != null)
            {
                userKey.Close();
            }
            rKey.Close();

            return sShortDate;
        }
        /// <summary>
        /// Same lookup as GetRegEditCurrentSystemShortDate, but reads sTimeFormat.
        /// </summary>
        public string GetRegEditCurrentSystemTimeFormat()
        {
            RegistryKey intKey, userKey, rKey = null;
            string sTimeFormat;
            userKey = null;
            intKey = null;
            sTimeFormat = null;

            rKey = Registry.CurrentUser;
            userKey = rKey.OpenSubKey(CONTROL_PANEL);
            if (userKey != null)
            {
                intKey = userKey.OpenSubKey(INTERNATIONAL);
            }
            sTimeFormat = String.Empty;
            if (intKey != null)
            {
                // As with the short date, a missing value gives null, while a missing key gives
                // the empty default.
                sTimeFormat = (string)intKey.GetValue(S_TIME_FORMAT);
                intKey.Close();
            }
            if (userKey != null)
            {
                userKey.Close();
            }
            rKey.Close();

            return sTimeFormat;
        }
        #endregion
    }
}
