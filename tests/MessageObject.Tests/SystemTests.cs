using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using Xunit;

public class SystemTests : LibraryTest
{
    [Fact]
    public void ChannelQueueKeepsMessagesFirstInFirstOut()
    {
        // qMsg is static, so messages left by other tests are cleared first.
        ChannelQueue.qMsg = null;
        ChannelQueue channel = new ChannelQueue();
        channel.SendQueueMsg(new KeyValuePair<string, IpcMsg>("a", new IpcMsg { rtnResut = "0" }));
        // SendQueueMsg returns the shared queue, holding both messages.
        Queue<KeyValuePair<string, IpcMsg>> queue = channel.SendQueueMsg(new KeyValuePair<string, IpcMsg>("b", new IpcMsg { rtnResut = "1" }));

        Assert.Equal(2, queue.Count);
        // rtnResut "0" reads as true and "1" as false.
        Assert.True(queue.Peek().Value.IsTrue());
        // ResposeQueue takes "a" off the head, leaving "b".
        channel.ResposeQueue();
        Assert.Equal("b", ChannelQueue.qMsg.Peek().Key);
        Assert.False(ChannelQueue.qMsg.Peek().Value.IsTrue());
    }

    [Fact]
    public void CheckCommonClearsTheCertFolderAndMeasuresFolders()
    {
        // The cert folder resolves under Temp through MO_TEST_HOME.
        Environment.SetEnvironmentVariable("MO_TEST_HOME", Temp);
        Table("0=MO_TEST_HOME", "26=/certs");
        Directory.CreateDirectory(Path.Combine(Temp, "certs", "sub"));
        File.WriteAllBytes(Path.Combine(Temp, "certs", "a.cer"), new byte[3]);
        File.WriteAllBytes(Path.Combine(Temp, "certs", "sub", "b.cer"), new byte[4]);

        // Sizes add up through subfolders, 3 + 4 = 7. A file path gives the file's own length.
        Assert.Equal(7, CheckCommon.GetDirectoryLength(Path.Combine(Temp, "certs")));
        Assert.Equal(3, CheckCommon.GetDirectoryLength(Path.Combine(Temp, "certs", "a.cer")));
        CheckCommon.ClearCert();
        Assert.False(Directory.Exists(Path.Combine(Temp, "certs")));
        // Mono has no personal store until something adds to it; that failure counts as true.
        Assert.True(CheckCommon.HasCertRest(true));
    }

    [Fact]
    public void FileOpiMakesEmptiesAndConvertsData()
    {
        string dir = Path.Combine(Temp, "work");
        // false keeps what is there; true empties the folder.
        FileOpi.CreateDir(dir, false);
        File.WriteAllText(Path.Combine(dir, "old.txt"), "x");
        FileOpi.CreateDir(dir, true);
        Assert.Empty(Directory.GetFiles(dir));
        FileOpi.DeleteDir(dir);
        Assert.False(Directory.Exists(dir));

        // Only what is older than the date goes, in the folder and in an older subfolder.
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        foreach (string name in new[] { "old.txt", "new.txt", "sub/old.txt", "sub/new.txt" })
        {
            File.WriteAllText(Path.Combine(dir, name), "x");
            File.SetLastWriteTime(Path.Combine(dir, name), name.EndsWith("new.txt") ? DateTime.Now : DateTime.Now.AddDays(-10));
        }
        // The subfolder itself is older than the cut-off, yet it stays because it still holds a
        // new file.
        Directory.SetLastWriteTime(Path.Combine(dir, "sub"), DateTime.Now.AddDays(-10));
        FileOpi.DeleteDir(dir, DateTime.Now.AddDays(-1));
        Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(Path.Combine(dir, "sub")).Select(Path.GetFileName));

        DataSet data = new DataSet("root");
        DataTable table = data.Tables.Add("item");
        table.Columns.Add("name");
        table.Rows.Add("中文");
        string xml = FileOpi.ConvertDataSetToXML(data);
        // Element names come from the data set and table names, with nothing written before the
        // root.
        Assert.StartsWith("<root><item><name>中文</name></item></root>", xml);
        new System.Xml.XmlDocument().LoadXml(xml);
        DataSet back = FileOpi.ConvertXMLToDataSet("<root><item><name>中文</name></item><item><name>b</name></item></root>");
        Assert.Equal("b", back.Tables["item"].Rows[1]["name"]);
        // Malformed XML comes out as DeException.
        Assert.Throws<DeException>(() => FileOpi.ConvertXMLToDataSet("<broken"));
    }

    [Fact]
    public void SslHelperLooksUpTheTwoEntryPointsThroughKernel32()
    {
        // The default library names do not load here, so the call gives false.
        Assert.False(SSLHelper.Instance.clearSslCatch());

        // Any library and entry point that answers non-zero to (NULL, 0) shows the lookup chain.
        Table("10000=libc.so.6", "10028=getpid", "10060=getppid");
        Assert.True(SSLHelper.Instance.clearSslCatch());
    }

    [Fact]
    public void TimeHelperSetsTheLocaleFormats()
    {
        Assert.True(TimeHelper.SetDateTimeFormat());
        // 1 means the locale value was set.
        Assert.Equal(1, TimeHelper.SetLocaleInfo(TimeHelper.GetSystemDefaultLCID(), TimeHelper.LOCALE_STIME, "HH:mm"));
    }

    [Fact]
    public void ProcessStateFindsAndEndsAProcessByName()
    {
        string sleeper = Path.Combine(Temp, "mo-test-sleeper");
        // A copy of sleep under a new name gives a process that can be found by that name.
        File.Copy("/bin/sleep", sleeper);
        Process.Start("chmod", "+x " + sleeper).WaitForExit();
        Process process = Process.Start(sleeper, "30");
        // Under Mono the child may not carry its new name until its exec is done.
        for (int i = 0; i < 50 && ProcessState.CheckEXE("MO-TEST-SLEEP"); i++)
        {
            System.Threading.Thread.Sleep(100);
        }

        // CheckEXE answers false while a process of that name runs, and the upper-case name still
        // matches.
        Assert.False(ProcessState.CheckEXE("MO-TEST-SLEEP"));
        ProcessState.KillProce("mo-test-sleeper");
        Assert.True(process.WaitForExit(5000));
        // Once the process has ended, CheckEXE answers true.
        Assert.True(ProcessState.CheckEXE("mo-test-sleep"));
    }
}
