// Stand-in for Unity's WWWForm: url-encoded form data, or multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> fieldNames = new List<string>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly List<byte[]> formData = new List<byte[]>();
        private bool containsFiles;
        private readonly string boundary;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var rnd = new System.Random();
            var sb = new StringBuilder();
            for (int i = 0; i < 40; i++) sb.Append(chars[rnd.Next(chars.Length)]);
            boundary = sb.ToString();
        }

        public void AddField(string fieldName, string value)
        {
            fieldNames.Add(fieldName);
            fileNames.Add(null);
            formData.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
            types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>As Unity: without a file name or type, PNG data becomes "&lt;field&gt;.png" image/png, else "&lt;field&gt;.dat" application/octet-stream.</summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            bool isPng = contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4E && contents[3] == 0x47
                && contents[4] == 0x0D && contents[5] == 0x0A && contents[6] == 0x1A && contents[7] == 0x0A;
            if (fileName == null) fileName = fieldName + (isPng ? ".png" : ".dat");
            if (mimeType == null) mimeType = isPng ? "image/png" : "application/octet-stream";
            fieldNames.Add(fieldName);
            fileNames.Add(fileName);
            formData.Add(contents);
            types.Add(mimeType);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=\"" + boundary + "\""
                    : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (containsFiles)
                {
                    for (int i = 0; i < formData.Count; i++)
                    {
                        Write(ms, "--" + boundary + "\r\n");
                        if (fileNames[i] == null)
                        {
                            Write(ms, "Content-Type: " + types[i] + "\r\n");
                            Write(ms, "Content-disposition: form-data; name=\"" + fieldNames[i] + "\"\r\n");
                        }
                        else
                        {
                            Write(ms, "Content-disposition: form-data; name=\"" + fieldNames[i] + "\"; filename=\"" + fileNames[i] + "\"\r\n");
                            Write(ms, "Content-Type: " + types[i] + "\r\n");
                        }
                        Write(ms, "\r\n");
                        ms.Write(formData[i], 0, formData[i].Length);
                        Write(ms, "\r\n");
                    }
                    Write(ms, "--" + boundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < formData.Count; i++)
                    {
                        if (i > 0) Write(ms, "&");
                        Write(ms, Uri.EscapeDataString(fieldNames[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(formData[i])));
                    }
                }
                return ms.ToArray();
            }
        }

        private static void Write(Stream s, string text)
        {
            var b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
