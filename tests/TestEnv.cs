using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dbhelp.Tests
{
    /// <summary>
    /// The test host loads the tests into a domain whose ApplicationBase has no trailing
    /// separator, while a program's base has one; xmlTools appends "config.xml" to it, so the
    /// separator is put back when the test assembly loads.
    /// </summary>
    public static class TestEnv
    {
        [ModuleInitializer]
        internal static void Init()
        {
            var setup = (AppDomainSetup)typeof(AppDomain).GetMethod("getSetup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(AppDomain.CurrentDomain, null);
            if (!setup.ApplicationBase.EndsWith("/"))
            {
                setup.ApplicationBase += "/";
            }
        }

        public static string Base
        {
            get { return AppDomain.CurrentDomain.SetupInformation.ApplicationBase; }
        }
    }

}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace dbhelp.Tests
{
    /// <summary>
    /// Keeps config.xml as it was before a test that writes to it.
    /// </summary>
    public sealed class ConfigBackup : IDisposable
    {
        private readonly string path = TestEnv.Base + "config.xml";
        private readonly string text;

        public ConfigBackup()
        {
            text = File.ReadAllText(path);
        }

        public string Saved
        {
            get { return text; }
        }

        public void Dispose()
        {
            File.WriteAllText(path, text);
        }
    }
}
