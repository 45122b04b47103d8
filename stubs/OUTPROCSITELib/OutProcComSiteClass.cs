// Stand-in for OUTPROCSITELib, the OutProcSite service's COM type library. OutProcSite hands out the
// recovery module's COM objects; here it hands back the recovery module stand-in (RecoveryModule.cs)
// for IRefetch's GUID.
using System;
using System.Runtime.InteropServices;
using Refetched;

namespace OUTPROCSITELib
{
    public class OutProcComSiteClass
    {
        public object GetComObject(ref Guid riid)
        {
            if (riid == typeof(IRefetch).GUID)
                return new RecoveryModule();
            throw new COMException("No such interface", unchecked((int)0x80004002));
        }
    }
}
