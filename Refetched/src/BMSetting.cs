using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Coclass interface for boot menu settings: it adds nothing to IBMSetting, and creating it makes a
    /// BMSettingClass.
    /// </summary>
    [ComImport]
    [Guid("B3829CBE-EE2D-8DFA-E8A9-4EAD3900AB35")]
    [CoClass(typeof(BMSettingClass))]
    public interface BMSetting : IBMSetting
    {
    }
}
