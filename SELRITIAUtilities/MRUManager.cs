namespace Intel.SELRITIA.Utilities
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Windows.Controls;
    using Intel.SELRITIA.Logging;
    using Microsoft.Win32;

    /// <summary>
    /// This class manages the registry updates when a new executable
    /// is chosen from the file open dialog box. It stores the chosen
    /// executable in the registry with 'MRUFiles' as the core registry
    /// key. It maintains a list of most recently used files. It display the 5
    /// most recently used files in the combo box. An MRU manager object should
    /// be created in all windows that allow file selection through the browse
    /// dialog box.
    /// </summary>
    public class MRUManager
    {
        /// <summary>
        /// Values are stored as file0, file1 and so on, file0 being the most recent.
        /// </summary>
        private const string regEntryName = "file";
        private ComboBox m_cbTestExePaths;
        private string m_strRegistryPath;
        private int m_iMaxTestExecutables;
        private ArrayList m_MRUList;

        /// <summary>
        /// MRUManager constructor.
        /// </summary>
        public MRUManager()
        {
            this.m_MRUList = new ArrayList();
            // Only the five latest paths are kept and shown.
            this.m_iMaxTestExecutables = 5;
        }

        /// <summary>
        /// This method initializes the textbox, registry path. It also loads
        /// the most recently executable to the textbox.
        /// </summary>
        /// <param name="cbTestExePaths"></param>
        /// <param name="strRegPath"></param>
        public void Initialize(ComboBox cbTestExePaths, string strRegPath)
        {
            this.m_cbTestExePaths = cbTestExePaths;
            this.m_strRegistryPath = strRegPath;
            // MRUFiles is appended with exactly one separator whether or not the path ends in a
            // backslash.
            if (this.m_strRegistryPath.EndsWith("\\"))
            {
                this.m_strRegistryPath = this.m_strRegistryPath + "MRUFiles";
            }
            else
            {
                this.m_strRegistryPath = this.m_strRegistryPath + "\\MRUFiles";
            }

            LoadMRU();
        }

        /// <summary>
        /// This function adds file path to the MRU list.
        /// </summary>
        /// <param name="strFilePath"></param>
        public void AddFile(string strFilePath)
        {
            if (String.IsNullOrEmpty(strFilePath) == true)
            {
                return;
            }

            try
            {
                // Removing first moves a path already in the list to the front instead of
                // duplicating it.
                this.RemoveFile(strFilePath);

                // Delete Previous MRU Path if max MRU's have been reached
                if (this.m_MRUList.Count == this.m_iMaxTestExecutables)
                {
                    this.m_MRUList.RemoveAt(this.m_iMaxTestExecutables - 1);
                }

                // Insert MRU
                this.m_MRUList.Insert(0, strFilePath);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Critical, Utilities.Resource.Error, ex);
            }
        }

        /// <summary>
        /// This function removes file path from the MRU list.
        /// </summary>
        /// <param name="strFilePath"></param>
        public void RemoveFile(string strFilePath)
        {
            if (String.IsNullOrEmpty(strFilePath) == true)
            {
                return;
            }

            // Contains uses ordinal equality, so paths differing only by case are kept as separate
            // entries.
            if (this.m_MRUList.Contains(strFilePath) == false)
            {
                return;
            }

            this.m_MRUList.RemoveAt(this.m_MRUList.IndexOf(strFilePath));
        }

        /// <summary>
        /// This function stores the MRU list to registry.
        /// </summary>
        public void WriteToRegistry()
        {
            try
            {
                RegistryKey skey;
                int i, iSubKeys;

                // The key lives under HKEY_LOCAL_MACHINE, so writing usually needs elevated
                // rights; failure is only logged.
                skey = Registry.LocalMachine.CreateSubKey(this.m_strRegistryPath);
                if (skey != null)
                {
                    iSubKeys = this.m_MRUList.Count;
                    // All slots are cleared first so a shorter list leaves no stale
                    // higher-numbered values.
                    for (i = 0; i < this.m_iMaxTestExecutables; i++)
                    {
                        skey.DeleteValue(regEntryName + i.ToString(), false);
                    }

                    for (i = 0; i < iSubKeys; i++)
                    {
                        skey.SetValue(regEntryName + i.ToString(), this.m_MRUList[i]);
                    }

                    skey.Close();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Critical, Utilities.Resource.Error, ex);
            }
        }

        /*
         * PRIVATE Helper Functions
         */
        /// <summary>
        /// This function loads the MRU configuration from the registry.
        /// </summary>
        private void LoadMRU()
        {
            try
            {
                this.m_MRUList.Clear();

                string strKeyName;
                string strValue;
                RegistryKey skey;

                skey = Registry.LocalMachine.OpenSubKey(this.m_strRegistryPath);
                if (skey != null)
                {
                    for (int i = 0; i < this.m_iMaxTestExecutables; i++)
                    {
                        strKeyName = regEntryName + i.ToString();
                        // A missing or empty value ends the scan, so a gap hides all later
                        // entries.
                        strValue = (string)skey.GetValue(strKeyName, "");
                        if (strValue.Length == 0)
                        {
                            break;
                        }

                        this.m_MRUList.Add(strValue);
                    }

                    skey.Close();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Critical, Utilities.Resource.Error, ex);
            }

            //Update combo box with MRU executables
            for (int i = 0; i < this.m_MRUList.Count; i++)
            {
                // Items are appended to whatever the combo box holds, so calling Initialize twice
                // adds duplicates.
                this.m_cbTestExePaths.Items.Add(this.m_MRUList[i].ToString());
            }

            if (this.m_cbTestExePaths.Items.Count != 0)
            {
                // Selects the first item, which is the most recent path.
                this.m_cbTestExePaths.SelectedIndex = this.m_cbTestExePaths.Items.IndexOf(this.m_cbTestExePaths.Items.GetItemAt(0));
            }
        }
    }
}
