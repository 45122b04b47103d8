using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Refetched
{
  [GeneratedCodeAttribute("TlbImp", "11.0.50727.1")]
  [TypeLibType(TypeLibTypeFlags.FHidden)]
  internal sealed partial class ISysDetectCallSite_EventProvider : ISysDetectCallSite_Event, IDisposable
  {
    private IConnectionPointContainer m_ConnectionPointContainer;
    private ArrayList m_aEventSinkHelpers;
    private IConnectionPoint m_ConnectionPoint;

    private void Init()
    {
      IConnectionPoint ppCP = null;
      Guid guid = typeof(ISysDetectCallSite).GUID;
      this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
      this.m_ConnectionPoint = ppCP;
      this.m_aEventSinkHelpers = new ArrayList();
    }

    public void add_OnWindowsUpdate(ISysDetectCallSite_OnWindowsUpdateEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
          this.Init();
        ISysDetectCallSite_SinkHelper callSiteSinkHelper = new ISysDetectCallSite_SinkHelper();
        int pdwCookie;
        this.m_ConnectionPoint.Advise(callSiteSinkHelper, out pdwCookie);
        callSiteSinkHelper.m_dwCookie = pdwCookie;
        callSiteSinkHelper.m_OnWindowsUpdateDelegate = handler;
        this.m_aEventSinkHelpers.Add(callSiteSinkHelper);
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    public void remove_OnWindowsUpdate(ISysDetectCallSite_OnWindowsUpdateEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers == null)
          return;
        int count = this.m_aEventSinkHelpers.Count;
        int index = 0;
        if (0 >= count)
          return;
        ISysDetectCallSite_SinkHelper aEventSinkHelper;
        while (true)
        {
          aEventSinkHelper = (ISysDetectCallSite_SinkHelper) this.m_aEventSinkHelpers[index];
          if (aEventSinkHelper.m_OnWindowsUpdateDelegate != null && aEventSinkHelper.m_OnWindowsUpdateDelegate.Equals(handler))
            break;
          ++index;
          if (index >= count)
            return;
        }
        this.m_aEventSinkHelpers.RemoveAt(index);
        this.m_ConnectionPoint.Unadvise(aEventSinkHelper.m_dwCookie);
        if (count > 1)
          return;
        Marshal.ReleaseComObject(this.m_ConnectionPoint);
        this.m_ConnectionPoint = null;
        this.m_aEventSinkHelpers = null;
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    public void add_OnInstallation(ISysDetectCallSite_OnInstallationEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
          this.Init();
        ISysDetectCallSite_SinkHelper callSiteSinkHelper = new ISysDetectCallSite_SinkHelper();
        int pdwCookie;
        this.m_ConnectionPoint.Advise(callSiteSinkHelper, out pdwCookie);
        callSiteSinkHelper.m_dwCookie = pdwCookie;
        callSiteSinkHelper.m_OnInstallationDelegate = handler;
        this.m_aEventSinkHelpers.Add(callSiteSinkHelper);
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    public void remove_OnInstallation(ISysDetectCallSite_OnInstallationEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers == null)
          return;
        int count = this.m_aEventSinkHelpers.Count;
        int index = 0;
        if (0 >= count)
          return;
        ISysDetectCallSite_SinkHelper aEventSinkHelper;
        while (true)
        {
          aEventSinkHelper = (ISysDetectCallSite_SinkHelper) this.m_aEventSinkHelpers[index];
          if (aEventSinkHelper.m_OnInstallationDelegate != null && aEventSinkHelper.m_OnInstallationDelegate.Equals(handler))
            break;
          ++index;
          if (index >= count)
            return;
        }
        this.m_aEventSinkHelpers.RemoveAt(index);
        this.m_ConnectionPoint.Unadvise(aEventSinkHelper.m_dwCookie);
        if (count > 1)
          return;
        Marshal.ReleaseComObject(this.m_ConnectionPoint);
        this.m_ConnectionPoint = null;
        this.m_aEventSinkHelpers = null;
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    public void add_OnFileChanged(ISysDetectCallSite_OnFileChangedEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_ConnectionPoint == null)
          this.Init();
        ISysDetectCallSite_SinkHelper callSiteSinkHelper = new ISysDetectCallSite_SinkHelper();
        int pdwCookie;
        this.m_ConnectionPoint.Advise(callSiteSinkHelper, out pdwCookie);
        callSiteSinkHelper.m_dwCookie = pdwCookie;
        callSiteSinkHelper.m_OnFileChangedDelegate = handler;
        this.m_aEventSinkHelpers.Add(callSiteSinkHelper);
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    public void remove_OnFileChanged(ISysDetectCallSite_OnFileChangedEventHandler handler)
    {
      Monitor.Enter(this);
      try
      {
        if (this.m_aEventSinkHelpers == null)
          return;
        int count = this.m_aEventSinkHelpers.Count;
        int index = 0;
        if (0 >= count)
          return;
        ISysDetectCallSite_SinkHelper aEventSinkHelper;
        while (true)
        {
          aEventSinkHelper = (ISysDetectCallSite_SinkHelper) this.m_aEventSinkHelpers[index];
          if (aEventSinkHelper.m_OnFileChangedDelegate != null && aEventSinkHelper.m_OnFileChangedDelegate.Equals(handler))
            break;
          ++index;
          if (index >= count)
            return;
        }
        this.m_aEventSinkHelpers.RemoveAt(index);
        this.m_ConnectionPoint.Unadvise(aEventSinkHelper.m_dwCookie);
        if (count > 1)
          return;
        Marshal.ReleaseComObject(this.m_ConnectionPoint);
        this.m_ConnectionPoint = null;
        this.m_aEventSinkHelpers = null;
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    [DebuggerNonUserCode]
    public ISysDetectCallSite_EventProvider(object RCWObject)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer) RCWObject;
    }

    [DebuggerNonUserCode]
    public void Dispose()
    {
      typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
      GC.SuppressFinalize(this);
    }
  }
}
