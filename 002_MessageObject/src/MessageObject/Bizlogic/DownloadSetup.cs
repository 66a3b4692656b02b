/*
 * Fetches setup packages and a FAQ file over HTTP into the application's startup folder, and
 * launches related programs when they are not already running. GetSetup picks a package that
 * matches the processor address width reported by WMI, then a control package, and passes each URL
 * to Download. Download stages the file in a fresh ZipTemp folder, unpacks zip archives through
 * UnZip into a single .exe, and copies that into the install folder. URLs, folder names and
 * process names come from the shared DetectionContext.Instance. The public methods that take an
 * unused object parameter fit the WaitCallback and TimerCallback delegate shape, and most of their
 * work runs inside a try block that logs failures.
 */
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Windows.Forms;

namespace MessageObject.Bizlogic
{
    public class DownloadSetup
    {
        /// <summary>
        /// Shared by every static method here; entries are logged under this fixed name rather than
        /// under the type name.
        /// </summary>
        protected static readonly ILog logger = LogManager.GetLogger("Csp3CaDriverTest");

        /// <summary>
        /// Downloads the architecture package and then the control package, one after the other, on
        /// the calling thread; an exception from either Download stops the rest and is only logged.
        /// When the address width is neither 32 nor 64, which includes the empty string returned
        /// after a WMI failure, nothing is downloaded.
        /// </summary>
        public static void GetSetup(Object state)
        {
            string UrlStr = "";
            try
            {
                // GetProcessorArchitecture runs a WMI query on every call, so reaching the 64
                // branch costs a second query.
                if (GetProcessorArchitecture() == "32")
                {
                    UrlStr = DetectionContext.Instance.Download_UrlIEx86;
                    Download(UrlStr);
                }
                else if (GetProcessorArchitecture() == "64")
                {
                    UrlStr = DetectionContext.Instance.Download_UrlIEx64;
                    Download(UrlStr);
                }
                else
                {
                    return;
                }
                // Reached only after one of the architecture downloads returned without throwing;
                // an empty control URL makes Download do nothing.
                UrlStr = DetectionContext.Instance.Download_UrlControl;
                Download(UrlStr);
            }
            catch (Exception ex)
            {
                logger.Error("GetSetup Error　:", ex);
            }
        }
        /// <summary>
        /// Null or empty URLs are ignored. The file name is the last URL segment: a URL ending in
        /// /setup.zip gives setup.zip, and its .exe form, setup.exe, is what ends up in the install
        /// folder.
        /// </summary>
        private static void Download(string UrlStr)
        {
            if (UrlStr != "" && UrlStr != null)
            {
                WebClient myWebClient = new WebClient();
                string FolderPath = "";

                string FileName = Path.GetFileName(UrlStr);
                // Install folder: the startup folder combined with the configured relative path;
                // it is not created here.
                string fullPath = Path.Combine(System.Windows.Forms.Application.StartupPath, DetectionContext.Instance.InstallCAupdatePath);
                // A URL that ends in a separator has no file name, so there is nothing to save and
                // the method returns.
                if (FileName != "" && FileName != null)
                {
                    FolderPath = fullPath + @"\ZipTemp\";
                }
                else
                {
                    return;
                }

                // All work is skipped when a file named fullPath followed directly by the .exe
                // form of the name already exists, so repeated calls do not download again.
                if (System.IO.File.Exists(fullPath + FileName.Replace(".zip", ".exe")) == false)
                {
                    // The staging folder is wiped and recreated so that leftovers from an earlier
                    // or interrupted run cannot be copied by mistake.
                    if (System.IO.Directory.Exists(fullPath + @"\ZipTemp"))
                    {
                        System.IO.Directory.Delete(fullPath + @"\ZipTemp", true);
                    }
                    System.IO.Directory.CreateDirectory(fullPath + @"\ZipTemp");
                    myWebClient.DownloadFile(UrlStr, FolderPath + FileName);

                    // Archives are unpacked into the same staging folder under the .exe name; a
                    // failed unpack returns early and leaves the staging folder in place.
                    if (FileName.Contains(".zip"))
                    {
                        bool IsUnzip = UnZip(FolderPath + FileName, FolderPath, FileName);
                        if (!IsUnzip)
                        {
                            return;
                        }
                    }
                    // File.Copy does not overwrite, so a file already at the destination makes it
                    // throw; the staged files are removed only after the copy succeeds. For a name
                    // without .zip, Replace changes nothing, so the downloaded file itself is
                    // copied and both deletes target the same path.
                    System.IO.File.Copy(FolderPath + FileName.Replace(".zip", ".exe"), fullPath + FileName.Replace(".zip", ".exe"));
                    System.IO.File.Delete(FolderPath + FileName);
                    System.IO.File.Delete(FolderPath + FileName.Replace(".zip", ".exe"));
                }
            }
        }
        /// <summary>
        /// Returns the AddressWidth of the last processor that WMI enumerates, as text such as 32
        /// or 64; on any failure, or when no processor is listed, it returns an empty string.
        /// </summary>
        private static string GetProcessorArchitecture()
        {
            try
            {
                string cpu = string.Empty;
                ConnectionOptions mConnOption = new ConnectionOptions();
                // The scope names the local machine's root\CIMV2 namespace with default connection
                // options.
                ManagementScope mMs = new ManagementScope(@"\\" + "." + @"\root\CIMV2", mConnOption);

                ObjectQuery mQuery = new ObjectQuery(@"SELECT * FROM Win32_Processor");

                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mMs, mQuery);
                ManagementObjectCollection mObjectCollection = mSearcher.Get();
                foreach (ManagementObject mObject in mObjectCollection)
                {
                    cpu = mObject["AddressWidth"].ToString();
                }
                return cpu;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Every entry with a non-empty name is written to the same target, zipedFolder plus
        /// driverName with .zip changed to .exe, so each later entry overwrites the earlier one and
        /// the last entry's contents remain. Returns false when the archive is missing or when any
        /// exception occurs while reading or writing, and true otherwise, including for an archive
        /// with no entries.
        /// </summary>
        public static bool UnZip(string fileToUnZip, string zipedFolder, string driverName)
        {
            #region//變數
            bool result = true;
            FileStream fs = null;
            ZipInputStream zipStream = null;
            ZipEntry ent = null;
            #endregion       
            if (!File.Exists(fileToUnZip))
            {
                logger.Info("無法讀取檔案: " + fileToUnZip);
                return false;
            }
            if (!Directory.Exists(zipedFolder))
            {
                Directory.CreateDirectory(zipedFolder);
            }
            try
            {
                zipStream = new ZipInputStream(File.OpenRead(fileToUnZip));       
                while ((ent = zipStream.GetNextEntry()) != null)
                {
                    if (!string.IsNullOrEmpty(ent.Name))
                    {

                        // Example: zipedFolder C:\App\ZipTemp\ and driverName setup.zip give
                        // C:\App\ZipTemp\setup.exe, whatever the entry is called inside the
                        // archive.
                        string fileName = Path.Combine(zipedFolder, driverName.Replace(".zip", ".exe"));
                        fileName = fileName.Replace('/', '\\');
                        // When the entry name has a folder part, the folder of the target path is
                        // created if it is absent.
                        int dirName = ent.Name.LastIndexOf('/');
                        if (dirName != -1 || fileName.EndsWith("\\"))
                        {
                            string fileDir = dirName != -1 ? fileName.Substring(0, fileName.LastIndexOf('\\')) : fileName;
                            fileDir = fileDir + "\\";
                            if (!Directory.Exists(fileDir))
                            {
                                Directory.CreateDirectory(fileDir);
                            }
                            if (fileDir == fileName) continue;
                        }
                        // Closing the previous entry's stream before File.Create releases the
                        // handle on the same path, which is then reopened and truncated.
                        if (fs != null)
                        {
                            fs.Close();
                        }
                        fs = File.Create(fileName);

                        // Copies the current entry in 2048-byte chunks; Read returns 0 at the end
                        // of the entry, not at the end of the archive.
                        int sourceBytes = 2048;
                        byte[] data = new byte[sourceBytes];
                        while (true)
                        {
                            sourceBytes = zipStream.Read(data, 0, data.Length);
                            if (sourceBytes > 0)
                                fs.Write(data, 0, sourceBytes);
                            else
                                break;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                // Streams are closed whether or not extraction failed, so the archive and the .exe
                // are not left open for the File.Copy and File.Delete calls in Download.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                    zipStream.Dispose();
                }
                if (ent != null)
                {
                    ent = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            return result;
        }
        /// <summary>
        /// Downloads the FAQ file into the temp folder under the startup folder, copies it over any
        /// existing copy in the startup folder, then deletes the temporary one; errors are logged
        /// without the exception details.
        /// </summary>
        public static void DownFaqtxt(Object state)
        {
            try
            {
                string wStrMppExePath = Application.StartupPath;
                string Url = DetectionContext.Instance.Download_UrlFAQ;
                string FaqDirPath = wStrMppExePath + @"\" + DetectionContext.Instance.TEMP_NAME;
                string FileName = DetectionContext.Instance.FAQ_NAME;
                string FolderPath = FaqDirPath + @"\" + FileName;
                if (Url != "")
                {
                    if (!Directory.Exists(FaqDirPath))
                    {
                        Directory.CreateDirectory(FaqDirPath);
                    }
                    WebClient myWebClient = new WebClient();
                    myWebClient.DownloadFile(Url, FolderPath);
                    System.IO.File.Copy(FolderPath, wStrMppExePath + @"\" + FileName, true);
                    System.IO.File.Delete(FolderPath);
                }
            }
            catch (Exception)
            {
                logger.Error("Csp3CaDriverDisk 下載faq檔失敗 發生錯誤");
            }
        }
        /// <summary>
        /// Starts two programs independently. First it starts the configured client path when both
        /// that path and the CSP process name are set and no process by that name runs. Then it
        /// starts a fixed executable in the startup folder when that file exists and no process
        /// named Csp3CaClient runs. GetProcessesByName expects a name without the .exe extension.
        /// </summary>
        public static void StartCAClient(Object state)
        {
            string wStrCAClientPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"esctlaLUpdate10.23.exe");
            string csp = DetectionContext.Instance.CSPName;
            string wStrAutoCspPath = DetectionContext.Instance.CAClientPath;
            try
            {
                if (wStrAutoCspPath != "" && csp != "")
                {
                    Process[] myProcesses = Process.GetProcessesByName(csp);
                    if (myProcesses.Length == 0)
                    {
                        // If Process.Start throws, for example for a missing file, control jumps
                        // to the catch, which also skips the second program.
                        Process.Start(wStrAutoCspPath);
                    }
                }
                if (System.IO.File.Exists(wStrCAClientPath))
                {
                    Process[] myProcesses = Process.GetProcessesByName("Csp3CaClient");
                    if (myProcesses.Length == 0)
                    {
                        Process.Start(wStrCAClientPath);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("StartCAClient : ", ex);
            }
        }
        /// <summary>
        /// Looks up a value named after the CSP under the Uninstall key in HKLM, and starts the
        /// file it names unless a process with the CSP name is already running. An absent key or
        /// value yields an empty path, which File.Exists rejects, so nothing starts.
        /// </summary>
        public static void StartCADriver(Object state)
        {
            string SubKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
            string myCSP = DetectionContext.Instance.CSPName;
            string FilePath = GetRegistryData(Microsoft.Win32.Registry.LocalMachine, SubKey, myCSP);
            try
            {
                if (System.IO.File.Exists(FilePath))
                {
                    Process[] myProcesses = Process.GetProcessesByName(myCSP);
                    if (myProcesses.Length == 0)
                    {
                        Process.Start(FilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("StartCAClient : ", ex);
            }
        }
        /// <summary>
        /// Returns the named value as text, or an empty string when the subkey is absent. A missing
        /// value makes GetValue return null, so ToString throws; the error is logged and the result
        /// stays empty.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string result = "";
            RegistryKey rk = root.OpenSubKey(subkey);
            if (rk != null)
            {
                try
                {
                    result = rk.GetValue(name).ToString();
                }
                catch (Exception ex)
                {
                    logger.Error("GetRegistryData有問題", ex);
                }
                rk.Close();
            }
            return result;
        }
    }
}
