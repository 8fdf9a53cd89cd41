// Stand-in for the Windows Script Host's shortcut (IWshRuntimeLibrary.IWshShortcut): Save writes the
// shortcut's fields to its path as "Name=Value" lines, which CreateShortcut reads back.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }

        int WindowStyle { get; set; }

        string Description { get; set; }

        string IconLocation { get; set; }

        void Save();
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string path)
        {
            this.path = path;
            TargetPath = Arguments = WorkingDirectory = Description = IconLocation = "";
            WindowStyle = 1;
            if (!File.Exists(path))
                return;
            var fields = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    fields[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            string value;
            if (fields.TryGetValue("TargetPath", out value)) TargetPath = value;
            if (fields.TryGetValue("Arguments", out value)) Arguments = value;
            if (fields.TryGetValue("WorkingDirectory", out value)) WorkingDirectory = value;
            if (fields.TryGetValue("WindowStyle", out value)) WindowStyle = int.Parse(value);
            if (fields.TryGetValue("Description", out value)) Description = value;
            if (fields.TryGetValue("IconLocation", out value)) IconLocation = value;
        }

        public string TargetPath { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public int WindowStyle { get; set; }

        public string Description { get; set; }

        public string IconLocation { get; set; }

        /// <summary>
        /// Writes plain text lines, not a binary shell link as Windows Script Host does, so Windows
        /// cannot open the saved file as a shortcut.
        /// </summary>
        public void Save()
        {
            File.WriteAllLines(path, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "WindowStyle=" + WindowStyle,
                "Description=" + Description,
                "IconLocation=" + IconLocation
            }, Encoding.UTF8);
        }
    }
}
