/*
 * Adds or removes a URL's host in the current user's zone map under the Internet Settings registry
 * key. Both entry points split the URL on '/' to take the scheme and host and drop any port, then
 * use isIp to choose a branch. IP hosts go under IPMap\Ranges as numbered RangeN keys with a
 * ":Range" value, and names go under Domains as parent\label keys. The value 2 written for the
 * scheme puts the host in the Trusted Sites zone.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace MessageObject.Helpers
{
    public class TrustSiteHelper
    {
        private static readonly ILog logger = LogManager.GetLogger("TrustSiteHelper");
        public TrustSiteHelper()
        {

        }
        public static void addTrustSite(string url)
        {
            RegistryKey rkCurrentUser = Registry.CurrentUser;
            String[] host = url.Split('/');
            host[2] = host[2].Split(':')[0];
            String scheme = host[0].Substring(0, host[0].Length - 1);
            if (isIp(host[2]))
            {
                String ip_rkRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\IPMap\Ranges";
                RegistryKey ip_rkRegDomain = rkCurrentUser.OpenSubKey(ip_rkRegPath, true);
                if (ip_rkRegDomain == null)
                {
                    ip_rkRegDomain = rkCurrentUser.CreateSubKey(ip_rkRegPath);
                }
                bool exist = false;
                List<String> rangeNames = new List<string>();
                // Collects the numbers already used by Range keys and stops early if a key for
                // this IP already exists.
                foreach (String rangeName in ip_rkRegDomain.GetSubKeyNames())
                {
                    if (rangeName.IndexOf("Range", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Keeps the text after the first five characters, for example "Range3"
                        // gives "3", so that getMin can see which numbers are taken.
                        rangeNames.Add(rangeName.Substring("Range".Length));
                        RegistryKey range = ip_rkRegDomain.OpenSubKey(rangeName, true);
                        if (range.GetValue(":Range") != null && range.GetValue(":Range").Equals(host[2]))
                        {
                            exist = true;
                            // An existing value for this scheme is left as it is, whatever zone it
                            // holds.
                            if (range.GetValue(scheme) == null)
                            {
                                range.SetValue(scheme, 2, RegistryValueKind.DWord);
                            }
                            break;
                        }
                    }
                }
                if (!exist)
                {
                    // With Range1 and Range3 present, getMin returns "2", so the new key is
                    // Range2.
                    RegistryKey ip_rkDomain = ip_rkRegDomain.CreateSubKey("Range" + getMin(rangeNames));
                    ip_rkDomain.SetValue(":Range", host[2], RegistryValueKind.String);
                    ip_rkDomain.SetValue(scheme, 2, RegistryValueKind.DWord);
                }
            }
            else
            {
                String domain_registryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains";
                RegistryKey domain_rkRegDomain = rkCurrentUser.OpenSubKey(domain_registryPath, true);
                if (domain_rkRegDomain == null)
                {
                    domain_rkRegDomain = rkCurrentUser.CreateSubKey(domain_registryPath);
                }
                // The split stops at the first dot: "a.b.example.com" gives "a" and
                // "b.example.com", so the value goes in Domains\b.example.com\a.
                String[] domainNames = host[2].Split(new char[] { '.' }, 2);
                // A host with no dot, such as a machine name, is its own key.
                String domainName = domainNames[domainNames.Length - 1];
                RegistryKey domain_rkRootDomain = domain_rkRegDomain.OpenSubKey(domainName, true);
                if (domain_rkRootDomain == null)
                {
                    domain_rkRootDomain = domain_rkRegDomain.CreateSubKey(domainName);
                }
                // For a host with no dot, the scheme value is set on the parent key itself.
                RegistryKey domain_rkDomain = domainNames.Length == 1 ? domain_rkRootDomain : domain_rkRootDomain.OpenSubKey(domainNames[0], true);
                if (domain_rkDomain == null)
                {
                    domain_rkDomain = domain_rkRootDomain.CreateSubKey(domainNames[0]);
                }
                if (domain_rkDomain.GetValue(scheme) == null)
                {
                    domain_rkDomain.SetValue(scheme, 2, RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Reaches the same keys as addTrustSite through HKEY_USERS and the current user's SID; all
        /// failures, including a bad URL, are only logged.
        /// </summary>
        public static void deleteTrustSite(string url)
        {
            try
            {
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                String userID = current.User.ToString();

                RegistryKey rkeyUser = Registry.Users;
                String[] host = url.Split('/');
                host[2] = host[2].Split(':')[0];
                String scheme = host[0].Substring(0, host[0].Length - 1);
                if (isIp(host[2]))
                {
                    String ip_registryPath = userID + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\IPMap\Ranges";
                    RegistryKey ip_rkRegDomain = rkeyUser.OpenSubKey(ip_registryPath, true);
                    if (ip_rkRegDomain != null)
                    {
                        foreach (String rangeName in ip_rkRegDomain.GetSubKeyNames())
                        {
                            if (rangeName.IndexOf("Range", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                RegistryKey range = ip_rkRegDomain.OpenSubKey(rangeName, true);
                                if (range.GetValue(":Range") != null && range.GetValue(":Range").Equals(host[2]))
                                {
                                    // Every Range key that matches the IP is deleted, not only the
                                    // first. GetSubKeyNames has already returned its array, so
                                    // deleting inside the loop does not change what is enumerated.
                                    ip_rkRegDomain.DeleteSubKey(rangeName, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    String domain_registryPath = userID + @"\Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains";
                    RegistryKey domain_rkRegDomain = rkeyUser.OpenSubKey(domain_registryPath, true);
                    if (domain_rkRegDomain != null)
                    {
                        String[] domainNames = host[2].Split(new char[] { '.' }, 2);
                        String domainName = domainNames[domainNames.Length - 1];
                        RegistryKey domain_rkRootDomain = domain_rkRegDomain.OpenSubKey(domainName, true);
                        if (domain_rkRootDomain != null)
                        {
                            // Only this host's key goes; other hosts under the same parent stay.
                            (domainNames.Length == 1 ? domain_rkRegDomain : domain_rkRootDomain).DeleteSubKeyTree(domainNames[0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Info("delete error:" + e.ToString());
            }
        }

        /// <summary>
        /// True only when every character is an ASCII digit from '0' to '9'; an empty string also
        /// gives true because the loop never runs.
        /// </summary>
        private static bool isNumeric(string str)
        {
            int value = 0;
            foreach (char chars in str)
            {
                value = (int)chars;
                if (value < 48 || value > 57)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Each dot-separated part must be all digits or "*": "192.168.*.*" counts as an IP, and so
        /// do "999.1" and "1..2", since part values and part count are not checked.
        /// </summary>
        private static bool isIp(String host)
        {
            String[] parts = host.Split('.');
            foreach (String part in parts)
            {
                if (!isNumeric(part) && !part.Equals("*"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the smallest number from 1 up that is missing from the list; with {"1","2"} none
        /// is missing, so the result is "3".
        /// </summary>
        private static String getMin(List<String> ranges)
        {
            for (int number = 1; number <= ranges.Count; number++)
            {
                if (ranges.IndexOf(number.ToString()) == -1)
                {
                    return number.ToString();
                }
            }
            return (ranges.Count + 1).ToString();
        }
    }
}
