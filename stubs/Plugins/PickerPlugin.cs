// Stand-in for the Java image picker com.kakeragames.unimgpicker.Picker: the chosen image is the file named by PICKER_FILE.
using System;
using System.IO;
using UnityEngine;

public class PickerPlugin : IAndroidPlugin
{
    /// <summary>show(title, outputFileName, maxSize): copies the chosen file to persistentDataPath/outputFileName
    /// and answers OnComplete(that path), or OnFailure when none is chosen.</summary>
    public object CallStatic(string method, object[] args)
    {
        if (method == "show")
        {
            string file = Environment.GetEnvironmentVariable("PICKER_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                PluginReply.Send("Unimgpicker", "OnFailure", "No image was chosen.");
            }
            else
            {
                string destination = Path.Combine(Application.persistentDataPath, (string)args[1]);
                Directory.CreateDirectory(Application.persistentDataPath);
                File.Copy(file, destination, true);
                PluginReply.Send("Unimgpicker", "OnComplete", destination);
            }
        }
        return null;
    }

    public object Call(object instance, string method, object[] args)
    {
        return null;
    }
}
