// Stand-in for the ReflectionStudio.Core WPF framework, which is not served: only the members that the
// label screen and its data and report classes call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>A document module: the host shell creates it and hands it its settings through SetUp.</summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater) { }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>Shows the busy cursor while its using block runs.</summary>
    public class LongOperation : IDisposable
    {
        public LongOperation(object owner, string message)
        {
            ReflectionStudio.Core.Events.EventDispatcher.Instance.RaiseStatus(message, ReflectionStudio.Core.Events.StatusEventType.General);
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = null;
        }
    }
}

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType { General }

    /// <summary>Writes errors to the trace listeners.</summary>
    public static class Tracer
    {
        public static void Error(string where, Exception ex)
        {
            Trace.TraceError(ex.Message + Environment.NewLine + where);
        }
    }

    /// <summary>Passes status messages on to the trace listeners.</summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Trace.TraceInformation(type + ": " + message);
        }
    }
}

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid { }
}
