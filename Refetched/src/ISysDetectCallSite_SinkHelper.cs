/*
 * Receives ISysDetectCallSite callbacks and forwards each string to the matching public delegate
 * field. A null delegate means the event is dropped silently, so a handler takes effect only once
 * it is assigned. The constructor is internal, which leaves creation to code in this assembly, and
 * it starts every delegate as null with the cookie at 0.
 */
using System.Runtime.InteropServices;

#pragma warning disable 0108

namespace Refetched
{
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ISysDetectCallSite_SinkHelper : ISysDetectCallSite
	{
		public ISysDetectCallSite_OnWindowsUpdateEventHandler m_OnWindowsUpdateDelegate;
		public ISysDetectCallSite_OnInstallationEventHandler m_OnInstallationDelegate;
		public ISysDetectCallSite_OnFileChangedEventHandler m_OnFileChangedDelegate;
		public int m_dwCookie;
		public void OnWindowsUpdate(string a)
		{
			if (m_OnWindowsUpdateDelegate != null)
				m_OnWindowsUpdateDelegate(a);
		}

		public void OnInstallation(string a)
		{
			if (m_OnInstallationDelegate != null)
				m_OnInstallationDelegate(a);
		}

		public void OnFileChanged(string a)
		{
			if (m_OnFileChangedDelegate != null)
				m_OnFileChangedDelegate(a);
		}

		internal ISysDetectCallSite_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnWindowsUpdateDelegate = null;
			m_OnInstallationDelegate = null;
			m_OnFileChangedDelegate = null;
		}
	}
}
