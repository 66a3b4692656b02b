/*
 * Gathers facts about the local Windows machine and performs a few repair and setup steps. Most
 * checks open registry keys or WMI classes whose paths and property names come from the string
 * table, and report only whether a key exists or what one value reads. Office detection is a
 * chain: GetOfficeVersion tries Word then WPS, GetSupportOfficePrefx maps that result to a prefix,
 * and GetFilter builds text from the prefix. GetWinDir calls GetSysAddressWidth, and
 * RepairDllSysWinDir calls GetWinDir, so each such call repeats the WMI query. ModifyAppSettings
 * refreshes the settings section, so later reads such as IsChineseLanguage see the new value.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Configuration;
using System.ServiceProcess;
using MessageObject.Bizlogic;
using System.Threading;

namespace MessageObject.Helpers
{
    /// <summary>
    /// 系统信息帮助类
    /// </summary>
    public class SysHelper
    {
        /// <summary>
        /// 获取系统位数
        /// </summary>
        /// <returns>返回位数</returns>
        public static int GetSysAddressWidth()
        {
            string addWidth;
            int result;

            try
            {
                addWidth = string.Empty;

                ConnectionOptions mConnOption = new ConnectionOptions();
                ManagementScope mMs = new ManagementScope(StringLookup.StringTable.GetString(6336), mConnOption);

                ObjectQuery mQuery = new ObjectQuery(StringLookup.StringTable.GetString(1696));
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mMs, mQuery);
                ManagementObjectCollection mObjectCollection = mSearcher.Get();
                // If several objects come back, the loop keeps the value of the last one. If none
                // come back, addWidth stays empty, int.Parse below throws, and control goes to the
                // fallback.
                foreach (ManagementObject mObject in mObjectCollection)
                {
                    addWidth = mObject[StringLookup.StringTable.GetString(1780)].ToString();
                }

                result = int.Parse(addWidth);
            }
            catch
            {
                // The fallback reports the width of this process, not of the OS: a 32-bit process
                // on a 64-bit system has IntPtr.Size 4 and yields 32.
                if (System.IntPtr.Size == 4)
                {
                    result = 32;
                }
                else if (System.IntPtr.Size == 8)
                {
                    result = 64;
                }
                else
                {
                    // Any other pointer size is treated as an error rather than guessed.
                    throw new DeException("", StringLookup.StringTable.GetString(10092));
                }
            }

            return result;
        }

        /// <summary>
        /// 获取系统目录
        /// </summary>
        /// <returns></returns>
        public static string GetWinDir()
        {
            // Each call runs the full WMI query in GetSysAddressWidth. The same environment
            // variable is read either way; only the appended suffix differs by width.
            if (SysHelper.GetSysAddressWidth() == 64)
            {
                return Environment.GetEnvironmentVariable(StringLookup.StringTable.GetString(2156)) + StringLookup.StringTable.GetString(2194);
            }
            else
            {
                return Environment.GetEnvironmentVariable(StringLookup.StringTable.GetString(2156)) + StringLookup.StringTable.GetString(2172);
            }
        }

        /// <summary>
        /// 获取Office出版商
        /// </summary>
        /// <returns></returns>
        public static string GetOfficeVersion()
        {
            // Word is tried first, so a machine with both reports Word. Each product's result is
            // prefixed with its own string-table entry, which GetSupportOfficePrefx relies on to
            // tell them apart.
            string ret = GetInstallWordVersion();
            if (!string.IsNullOrEmpty(ret))
            {
                return StringLookup.StringTable.GetString(10130) + ret;
            }

            ret = GetInstallWPSVersion();
            if (!string.IsNullOrEmpty(ret))
            {
                return StringLookup.StringTable.GetString(10146) + ret;
            }

            return "";
        }

        /// <summary>
        /// 获取已安装Office版本
        /// </summary>
        /// <returns></returns>
        public static string GetInstallWordVersion()
        {
            // Keys are tried in a fixed order, the current-user key first and then four machine
            // keys. The first key whose install value plus the suffix names an existing file
            // decides the result.
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk = Registry.CurrentUser.OpenSubKey(StringLookup.StringTable.GetString(10156));
            if (rk != null)
            {
                // The conditional binds tighter than the call. A missing value becomes an empty
                // path, which File.Exists reports as false; a present value is joined to the
                // suffix before the check.
                if (System.IO.File.Exists((rk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : rk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    return StringLookup.StringTable.GetString(10268);
                }
            }

            rk = lk.OpenSubKey(StringLookup.StringTable.GetString(10276));
            if (rk != null)
            {
                if (System.IO.File.Exists((rk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : rk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    return StringLookup.StringTable.GetString(10376);
                }
            }

            rk = lk.OpenSubKey(StringLookup.StringTable.GetString(10384));
            if (rk != null)
            {
                if (System.IO.File.Exists((rk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : rk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    return StringLookup.StringTable.GetString(10484);
                }
            }

            rk = lk.OpenSubKey(StringLookup.StringTable.GetString(10492));
            if (rk != null)
            {
                if (System.IO.File.Exists((rk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : rk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    return StringLookup.StringTable.GetString(10592);
                }
            }

            rk = lk.OpenSubKey(StringLookup.StringTable.GetString(10600));
            if (rk != null)
            {
                if (System.IO.File.Exists((rk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : rk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    // This last key maps to the same result as the second one.
                    return StringLookup.StringTable.GetString(10376);
                }
            }

            return "";
        }

        /// <summary>
        /// 获取已安装WPS版本
        /// </summary>
        /// <returns></returns>
        public static string GetInstallWPSVersion()
        {
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(10732));
            // A missing key, or one with no subkeys, means WPS is not treated as installed.
            if (rk == null || rk.SubKeyCount == 0) { return ""; }
            // The first subkey name, in the order the registry enumerates them, is taken as the
            // version.
            return rk.GetSubKeyNames()[0];
        }


        public static string GetSupportOfficePrefx()
        {
            //  如果没有安装Office
            string ret = SysHelper.GetOfficeVersion();
            if (string.IsNullOrEmpty(ret)) { return ""; }
            // Three specific results share one prefix and a fourth has its own. Any result
            // starting with the WPS prefix that GetOfficeVersion adds gets a third prefix.
            // Anything else gives empty.
            if (ret == StringLookup.StringTable.GetString(10786) || ret == StringLookup.StringTable.GetString(10806) || ret == StringLookup.StringTable.GetString(10826))
            { return StringLookup.StringTable.GetString(10846); }
            if (ret == StringLookup.StringTable.GetString(10914)) { return StringLookup.StringTable.GetString(10934); }
            if (ret.StartsWith(StringLookup.StringTable.GetString(10146))) { return StringLookup.StringTable.GetString(10974); }
            return "";
        }

        public static string GetFilter(string otherFilter)
        {
            string prefx = SysHelper.GetSupportOfficePrefx();
            // With no Office found the prefix is empty, and only otherFilter is used.
            string supportFilter = prefx + otherFilter;
            // The combined text appears twice in the result: once with one substring replaced and
            // once unchanged, each preceded by a string-table entry.
            return StringLookup.StringTable.GetString(11030) + supportFilter.Replace(StringLookup.StringTable.GetString(11048), StringLookup.StringTable.GetString(8396)) + StringLookup.StringTable.GetString(11054) + supportFilter;
        }

        /// <summary>
        /// 检测是否注册支持Word导出PDF和XPS
        /// </summary>
        /// <returns></returns>
        public static bool IsWordSaveAsPdf()
        {
            // Each of three install keys is checked as in GetInstallWordVersion. A match also
            // needs a second key to exist before the method returns early.
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey subMk = lk.OpenSubKey(StringLookup.StringTable.GetString(10384));
            if (subMk != null)
            {
                if (System.IO.File.Exists((subMk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : subMk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11062));
                    if (rk != null) { return true; }
                }
            }

            subMk = lk.OpenSubKey(StringLookup.StringTable.GetString(10276));
            if (subMk != null)
            {
                if (System.IO.File.Exists((subMk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : subMk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11208));
                    if (rk != null) { return true; }
                }
            }

            // When no branch returns early, control still ends in true. The result is therefore
            // true for every registry state, and the checks only decide where the method returns.
            subMk = lk.OpenSubKey(StringLookup.StringTable.GetString(10600));
            if (subMk != null)
            {
                if (System.IO.File.Exists((subMk.GetValue(StringLookup.StringTable.GetString(10230)) == null ? "" : subMk.GetValue(StringLookup.StringTable.GetString(10230)) + StringLookup.StringTable.GetString(10242))))
                {
                    Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11208));
                    if (rk != null)
                    {
                        return true;
                    }
                }
            }
            //  低版本支持转换
            return true;
        }

        /// <summary>
        /// 检测是否注册了Accdb支持环境
        /// </summary>
        /// <returns></returns>
        public static bool IsRegedAccdb()
        {
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            // Only the key's existence is checked; no value inside it is read, and a missing key
            // comes back from OpenSubKey as null.
            Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11354));
            if (rk != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测是否注册了Soap电子签名环境
        /// </summary>
        /// <returns></returns>
        public static bool IsSoapSDK()
        {
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11442));
            if (rk != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测是否注册了XccedZip组件
        /// </summary>
        /// <returns></returns>
        public static bool IsXccedZip()
        {
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11578));
            if (rk != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测是否打补丁
        /// </summary>
        /// <returns></returns>
        public static bool IsOfficePatch()
        {
            Microsoft.Win32.RegistryKey lk = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk = lk.OpenSubKey(StringLookup.StringTable.GetString(11714));
            if (rk != null)
            {
                // GetValue returns null when the value is absent, which reads as empty: the value
                // must exist for this check to reach the version test.
                if (string.IsNullOrEmpty(Convert.ToString(rk.GetValue(StringLookup.StringTable.GetString(418)))))
                {
                    return false;
                }

                // A file that is not on disk has no version, and counts as unpatched.
                string fileVersion = SysHelper.GetFileVersion(rk.GetValue(StringLookup.StringTable.GetString(418)).ToString());
                if (fileVersion == "" || new Version(fileVersion) < new Version(StringLookup.StringTable.GetString(11880)))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取系统名称
        /// </summary>
        /// <returns></returns>
        public static string GetProductName()
        {
            string productName = "";
            string csdVersion = "";
            try
            {
                // 注册表位置
                Microsoft.Win32.RegistryKey rk = Registry.LocalMachine.OpenSubKey(StringLookup.StringTable.GetString(11912));
                // A missing key leaves rk null, and a missing value makes GetValue return null.
                // Either way the ToString call throws, and the catch wraps the error.
                productName = rk.GetValue(StringLookup.StringTable.GetString(12004)).ToString();
                csdVersion = rk.GetValue(StringLookup.StringTable.GetString(12030)).ToString();
            }
            catch (Exception e)
            {
                throw new DeException("", StringLookup.StringTable.GetString(12058), e);
            }
            // The product name and the service-pack text are joined with string-table separators.
            return productName + StringLookup.StringTable.GetString(12098) + csdVersion + StringLookup.StringTable.GetString(12104);
        }

        /// <summary>
        /// 获取系统网卡信息
        /// </summary>
        /// <returns></returns>
        public static string GetMac()
        {
            string macAddress = string.Empty;
            try
            {
                ManagementClass mc = new ManagementClass(StringLookup.StringTable.GetString(12110));
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // Only instances whose boolean property is true contribute. A null property
                    // makes the cast throw, which ends the whole scan.
                    if ((bool)mo[StringLookup.StringTable.GetString(12180)])
                    {
                        // Each kept value is followed by the separator, so a non-empty result ends
                        // with one; no match at all returns empty.
                        macAddress += mo[StringLookup.StringTable.GetString(12202)].ToString() + StringLookup.StringTable.GetString(12226);
                    }
                }
            }
            catch (Exception ex)
            {
                macAddress = "";
                throw ex;
            }
            return macAddress;
        }

        /// <summary>
        /// 获取系统数据访问版本信息
        /// </summary>
        /// <returns></returns>
        public static string GetMDAC()
        {
            string mdacVersion = "";

            try
            {
                // 注册表位置
                Microsoft.Win32.RegistryKey rk = Registry.LocalMachine.OpenSubKey(StringLookup.StringTable.GetString(12236));
                // Any failure, including a missing key or value, yields empty rather than an
                // error.
                mdacVersion = rk.GetValue(StringLookup.StringTable.GetString(420)).ToString();
            }
            catch
            {
                mdacVersion = "";
            }

            return mdacVersion;
        }

        /// <summary>
        /// 获取文件版本
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string GetFileVersion(string FileName)
        {
            // A missing file gives empty, which IsOfficePatch treats as unpatched.
            if (File.Exists(FileName) == false)
            {
                return "";
            }

            //获取指定文件程序集版本
            FileVersionInfo vInfo = FileVersionInfo.GetVersionInfo(FileName);
            //取文件版本用的属性（FileMajorPart、FileMinorPart、FileBuildPart、FilePrivatePart）
            string format = StringLookup.StringTable.GetString(12298);
            // The four numeric parts of the file version, not the assembly version, are passed to
            // the format string in major, minor, build, private order.
            return string.Format(format, vInfo.FileMajorPart, vInfo.FileMinorPart, vInfo.FileBuildPart, vInfo.FilePrivatePart);
        }

        /// <summary>
        /// 检测服务是否启动
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool IsServiceStart(string serviceName)
        {
            ServiceController sc = new ServiceController(serviceName);
            bool bReturn = false;

            try
            {
                // Anything other than Stopped counts as started, including StartPending, Paused
                // and StopPending.
                if (!sc.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    bReturn = true;
                }
                return bReturn;
            }
            catch (Exception ex)
            {
                // Errors, such as the status lookup failing for an unknown service name, are
                // rethrown as a new Exception that carries only the message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// windows服务的启动
        /// </summary>
        /// <param name="serviceName"></param>
        public static bool StartService(string serviceName)
        {
            // A service that does not exist is skipped, and the method still returns true.
            bool ret = true;
            if (SysHelper.ServiceIsExisted(serviceName))
            {
                ServiceController controller = new ServiceController(serviceName);
                // Start is requested only when the service is neither running nor already
                // starting. Any exception from Start reaches the caller.
                if (controller.Status != ServiceControllerStatus.Running && controller.Status != ServiceControllerStatus.StartPending)
                {
                    controller.Start();
                }

                //  Try 60s
                for (int i = 0; i < 60; i++)
                {
                    // Status is refreshed before the one-second sleep, so each check sees the
                    // state from about a second earlier. The loop gives up after 60 checks, about
                    // a minute.
                    controller.Refresh();

                    Thread.Sleep(1000);

                    // 正在运行
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        break;
                    }

                    // Example: if the service reports Running at i = 2, the loop breaks after
                    // three sleeps and ret stays true. Only reaching i = 59 without Running sets
                    // false.
                    if (i == 59)
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 判断服务是否存在
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool ServiceIsExisted(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController sc in services)
            {
                // The comparison is exact and case-sensitive, and it matches the service name
                // only, not the display name.
                if (sc.ServiceName == serviceName) return true;
            }
            return false;
        }

        /// <summary>
        /// 检测组件是否注册
        /// </summary>
        /// <param name="clsid"></param>
        /// <returns></returns>
        public static bool IsRegistered(string clsid)
        {
            bool isRegister = false;

            // The CLSID is placed into a format string and looked up under HKEY_CLASSES_ROOT; only
            // the existence of the key counts.
            string keyName = string.Format(StringLookup.StringTable.GetString(12332), clsid);
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName);

            if (key != null)
            {
                isRegister = true;
            }

            return isRegister;
        }

        /// <summary>
        /// 安装其他的进程
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="arguments"></param>
        public static bool InstallProcess(string strName, string arguments)
        {
            try
            {
                // Two names from the string table are started as given. Any other name is taken as
                // relative to the application's startup folder.
                if (!strName.Equals(StringLookup.StringTable.GetString(12362)) && !strName.Equals(StringLookup.StringTable.GetString(12390)))
                {
                    strName = Application.StartupPath + StringLookup.StringTable.GetString(12418) + strName;
                }

                Process process = Process.Start(strName, arguments);
                // The call blocks until the started process exits. Its exit code is not read, so
                // any exit returns true.
                process.WaitForExit();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, is shown to the user in a message box and
                // reported as false.
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修复dll DLL文件 放到启动目录
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static bool RepairDllStatrup(string strName)
        {
            try
            {
                string filePath = Application.StartupPath + StringLookup.StringTable.GetString(12446) + strName;

                // The second source folder is used without checking it. If the file is in neither
                // folder, File.Copy throws and the catch returns false.
                if (!File.Exists(filePath))
                    filePath = Application.StartupPath + StringLookup.StringTable.GetString(12466) + strName;

                // Overwrite is true, so an existing copy in the startup folder is replaced.
                File.Copy(
                    filePath,
                    Application.StartupPath + StringLookup.StringTable.GetString(1840) + strName,
                    true
                );

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修复dll DLL文件 放到WIn目录
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static bool RepairDllSysWinDir(string strName)
        {
            try
            {
                string filePath = Application.StartupPath + StringLookup.StringTable.GetString(12446) + strName;

                if (!File.Exists(filePath))
                    filePath = Application.StartupPath + StringLookup.StringTable.GetString(12466) + strName;

                // The target folder comes from GetWinDir, so which system folder receives the file
                // depends on the detected address width.
                File.Copy(
                    filePath,
                    SysHelper.GetWinDir() + StringLookup.StringTable.GetString(1840) + strName,
                    true
                );

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修改配置文件
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="newKeyValue"></param>
        public static void ModifyAppSettings(string keyName, string newKeyValue)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key must already exist in appSettings. An absent key gives a null setting, and
            // the assignment throws, which is not caught here.
            config.AppSettings.Settings[keyName].Value = newKeyValue;
            // Modified saves only changed settings. The refresh below drops the cached section, so
            // later AppSettings reads return the new value.
            config.Save(ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection(StringLookup.StringTable.GetString(12520));
        }

        /// <summary>
        /// 判断系统是否为中文
        /// </summary>
        /// <returns></returns>
        public static bool IsChineseLanguage()
        {
            // The answer comes from an application setting, not from the OS. It needs an exact,
            // case-sensitive match, and a missing key reads as null and gives false.
            if (ConfigurationManager.AppSettings[StringLookup.StringTable.GetString(12546)] == StringLookup.StringTable.GetString(12566))
            {
                return true;
            }
            return false;
        }
    }
}
