// Stand-in for GARRIRAReport.exe, the outside program that uploads the reports that Reporting queues as .cee files in
// %APPDATA%\Velvito-Calmelix\IXVEVO Support Framework\cee\. It uploads nothing: it takes the queued files into the folder
// "received" beside it and records its arguments and the files it took as a line of GARRIRAReport.log beside it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GARRIRAReport
{
    class Program
    {
        static void Main(string[] args)
        {
            // Started by a Windows path, "\" may stand in the program's own path under Mono.
            string here = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/'));
            string queue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velvito-Calmelix", "IXVEVO Support Framework", "cee");
            string received = Directory.CreateDirectory(Path.Combine(here, "received")).FullName;
            string[] files = Directory.Exists(queue) ? Directory.GetFiles(queue, "*.cee") : new string[0];
            foreach (string file in files)
            {
                File.Copy(file, Path.Combine(received, Path.GetFileName(file)), true);
                File.Delete(file);
            }
            File.AppendAllText(Path.Combine(here, "GARRIRAReport.log"),
                string.Join(" ", args) + ": " + string.Join(" ", files.Select(Path.GetFileName)) + Environment.NewLine);
        }
    }
}
