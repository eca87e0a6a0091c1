using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
        WaitPrompt();
    }

    /// <summary>Reads what the host prints up to its next prompt ("> " at the start of a line).</summary>
    string WaitPrompt()
    {
        var answer = new StringBuilder();
        var reading = Task.Run(() =>
        {
            int c;
            while ((c = process.StandardOutput.Read()) >= 0)
            {
                answer.Append((char)c);
                int n = answer.Length;
                if (n >= 2 && answer[n - 2] == '>' && answer[n - 1] == ' ' && (n == 2 || answer[n - 3] == '\n')) return true;
            }
            return false;
        });
        if (!reading.Wait(TimeSpan.FromSeconds(300)))
        {
            string log = Log;
            throw new TimeoutException("no prompt from host: " + answer + "\nlog: " + log.Substring(Math.Max(0, log.Length - 3000)));
        }
        if (!reading.Result) throw new InvalidOperationException("host exited: " + answer);
        return answer.ToString(0, answer.Length - Prompt.Length);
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
