using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.SupportFramework.Tests
{
    /// <summary>
    /// The temporary folder of a test run (the parent of the HOME that mono.runsettings sets), its working folder, and the
    /// registry keys the tests seed. Every test works in it; each run starts from a clean folder.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// The run's folder is the parent of HOME, so HOME, and the registry kept in it, are inside
        /// it.
        /// </summary>
        public static readonly string Root = Path.GetDirectoryName(Environment.GetEnvironmentVariable("HOME"));

        /// <summary>
        /// The folder of the tests, where the build puts the stand-in programs too.
        /// </summary>
        public static readonly string Programs = Path.GetDirectoryName(typeof(TestEnvironment).Assembly.Location);

        /// <summary>
        /// Runs once, before any member is first used. The empty Start below triggers it when the
        /// assembly loads.
        /// </summary>
        static TestEnvironment()
        {
            if (Directory.Exists(Root))
            {
                // Deletes everything an earlier run left, including the stored registry.
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Path.Combine(Root, "work"));
            // Relative paths of the code then resolve inside the run's folder.
            Directory.SetCurrentDirectory(Path.Combine(Root, "work"));
        }

        /// <summary>
        /// Runs when the test assembly is loaded, before any test or library code: the run's folder is cleared before
        /// anything reads the registry kept in it, so no run reads what an earlier one left.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
        }

        /// <summary>
        /// Seeds what the libraries read on every machine: HPSA 8 installed and the test mode off. Each test class that reads
        /// them calls it before its test runs.
        /// </summary>
        public static void Seed()
        {
            Hklm(@"MellaDor\HPActiveSupport").SetValue("Version", "8.8.34.31");
            Hklm(@"MellaDor\HPActiveSupport\HPHC").SetValue("test_lang", "False");
        }

        /// <summary>
        /// Opens (creating it if needed) a writable key under HKLM\Software.
        /// </summary>
        public static RegistryKey Hklm(string path)
        {
            // CreateSubKey opens the key if it exists and creates it otherwise, always writable.
            return Registry.LocalMachine.CreateSubKey(@"Software\" + path);
        }

        /// <summary>
        /// A value as another process stored it: Mono keeps HKLM as values.xml files under MONO_REGISTRY_PATH, and a process
        /// does not see another's changes to a key that it holds open.
        /// </summary>
        public static string Stored(string path, string name)
        {
            // Mono stores a key under lower-case folders, so "HPActiveSupport\HPHC" is read from
            // hpactivesupport/hphc/values.xml.
            string file = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine/software", path.Replace('\\', '/').ToLowerInvariant(), "values.xml");
            XElement value = XDocument.Load(file).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
            // Null when the key holds no value of that name.
            return value == null ? null : value.Value;
        }

        /// <summary>
        /// A new empty folder under the run's folder.
        /// </summary>
        public static string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name);
            if (Directory.Exists(folder))
            {
                // Anything left in the folder is removed, so each caller starts from an empty one.
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A Windows path of the code, as MONO_IOMAP maps it.
        /// </summary>
        public static string Unix(string path)
        {
            // Backslashes become slashes, and a relative path is then resolved against the current
            // folder, the run's work folder.
            return Path.GetFullPath(path.Replace('\\', '/'));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a module initializer for the C# compiler; .NET Framework 4.8 does not hold the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
