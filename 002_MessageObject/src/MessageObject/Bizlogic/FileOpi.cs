/*
 * Static helpers for well-known paths, folder and file removal, and conversion between a DataSet
 * and an XML string. The folder helpers work directly on the file system through Directory and
 * File, and DeleteDir walks a tree recursively, removing only entries last written before a
 * cutoff. ConvertXMLToDataSet reads the schema first and then the rows, while ConvertDataSetToXML
 * serialises a DataSet to a UTF-16 string.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Xml;
using System.Windows.Forms;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// 檔案相關操作封裝 
    /// </summary>
    public class FileOpi
    {
        /// <summary>
        /// 獲得系統根目錄
        /// </summary>
        /// <returns>系統根目錄</returns>
        public static String GetWinDir()
        {
            // IntPtr.Size is the pointer width of the running process, not of the OS: 4 bytes
            // gives %windir%\ and 8 bytes gives %windir%\System32\; any other size returns an
            // empty string.
            if (IntPtr.Size == 4)
                return Environment.GetEnvironmentVariable("windir") + "\\";
            if (IntPtr.Size == 8)
                return Environment.GetEnvironmentVariable("windir") + "\\System32\\";
            else return "";
        }

        /// <summary>
        /// 獲得系統臨時檔案目錄
        /// </summary>
        /// <returns>系統臨時檔案目錄</returns>
        public static String GetSysTempDir()
        {
            // Reads the Temp environment variable as it is: the result is null when the variable
            // is not set, and no trailing separator is added.
            return Environment.GetEnvironmentVariable("Temp");
        }

        /// <summary>
        /// 獲得當前程式執行目錄
        /// </summary>
        /// <returns>當前程式執行根目錄</returns>
        public static String GetCurrentDir()
        {
            return Application.StartupPath;
        }

        /// <summary>
        /// 創建資料夾
        /// </summary>
        /// <param name="StrDirPath">資料夾路徑名稱</param>
        /// <param name="Override">是否覆蓋</param>
        public static void CreateDir(String StrDirPath, Boolean Override)
        {
            // Without Override, an existing folder and its contents are kept. With Override, the
            // folder is deleted recursively and recreated, and any failure is swallowed, so the
            // folder may be left missing if the delete succeeded but the create did not.
            if (!Directory.Exists(StrDirPath))
            {
                Directory.CreateDirectory(StrDirPath);
            }
            else
            {
                if (Override)
                {
                    try
                    {
                        Directory.Delete(StrDirPath, true);
                        Directory.CreateDirectory(StrDirPath);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// 刪除檔案，如果檔案未找到，失敗或者是只讀，則丟擲異常
        /// </summary>
        /// <param name="StrFullFileName">檔案的完全限定名，例如 C:\test\test.mdb</param>
        public static void DeleteFile(String StrFullFileName)
        {
            // A missing file is skipped silently; a read-only or locked file still makes
            // File.Delete throw.
            if (File.Exists(StrFullFileName))
            {
                File.Delete(StrFullFileName);
            }
        }

        /// <summary>
        /// 刪除資料夾下的所有目錄和檔案。
        /// </summary>
        /// <param name="strDirPath">要刪除的資料夾物理檔名</param>
        public static void DeleteDir(String strDirPath)
        {
            // Using the current time as the cutoff removes everything last written before the
            // call.
            DeleteDir(
                strDirPath, DateTime.Now);
        }

        /// <summary>
        /// 刪除資料夾下的所有目錄和檔案。
        /// </summary>
        /// <param name="strDirPath">要刪除的資料夾物理檔名</param>
        /// <param name="dtBefore">資料夾和檔案修改起始日期</param>
        public static void DeleteDir(
            String strDirPath, DateTime dtBefore)
        {
            // A null path throws at Trim; an empty, blank or nonexistent path returns with nothing
            // deleted.
            if (strDirPath.Trim() == "" || !Directory.Exists(strDirPath))
            {
                return;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(strDirPath);
            FileInfo[] arrFileInfo = directoryInfo.GetFiles();

            if (arrFileInfo != null && arrFileInfo.Length > 0)
            {
                foreach (FileInfo fileInfo in arrFileInfo)
                {
                    // Files written at or after the cutoff are kept.
                    if (fileInfo.LastWriteTime < dtBefore)
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }
            }

            DirectoryInfo[] arrDirectoryInfo = directoryInfo.GetDirectories();

            if (arrDirectoryInfo != null && arrDirectoryInfo.Length > 0)
            {
                foreach (DirectoryInfo dirInfo in arrDirectoryInfo)
                {
                    // A subfolder is entered only when its own LastWriteTime is older than the
                    // cutoff; a subfolder written later is skipped as a whole, even if it holds
                    // old files.
                    if (dirInfo.LastWriteTime < dtBefore)
                    {
                        DeleteDir(dirInfo.FullName, dtBefore);
                    }
                }
            }

            // Files and folders from dtBefore on stay, and so does the folder that holds them.
            if (directoryInfo.GetFileSystemInfos().Length == 0)
            {
                // This applies to the folder passed in as well, so when all of its contents are
                // old, that folder is removed too.
                Directory.Delete(directoryInfo.FullName, true);
            }
        }

        /// <summary>
        /// XML字串到DataSet的轉換
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static DataSet ConvertXMLToDataSet(string xmlData)
        {
          StringReader stream = null;
      XmlTextReader reader = null;
      StringReader _stream = null;
      try
      {
        DataSet xmlDS = new DataSet();
        // The XML is read twice, from separate StringReaders, because each XmlReader consumes its
        // reader: the first pass reads the schema into the DataSet and the second loads the rows.
        stream = new StringReader(xmlData);

        _stream = new StringReader(xmlData);

        XmlReaderSettings settings = new XmlReaderSettings();
        // DTDs are rejected and no resolver is set, so no external resources are fetched while
        // parsing.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;

        xmlDS.ReadXmlSchema(XmlReader.Create(stream, settings));

        foreach (DataTable dt in xmlDS.Tables)
        {
          // BeginLoadData suspends notifications, index maintenance and constraint checks during
          // the load; EndLoadData turns them back on and can throw if the loaded rows break a
          // constraint.
          dt.BeginLoadData();
        }
        xmlDS.ReadXml(XmlReader.Create(_stream, settings));
        foreach (DataTable dt in xmlDS.Tables)
        {
          dt.EndLoadData();
        }
        return xmlDS;
      }
      catch (Exception ex)
      {       
        // Any failure, including one from EndLoadData, is rethrown as a DeException built with a
        // message and the caught exception.
        throw new DeException("", "將XML字串轉換為DataSet時發生錯誤。\n", ex);
       
      }
      finally
      {
        if (reader != null) reader.Close();
      }
        }

        /// <summary>
        /// DataSet格式轉換為XML
        /// </summary>
        /// <param name="xmlDS"></param>
        /// <returns></returns>
        public static string ConvertDataSetToXML(DataSet xmlDS)
        {
            MemoryStream stream = null;
            XmlTextWriter writer = null;

            try
            {
                stream = new MemoryStream();

                // 將資料寫入串流中 
                writer = new XmlTextWriter(stream, Encoding.Unicode);

                // 利用 Dataset 的 WriteXml 方法將資料寫成 Xml 字串 
                xmlDS.WriteXml(writer);

                // The cast limits the output to int range; the whole stream is then read back from
                // the start into one array.
                int count = (int)stream.Length;

                byte[] arr = new byte[count];

                stream.Seek(0, SeekOrigin.Begin);

                stream.Read(arr, 0, count);

                //定義字元 
                UnicodeEncoding utf = new UnicodeEncoding();

                return utf.GetString(arr).Trim().TrimStart('\uFEFF');
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (writer != null) writer.Close();

            }
        }
    }
}
