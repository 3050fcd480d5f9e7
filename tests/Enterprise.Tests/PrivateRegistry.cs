using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("Enterprise.Tests.PrivateRegistry", "Enterprise.Tests")]

namespace Enterprise.Tests
{
    /// <summary>
    /// Mono keeps the registry folder it opens first (MONO_REGISTRY_PATH) for every hive and for the whole process,
    /// so the run opens one private folder, emptied first, before any test starts; the machine's own registry is
    /// never written.
    /// </summary>
    public class PrivateRegistry : XunitTestFramework
    {
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "enterprise-tests-registry");

        public PrivateRegistry(IMessageSink messageSink) : base(messageSink)
        {
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
            Registry.LocalMachine.OpenSubKey("SOFTWARE");
        }
    }
}
