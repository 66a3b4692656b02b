/*
 * Helpers over the local process list. KillProce ends processes with an exact name and ignores
 * failures, and CheckEXE returns true only when no running process name contains the given text.
 */
using System.Data.Odbc;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System;
namespace MessageObject.Helpers
{
    public class ProcessState
    {

        public static void KillProce(string killName)
        {
            try
            {
                Process[] pro = Process.GetProcessesByName(killName);
                //// 获取有关当前活动进程的信息
                foreach (Process thisproc in pro)
                {
                    // An exception from one Kill leaves the loop, so any later matches keep
                    // running.
                    thisproc.Kill();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public static bool CheckEXE(string exename)
        {
            Process[] pro = Process.GetProcesses();
            foreach (Process thisproc in pro)
            {
                // This is a case-insensitive substring match, so "abc" matches "xABCy", and the
                // method returns false at the first match.
                if (thisproc.ProcessName.ToUpper().Contains(exename.ToUpper()))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
