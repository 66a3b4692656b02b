/*
 * Static helpers that check the current user's personal certificate store, clear a certificate
 * folder, and measure or remove files on disk. ClearCert deletes a folder under an
 * environment-variable path, then calls a native routine. The certificate checks open the
 * CurrentUser My store only if it already exists and compare its count. GetDirectoryLength
 * recurses through subfolders and falls back to FileSize for a plain file path.
 */
namespace MessageObject.Bizlogic
{
    using MessageObject;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;

    public class CheckCommon
    {
        /// <summary>
        /// Bound from the native library on first call; ClearCert ignores its bool result.
        /// </summary>
        [DllImport(@"DelCertificates.dll")]
        public static extern bool deleteReg();
        public static void ClearCert()
        {
            // The variable name comes from string-table entry 0; entry 26 is appended with no
            // separator added, so it must supply its own.
            string environmentVariable = Environment.GetEnvironmentVariable(StringLookup.StringTable.GetString(0));
            if (Directory.Exists(environmentVariable + StringLookup.StringTable.GetString(26)))
            {
                DirectoryInfo info = new DirectoryInfo(environmentVariable + StringLookup.StringTable.GetString(26));
                // A recursive delete, so a non-empty folder is removed with all its contents.
                info.Delete(true);
            }
            deleteReg();
        }

        public CheckCommon()
        {
        }

        public static int GetIECertCount()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            return store.Certificates.Count;
        }
        /// <summary>
        /// Example: with isSM2 true and one certificate, the result is false; with isSM2 false and
        /// three, it is false; with isSM2 false and two, it is true.
        /// </summary>
        public static bool HasCertRest(bool isSM2)
        {
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);
                int count = store.Certificates.Count;
                if (count > 0)
                {
                    if (isSM2)
                    {
                        return false;
                    }
                }
                if (count > 2)
                {
                    if (!isSM2)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // A store that cannot be opened counts as true, the same as an empty one.
                return true;
            }
        }
        public static long GetDirectoryLength(string dirPath)
        {
            long length = 0L;
            // A path that is not a directory is measured as a single file, and FileInfo.Length
            // throws if no file exists there.
            if (!Directory.Exists(dirPath))
            {
                length = FileSize(dirPath);
            }
            else
            {
                DirectoryInfo info = new DirectoryInfo(dirPath);
                foreach (FileInfo file in info.GetFiles())
                {
                    length += file.Length;
                }
                DirectoryInfo[] directories = info.GetDirectories();
                if (directories.Length > 0)
                {
                    for (int i = 0; i < directories.Length; i++)
                    {
                        // Example: a folder holding 100 bytes of files and one subfolder holding
                        // 50 returns 150.
                        length += GetDirectoryLength(directories[i].FullName);
                    }
                }
            }
            return length;
        }
        public static long FileSize(string filePath)
        {
            FileInfo info = new FileInfo(filePath);
            return info.Length;
        }
        public static void CleariWebOAFile(object state)
        {
            // Any exception from the steps below is caught and discarded, so a failure returns
            // silently.
            try
            {
                string path = "";
                DirectoryInfo info = new DirectoryInfo(path);
                info.Attributes = 0;
                File.SetAttributes(path, FileAttributes.Normal);
                if (Directory.Exists(path))
                {
                    string[] fileSystemEntries = Directory.GetFileSystemEntries(path);
                    int index = 0;
                    while (true)
                    {
                        // The folder is removed only after every entry has been visited, since a
                        // non-recursive Directory.Delete needs it empty.
                        if (index >= fileSystemEntries.Length)
                        {
                            Directory.Delete(path);
                            break;
                        }
                        string entry = fileSystemEntries[index];
                        if (File.Exists(entry))
                        {
                            File.Delete(entry);
                        }
                        else
                        {
                            CleariWebOAFile(null);
                        }
                        index++;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
