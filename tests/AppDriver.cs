using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using ShopServer;

/// <summary>The replacement server, in this process, shared by all tests (each test uses its own user).</summary>
public static class Shop
{
    static readonly Lazy<ShopServerApp> app = new Lazy<ShopServerApp>(() => ShopServerApp.Start(0));
    public static ShopServerApp App => app.Value;
    public static Store State => App.State;
    static int next = (int)(DateTime.Now.Ticks % 100000);

    /// <summary>A fresh phone number for a test's own user.</summary>
    public static string NewPhone() => "139" + Interlocked.Increment(ref next).ToString("D8");
}

/// <summary>
/// The program as a user starts it: host/ in a child process against the in-process server, with its
/// own data folders, driven through its console.
/// </summary>
public sealed class App : IDisposable
{
    public readonly string Dir;
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int read;

    public App(string dir = null, string pickerFile = null)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("app").FullName;
        string hostDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../host/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "Host.dll"));
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(hostDll);
        info.ArgumentList.Add("--server");
        info.ArgumentList.Add(Shop.App.BaseUrl);
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Dir, "persistent");
        info.Environment["UNITY_DATA_PATH"] = Path.Combine(Dir, "Data");
        info.Environment["UNITY_LOG_FILE"] = Path.Combine(Dir, "log.txt");
        info.Environment["PICKER_FILE"] = pickerFile ?? "";
        info.StandardOutputEncoding = Encoding.UTF8;
        process = Process.Start(info);
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        new Thread(() =>
        {
            var buf = new char[4096];
            int n;
            while ((n = process.StandardOutput.Read(buf, 0, buf.Length)) > 0)
                lock (output) output.Append(buf, 0, n);
        }) { IsBackground = true }.Start();
        WaitPrompt();
    }

    string WaitPrompt()
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed < TimeSpan.FromSeconds(300))
        {
            lock (output)
            {
                int end = output.Length;
                if (end >= read + Prompt.Length && output[end - 2] == '>' && output[end - 1] == ' ')
                {
                    string answer = output.ToString(read, end - read - Prompt.Length);
                    read = end;
                    return answer;
                }
            }
            if (process.HasExited) throw new InvalidOperationException("host exited: " + output);
            Thread.Sleep(10);
        }
        throw new TimeoutException("no prompt from host: " + output.ToString().Substring(read));
    }

    public const string Prompt = "> ";

    /// <summary>Runs one console command and answers what the host printed for it.</summary>
    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        return WaitPrompt();
    }

    public string Screen() => Do("show");

    /// <summary>Registers a new user through the login panel (code from the SMS stand-in) and logs in; answers the phone.</summary>
    public string SignIn(string password = "secret1")
    {
        string phone = Shop.NewPhone();
        Do("click RegisterBtn");
        Do("type PhoneField " + phone);
        Do("click SendCodeBtn");
        Do("type CodeField " + Shop.State.Codes[phone]);
        Do("click NextBtn");
        Do("type NewPasswordField " + password);
        Do("type NewPasswordReField " + password);
        Do("click OkBtn");
        Do("type UserField " + phone);
        Do("type PasswdField " + password);
        Do("call LoginController LoginController OnLogin");
        return phone;
    }

    public string Log => File.Exists(Path.Combine(Dir, "log.txt")) ? File.ReadAllText(Path.Combine(Dir, "log.txt")) : "";

    public void Dispose()
    {
        try
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(5000)) process.Kill(true);
            }
        }
        catch (Exception) { }
        process.Dispose();
    }
}
