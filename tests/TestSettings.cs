using System;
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
            CopyTree(Path.Combine(RepoRoot, "008_LcdWriterService", "registry"), registry);
        }

        public static void Load()
        {
        }

        public static void SetWriter(string writer)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SessionTracker.BASE_KEY))
                key.SetValue("writer", writer);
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
