using System;
using System.IO;
using ShopServer;
using UnityEngine;
using Xunit;

public class StartTests
{
    // The start, in this process (the one app this process holds): after the config reply the login
    // panel is shown and the print surcharge is the server's.
    [Fact]
    public void StartShowsLoginPanelWithServerSurcharge()
    {
        string dir = Directory.CreateTempSubdirectory("start").FullName;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Data"));
        ShopServerApp server = ShopServerApp.Start(0);
        try
        {
            server.State.Config[2] = "15.50";
            HostConsole console = HostApp.Start(server.BaseUrl);
            Assert.Equal(15.5f, AppLocalData.YinHuaPrice);
            Assert.True(GameObject.Find("LoginPanel").activeInHierarchy);
            Assert.Contains("LoginBtn", console.Execute("show"));
        }
        finally
        {
            server.Stop();
        }
    }
}
