/*
 * Declares a COM dispatch interface, fixed by its GUID, whose members take only strings and ints.
 * The configuration, SMS, conversion and timestamp calls return an int status code, and
 * GetErrorMsg turns such a code into text.
 */
using System;
using System.Runtime.InteropServices;

namespace DraroLio
{
    /// <summary>
    /// PDF签署接口定义
    /// </summary>
    [GuidAttribute("15EF3F73-2926-42f5-93A2-98962ABE3B1D")]
    public interface TGPdfSignInterface
    {
        /// <summary>
        /// COM late-bound callers invoke members by these dispatch IDs, so changing a number breaks
        /// existing callers even if the member name stays the same.
        /// </summary>
        [DispId(1)]
        string CloudSign(string signParams);

        [DispId(2)]
        int SetRemoteServer(string serverHost, int port);

        [DispId(3)]
        int SendSignPwd(string mobile);

        [DispId(5)]
        string SearchKeyword(string fileName, string keyword);

        [DispId(6)]
        string CloudApprove(string signParams);

        [DispId(7)]
        int SetAppAccount(string account, string password);

        [DispId(8)]
        int SetSignProject(string projectFlag);

        [DispId(9)]
        string SignatureInfo(string filePath);

        [DispId(10)]
        int ConvertWordToPdf(string srcFilePath, string dstFilePath);

        [DispId(11)]
        String GetErrorMsg(int errorCode);

        [DispId(12)]
        int Convert2PDFJson(string templatePath, string data, string outPath);

        [DispId(13)]
        int SetTimestamp(string tsurl);
    }
}
