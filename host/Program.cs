// The start: what Unity does as host (server address, MainView scene, frames), with a console on standard input.
using System;
using System.IO;
using ShopServer;
using UnityEngine;

public static class Program
{
    /// <summary>--server URL or SHOP_SERVER; without one the replacement server starts in-process.</summary>
    public static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "--server");
        string server = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("SHOP_SERVER");
        ShopServerApp app = null;
        if (string.IsNullOrEmpty(server))
        {
            app = ShopServerApp.Start(0);
            server = app.BaseUrl;
        }
        Console.Error.WriteLine("Shop server: " + server);
        try
        {
            HostApp.Run(server, Console.In, Console.Out);
        }
        finally
        {
            if (app != null) app.Stop();
        }
        return 0;
    }
}

/// <summary>The entry that Main, tests and small drivers share.</summary>
public static class HostApp
{
    /// <summary>Points the app at realm, builds the scene and runs frames until idle. One app per process.</summary>
    public static HostConsole Start(string realm)
    {
        // Before anything reads GlobalConstant.URL or creates LoginController / PayController.
        AppLocalData.RealmName = realm.TrimEnd('/');
        Default("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "persistent"));
        Default("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data"));
        PluginStandIns.RegisterAll();
        MainScene.Register();
        MainScene.Build();
        EngineHost.WaitIdle();
        return new HostConsole();
    }

    public static void Run(string realm, TextReader input, TextWriter output)
    {
        Start(realm).Run(input, output);
    }

    static void Default(string name, string value)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) Environment.SetEnvironmentVariable(name, value);
    }
}
