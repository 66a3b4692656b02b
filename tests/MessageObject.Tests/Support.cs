using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MessageObject;
using Xunit;

// The tests share Config.ini, the string table file and the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Lays the shipped Config.ini where the library reads it (Application.StartupPath) before each
/// test, with a fresh DetectionContext, and takes it away after.
/// </summary>
public abstract class LibraryTest : IDisposable
{
    protected static readonly string BinDir = Path.GetDirectoryName(typeof(LibraryTest).Assembly.Location);
    protected static readonly string ConfigPath = Path.Combine(Application.StartupPath, "Config.ini");
    protected readonly string Temp = Path.Combine(Path.GetTempPath(), "mo-test-" + Guid.NewGuid().ToString("N"));

    protected LibraryTest()
    {
        Directory.CreateDirectory(Temp);
        File.Copy(Path.Combine(BinDir, "Config.ini"), ConfigPath, true);
        Reload();
    }

    /// <summary>The next DetectionContext.Instance reads Config.ini again.</summary>
    protected static void Reload()
    {
        typeof(DetectionContext).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Writes the string table stand-in's file with the test's own entries.</summary>
    protected static void Table(params string[] lines)
    {
        File.WriteAllLines(Path.Combine(BinDir, "StringTable.txt"), lines);
    }

    public virtual void Dispose()
    {
        File.Delete(ConfigPath);
        File.Delete(Path.Combine(BinDir, "StringTable.txt"));
        Directory.Delete(Temp, true);
    }

    /// <summary>
    /// Answers one request (or the given number of them) on a free loopback port with the given
    /// status, type and body; the task gives "METHOD content-type body" of the last request.
    /// </summary>
    protected static string Serve(int status, string contentType, string reply, out System.Threading.Tasks.Task<string> request, int times = 1)
    {
        return Serve(status, contentType, Encoding.UTF8.GetBytes(reply), out request, times);
    }

    protected static string Serve(int status, string contentType, byte[] bytes, out System.Threading.Tasks.Task<string> request, int times = 1)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        request = System.Threading.Tasks.Task.Run(() =>
        {
            string last = null;
            for (int i = 0; i < times; i++)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.KeepAlive = false;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                last = context.Request.HttpMethod + " " + context.Request.ContentType + " " + body;
            }
            listener.Stop();
            return last;
        });
        return url;
    }

    /// <summary>A program that makes the marker file when it runs.</summary>
    protected string MarkerScript(string marker)
    {
        string script = marker + ".sh";
        File.WriteAllText(script, "#!/bin/sh\ntouch " + marker + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
        return script;
    }

    /// <summary>Waits up to ten seconds for a file that another process writes.</summary>
    protected static bool WaitFor(string path)
    {
        for (int i = 0; i < 100 && !File.Exists(path); i++)
        {
            Thread.Sleep(100);
        }
        return File.Exists(path);
    }
}
