// Stand-in for the outside programs Feedback.exe (the feedback form), HPCF.exe (IXVEVO Customer Feedback) and HPHC.exe
// (the health-check program), which are not part of this project: it shows nothing and records the arguments it was
// started with as a line of <program>.log beside it.
using System;
using System.IO;
using System.Reflection;

namespace ArgumentRecorder
{
    class Program
    {
        static void Main(string[] args)
        {
            string program = Assembly.GetEntryAssembly().Location;
            File.AppendAllText(Path.ChangeExtension(program, ".log"), string.Join(" ", args) + Environment.NewLine);
        }
    }
}
