/*
 * Stand-in for the WMI event classes of System.Management, which Mono does not implement
 * (ManagementEventWatcher throws NotImplementedException there). It holds only the members
 * VacuumFluorescentDisplay calls. This machine sends no power or shutdown events, so a started
 * watcher simply never raises EventArrived. Built in place of the framework's System.Management
 * on every system but Windows.
 */
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string eventClassName)
        {
        }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent { get; }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; }
    }

    public class PropertyDataCollection : Dictionary<string, PropertyData>
    {
    }

    public class PropertyData
    {
        public object Value { get; }
    }

    public class ManagementEventWatcher : IDisposable
    {
        public ManagementEventWatcher(WqlEventQuery query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
