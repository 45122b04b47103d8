using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Coclass interface for restore mode, automatic schedule and DOS hotkey settings: it adds nothing to IConfiguration, and creating it makes a
    /// ConfigurationClass.
    /// </summary>
    [ComImport]
    [Guid("8271981F-DB6A-49E7-9A18-B15109816936")]
    [CoClass(typeof(ConfigurationClass))]
    public interface Configuration : IConfiguration
    {
    }
}
