using System.IO;
using DaliGatewayConfiguration.Common;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace DaliGatewayConfiguration.Tests
{
    /// <summary>
    /// LogUtil writes to a Windows path, which on Linux becomes a folder in the working directory that the
    /// build's globs cannot read; the tests log to the temp folder instead.
    /// </summary>
    internal static class TestLogFolder
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Set()
        {
            LogUtil.path = Path.Combine(Path.GetTempPath(), "DaliGatewayConfigurationTests");
        }
    }
}
