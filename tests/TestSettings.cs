using System;
using System.Collections.Generic;
using System.IO;
using LcdWriter.Shared;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LcdWriter.Tests
{
    /// <summary>
    /// Puts the shipped default settings into the registry these tests run against: Mono keeps it in
    /// MONO_REGISTRY_PATH, which the README's test command points at a scratch folder.
    /// </summary>
    public static class TestSettings
    {
        public static readonly string RepoRoot = FindRepoRoot();

        static TestSettings()
        {
            string registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            if (string.IsNullOrEmpty(registry) || Environment.GetEnvironmentVariable("PUBLIC") == null)
                throw new InvalidOperationException("Run the tests with the README's command (MONO_REGISTRY_PATH and PUBLIC set).");
            CopyTree(Path.Combine(RepoRoot, "LcdWriter.Service", "registry"), registry);
        }

        public static void Load()
        {
        }

        /// <summary>
        /// Sets a value of the settings' root key, or of one of its subkeys; null removes it.
        /// </summary>
        public static void Set(string name, string value, string subKey = null)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey == null ? SessionTracker.BASE_KEY : SessionTracker.BASE_KEY + "\\" + subKey))
            {
                if (value == null)
                    key.DeleteValue(name, false);
                else
                    key.SetValue(name, value);
            }
        }

        public static string Bin
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The "name: value" lines of a stand-in's screen file.
        /// </summary>
        public static Dictionary<string, string> Screen(string file)
        {
            var screen = new Dictionary<string, string>();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    if (line.Contains(": "))
                        screen[line.Substring(0, line.IndexOf(": "))] = line.Substring(line.IndexOf(": ") + 2);
            return screen;
        }

        private static void CopyTree(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyTree(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "LcdWriter.slnx")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
