/*
 * Holds process-wide settings in one lazily created object whose fields are filled from an ini
 * file through the Ini helper and the section names in CONTAST. The first read of Instance builds
 * the object, sets fixed executable and folder names in the constructor, then calls
 * InitConfigParam to load the configured values. UpdateIniByBQ takes a JSON request, writes
 * changed address, login, license and bid-opening entries back to the ini, reloads the shared
 * object and passes each trusted address to TrustSiteHelper. IsCheckDes_CN classifies a
 * description text against the loaded description lists, switching rules on the HasControl value.
 */
using MessageObject.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MessageObject
{
    public sealed class DetectionContext
    {
        /// <summary>
        /// Private, so code outside the class gets the object only through Instance, or indirectly
        /// through UpdateIniByBQ, which may create it itself.
        /// </summary>
        private DetectionContext()
        {
            this.TOOL_NAME = "EvnoVanTools.exe";
            this.IPCSERVER_NAME = "EvnoVanIPC.exe";
            this.SHOWSIGNPAGE_NAME = "ShowSignPage.exe";
            this.FAQ_NAME = "MinoTixFAQ.exe";
            this.TEMP_NAME = "TrueTemp";            
            // Built from TEMP_NAME, giving "TrueTemp\", so the download folder follows the temp
            // folder name; per the field docs it is relative to the start directory.
            this.InstallCAupdatePath = this.TEMP_NAME + @"\";
        }

        /// <summary>
        /// Shared object; stays null until Instance or UpdateIniByBQ first creates it.
        /// </summary>
        private static DetectionContext _instance;

        public static DetectionContext Instance
        {
            get
            {
                // Creation and loading happen together on first access; later reads return the
                // same object, so a reload done by UpdateIniByBQ is seen by every caller that
                // reads through Instance.
                if (_instance == null)
                {
                    _instance = new DetectionContext();
                    _instance.InitConfigParam();
                }
                return _instance;
            }
        }
        /// <summary>
        /// 日志记录
        /// </summary>

        public log4net.ILog myLogger = null;
        /// <summary>
        /// TOOL启动名称
        /// </summary>
        public string TOOL_NAME;
        /// <summary>
        /// IPC服务名称
        /// </summary>
        public string IPCSERVER_NAME;

        /// <summary>
        /// 挂起签章页面启动名称
        /// </summary>
        public string SHOWSIGNPAGE_NAME;
        /// <summary>
        /// FAQ启动名称
        /// </summary>
        public string FAQ_NAME;

        /// <summary>
        /// 临时文件夹名称
        /// </summary>
        public string TEMP_NAME;
        /// <summary>
        /// 安装包下载文件夹，相对启动目录
        /// </summary>
        public string InstallCAupdatePath;
        /// <summary>
        /// CA类型
        /// </summary>
        public string CAType;
        
        /// <summary>
        /// CA区域
        /// </summary>
        public string CA_Area;
        /// <summary>
        /// 信任站点集合
        /// </summary>
        public string[] TrueWebAddress;
        /// <summary>
        /// 是否调式模式
        /// </summary>
        public bool DebugFlag;
        /// <summary>
        /// 运行方式
        /// </summary>
        public RunMode runMode;

        /// <summary>
        /// 是否使用IPC模式
        /// </summary>
        public bool UseIPCMode = true;

        /// <summary>
        /// 日志等级
        /// </summary>
        public log4net.Core.Level LogLevel = log4net.Core.Level.Error;
        /// <summary>
        /// 登陆地址
        /// </summary>
        public string Login_Url;

        /// <summary>
        /// 检测签章名称，
        /// </summary>
        public string SignatureName;

        /// <summary>
        /// 个人CA
        /// </summary>
        public string PersonalCA;

        /// <summary>
        /// 自成体系根
        /// </summary>
        public string RootCA;

        /// <summary>
        /// 使用的第三方CA签章
        /// </summary>
        public string UseCaName;

        /// <summary>
        /// 签章验证软件配置参数
        /// </summary>
        public Dictionary<string, string> CheckControls;

        /// <summary>
        /// ocx插件配置参数
        /// </summary>
        public Dictionary<string, string> Controls;

        /// <summary>
        /// 文件类型（pdf，aip）
        /// </summary>
        public string KeyType;
        /// <summary>
        /// 插件包名
        /// </summary>
        public string CSPName;
        /// <summary>
        /// 版本
        /// </summary>
        public Dictionary<string, string> Versions;
        /// <summary>
        /// 未认证证书提示词
        /// </summary>
        public string NoCheckDes_CN { get; set; }
        /// <summary>
        /// 认证证书提示词
        /// </summary>
        public string CheckDes_CN { get; set; }
        /// <summary>
        /// 证书驱动版本
        /// </summary>
        public string DriverVersions { get; set; }

        /// <summary>
        /// 单位设备数量
        /// </summary>
        public string DeviceNum { get; set; }
        /// <summary>
        /// 控件版本
        /// </summary>
        public string ControlType { get; set; }
        /// <summary>
        /// 插件包名密钥
        /// </summary>
        public string RegisterKey { get; set; }
        /// <summary>
        /// Ocx版本独秘钥
        /// </summary>
        public string LicenseKey { get; set; }
        /// <summary>
        /// APP版本
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// Read from the OtherInfo section like most of the properties below.
        /// </summary>
        public string PRODUCT_NAME_EN { get; set; }
        public string oderCode { get; set; }
        /// <summary>
        /// Values of the trusted-address section, in the same order as the entry names kept in
        /// TrueWebAddress.
        /// </summary>
        public List<string> AddressList { get; set; }

        /// <summary>
        /// Values of the bid-opening section, in the same order as the entry names in
        /// BidOpenAddress.
        /// </summary>
        public List<string> OBAddressList { get; set; }

        /// <summary>
        /// 插件程序类型（ie，vn，
        /// </summary>
        public string SpecialControls { get; set; }
        public string OcxVersion { get; set; }
        public string OcxVersionFileName { get; set; }
        /// <summary>
        /// Kept as the raw object returned by the Ini helper, unlike the other settings, which are
        /// converted with ToString.
        /// </summary>
        public object AutoRun { get; set; }
        public string HasCert { get; set; }
        public string HasSign { get; set; }
        /// <summary>
        /// Holds the text "1" to switch IsCheckDes_CN to its control mode.
        /// </summary>
        public string HasControl { get; set; }
        public string FAQ_Url { get; set; }
        public string Download_UrlIEx86 { get; set; }
        public string Download_UrlIEx64 { get; set; }
        public string Download_UrlControl { get; set; }
        public string Download_UrlFAQ { get; set; }

        public string SignatureCheckType { get; set; }
        public string WelcomeStr { get; set; }
        public string SpecialCerts { get; set; }
        public string MP_ServerURL { get; set; }
        public string CAClientPath { get; set; }
        public string CanOpenNewFile { get; set; }
        public string IsShowSignEndDate { get; set; }
        public string MobileCertEnc { get; set; }
        public string MobileCertSign { get; set; }
        public string BZTCertNum { get; set; }
        public string BZTLicenseValue { get; set; }

        public string BidOpenUrl { get; set; }
        /// <summary>
        /// Entry names, not values, of the bid-opening section.
        /// </summary>
        public string[] BidOpenAddress;

        public string BidOpenFAQUrl { get; set; }

        /// <summary>
        /// 加载Config.ini配置文件
        /// </summary>
        public void InitConfigParam()
        {
            // A fresh Ini object is used for each load; every string field is the ToString of the
            // stored value.
            Ini ini = new Ini();
            this.CAType = ini.GetValue(CONTAST.OtherParam, "CAType").ToString();
            this.KeyType = ini.GetValue(CONTAST.OtherParam, "KeyType").ToString();
            this.CSPName = ini.GetValue(CONTAST.OtherParam, "CSPName").ToString();
            //# 信任域名地址集合
            string[] keys = ini.GetEntryNames(CONTAST.TrueWebAddressSet);
            // TrueWebAddress keeps the entry names and AddressList the matching values, so index i
            // of both refers to the same ini entry.
            this.TrueWebAddress = keys;
            // A new list is made on each call, so a reload replaces the addresses rather than
            // appending to them.
            this.AddressList = new List<string>();
            for (int i = 0; i < keys.Length; i++)
            {
                this.AddressList.Add(ini.GetValue(CONTAST.TrueWebAddressSet, keys[i]).ToString());
            }
            //# 登陆地址
            this.Login_Url = ini.GetValue(CONTAST.GetLoginWebAddress, "Login_Url").ToString();
            this.PersonalCA = ini.GetValue(CONTAST.OtherParam, "PersonalCA").ToString();
            this.UseCaName = ini.GetValue(CONTAST.OtherParam, "UseCaName").ToString();
            this.RootCA = ini.GetValue(CONTAST.OtherParam, "RootCA").ToString();
            this.CheckControls = ini.GetDicts(CONTAST.CheckControls);
            // Controls takes the whole OtherParam section as a dictionary, so it also contains
            // CAType, KeyType and the other OtherParam keys read one by one above.
            this.Controls = ini.GetDicts(CONTAST.OtherParam);
            this.SignatureName = ini.GetValue(CONTAST.SpecialSignature, "SignatureName").ToString();
            this.Versions = ini.GetDicts(CONTAST.Versions);
            this.DriverVersions = ini.GetValue(CONTAST.OtherParam, "DriverVersions").ToString();

            this.ControlType = ini.GetValue(CONTAST.OtherParam, "ControlType").ToString();
            this.RegisterKey = ini.GetValue(CONTAST.OtherParam, "RegisterKey").ToString();
            this.LicenseKey = ini.GetValue(CONTAST.SpecialSignature, "LicenseKey").ToString();

            // The key name used here is the CONTAST.Versions constant itself, looked up in the
            // OtherInfo section.
            this.AppVersion = ini.GetValue(CONTAST.OtherInfo, CONTAST.Versions).ToString();
            this.oderCode = ini.GetValue(CONTAST.OtherInfo, "oderCode").ToString();

            this.OcxVersion = ini.GetValue(CONTAST.OtherInfo, "OcxVersion").ToString();
            this.OcxVersionFileName = ini.GetValue(CONTAST.OtherInfo, "OcxVersionFileName").ToString();
            this.AutoRun = ini.GetValue(CONTAST.OtherInfo, "AutoRun");
            this.FAQ_Url = ini.GetValue(CONTAST.GetLoginWebAddress, "FAQ_Url").ToString();
            this.SignatureCheckType = ini.GetValue(CONTAST.OtherInfo, "SignatureCheckType").ToString();
            this.WelcomeStr = ini.GetValue(CONTAST.OtherInfo, "WelcomeStr").ToString();

            this.CAClientPath = ini.GetValue(CONTAST.OtherParam, "CAClientPath").ToString();
            this.NoCheckDes_CN = ini.GetValue(CONTAST.CheckControls, "NoCheckDes_CN").ToString();
            this.CheckDes_CN = ini.GetValue(CONTAST.CheckControls, "CheckDes_CN").ToString();
            this.PRODUCT_NAME_EN = ini.GetValue(CONTAST.OtherInfo, "PRODUCT_NAME_EN").ToString();
            this.SpecialControls = ini.GetValue(CONTAST.OtherInfo, "SpecialControls").ToString();
            this.HasCert = ini.GetValue(CONTAST.OtherInfo, "HasCert").ToString();
            this.HasSign = ini.GetValue(CONTAST.OtherInfo, "HasSign").ToString();
            this.HasControl= ini.GetValue(CONTAST.OtherInfo, "HasControl").ToString();
            this.Download_UrlIEx86 = ini.GetValue(CONTAST.OtherInfo, "Download_UrlIEx86").ToString();
            this.Download_UrlIEx64 = ini.GetValue(CONTAST.OtherInfo, "Download_UrlIEx64").ToString();
            this.Download_UrlControl = ini.GetValue(CONTAST.OtherInfo, "Download_UrlControl").ToString();
            this.Download_UrlFAQ = ini.GetValue(CONTAST.OtherInfo, "Download_UrlFAQ").ToString();
            this.SpecialCerts = ini.GetValue(CONTAST.OtherInfo, "SpecialCerts").ToString();
            this.MP_ServerURL = ini.GetValue(CONTAST.OtherInfo, "MP_ServerURL").ToString();
            this.CanOpenNewFile = ini.GetValue(CONTAST.OtherInfo, "CanOpenNewFile").ToString();
            this.IsShowSignEndDate = ini.GetValue(CONTAST.OtherInfo, "IsShowSignEndDate").ToString();
            this.MobileCertEnc= ini.GetValue(CONTAST.OtherInfo, "MobileCertEnc").ToString();
            this.MobileCertSign = ini.GetValue(CONTAST.OtherInfo, "MobileCertSign").ToString();
            this.BZTCertNum = ini.GetValue(CONTAST.OtherInfo, "BZTCertNum").ToString();
            this.BZTLicenseValue = ini.GetValue(CONTAST.OtherInfo, "BZTLicenseValue").ToString();
            this.BidOpenUrl = ini.GetValue(CONTAST.GetLoginWebAddress, "BidOpenUrl").ToString();   
            this.BidOpenFAQUrl = ini.GetValue(CONTAST.GetLoginWebAddress, "BidOpenFAQUrl").ToString();
            this.BidOpenAddress = ini.GetEntryNames(CONTAST.OpenBidAddressSet);
            try
            {
                // The list is created before the loop, so if a read fails partway the exception is
                // swallowed and OBAddressList keeps only the entries added so far.
                this.OBAddressList = new List<string>();
                for (int i = 0; i < BidOpenAddress.Length; i++)
                {

                    this.OBAddressList.Add(ini.GetValue(CONTAST.OpenBidAddressSet, BidOpenAddress[i]).ToString());
                }
            }
            catch { }

        }
        /// <summary>
        /// 根据请求参数更新Config.ini配置信息
        /// </summary>
        /// <param name="UserArea"></param>
        public static void UpdateIniByBQ(Newtonsoft.Json.Linq.JObject UserArea)
        {
            // The area, url and Login_Url fields are read outside any try block, so the request
            // must carry them; LicenseKey and openbidurl sit inside try blocks and may be absent.
            var area = UserArea["area"].ToString();
            Ini ini = new Ini();
            string oldarea = ini.GetValue(CONTAST.OtherInfo, "area").ToString();
            // When the requested area equals the stored one, nothing is written, the shared object
            // is not reloaded and no trusted site is added.
            if (area == oldarea)
            {
                return;
            }
            var url = UserArea["url"].ToString();
            if (url.Trim() != "")
            {
                // Each line is one entry of the form name=address; lines without "=" are skipped,
                // one trailing ';' is trimmed, and only the text between the first and second '='
                // becomes the value.
                string[] arr = url.Split('\n');
                //支持转发信任域名
                foreach (string web in arr)
                {
                    if (web.Contains("="))
                    {
                        var temps = web.TrimEnd(';').Split('=');
                        var lastIndex = temps[1].LastIndexOf('/');
                        if (lastIndex > 8)
                        {
                            temps[1] = temps[1].Substring(0, lastIndex);
                        }
                        ini.SetValue(CONTAST.TrueWebAddressSet, temps[0], temps[1]);

                    }
                }
            }
            //登陆地址
            if (UserArea["Login_Url"].ToString() != "")
            {
                // Login_Url is overwritten only by a non-empty value.
                ini.SetValue(CONTAST.GetLoginWebAddress, "Login_Url", UserArea["Login_Url"].ToString());
            }
            try
            {
                // The new key goes into both RegisterKey and LicenseKey only when it is non-empty
                // and contains the currently stored LicenseKey as a substring; otherwise, or if
                // reading it throws, both keep their old values.
                if (UserArea["LicenseKey"].ToString() != ""
                    && UserArea["LicenseKey"].ToString().Contains(ini.GetValue(CONTAST.SpecialSignature, "LicenseKey").ToString()))
                {
                    ini.SetValue(CONTAST.OtherParam, "RegisterKey", UserArea["LicenseKey"].ToString());
                    ini.SetValue(CONTAST.SpecialSignature, "LicenseKey", UserArea["LicenseKey"].ToString());
                }
            }
            catch { }
            
            //开标地址
            try
            {
                string OpenBidUrl = UserArea["openbidurl"].ToString();
                if (OpenBidUrl.Trim() != "")
                {
                    string[] arr = OpenBidUrl.Split('\n');
                    // A single line sets BidOpenUrl to its value; two or more lines, which
                    // includes one entry followed by a trailing newline, set BidOpenUrl to "false"
                    // and store each entry under its own name in the bid-opening section. Unlike
                    // trusted addresses, these values are not cut at the last '/'.
                    if (arr.Length == 1)
                    {
                        if (arr[0].Contains("="))
                        {
                            var temps = arr[0].TrimEnd(';').Split('=');
                            ini.SetValue(CONTAST.GetLoginWebAddress, "BidOpenUrl", temps[1]);
                        }
                    }
                    else
                    {
                        ini.SetValue(CONTAST.GetLoginWebAddress, "BidOpenUrl", "false");
                        foreach (string web in arr)
                        {
                            if (web.Contains("="))
                            {
                                var temps = web.TrimEnd(';').Split('=');
                                ini.SetValue(CONTAST.OpenBidAddressSet, temps[0], temps[1]);
                            }
                        }
                    }
                }
            }
            catch { }

            // The area is written last, so if an unguarded step above throws, the stored area
            // keeps its old value and the same request is applied again on the next call.
            ini.SetValue(CONTAST.OtherInfo, "area", area);
            //更新参数后重新赋值到类实例对象中
            if (_instance == null)
                _instance =new DetectionContext();

                // Runs whether or not the object was just created: a new object built here skips
                // the Instance getter and is loaded by this call, and an existing one reloads
                // every field from the updated ini.
                _instance.InitConfigParam();
            // Each trusted address is passed on, including those already in the ini before this
            // request, not only the ones just written.
            foreach (string str in DetectionContext.Instance.AddressList)
            {
                TrustSiteHelper.addTrustSite(str);
            }
        }

        /// <summary>
        /// 判断是否为提示的信息
        /// </summary>
        /// <param name="isCACheck"></param>
        /// <param name="Des_CN"></param>
        /// <returns></returns>
        public static bool IsCheckDes_CN(bool isCACheck, string Des_CN)
        {
            // HasControl is compared as the text "1"; in that mode only CheckDes_CN matters and
            // isCACheck is ignored.
            if (DetectionContext.Instance.HasControl.Equals(1.ToString())  )
                {
                if (DetectionContext.Instance.CheckDes_CN.Contains(Des_CN))
                {
                    return true;
                }
            }
            else
            {
                // For a CA check the text counts when it is not found in NoCheckDes_CN; otherwise
                // it counts when found in CheckDes_CN. Matching is by substring, so an empty
                // Des_CN is found in any list: with isCACheck true it returns false here, and in
                // the "1" mode it returns true.
                if (isCACheck && !DetectionContext.Instance.NoCheckDes_CN.Contains(Des_CN))
                {
                    return true;
                }
                if (!isCACheck && DetectionContext.Instance.CheckDes_CN.Contains(Des_CN))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
