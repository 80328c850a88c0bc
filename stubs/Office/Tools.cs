// Stand-in for the add-in runtime's namespaces the add-in names: the add-in base with its form regions, and two namespaces it only imports.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// Base of an add-in: the host asks it for its ribbon object and raises Startup and Shutdown.
    /// </summary>
    public abstract class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        public IRibbonExtensibility RequestRibbon()
        {
            return CreateRibbonExtensibilityObject();
        }

        public void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface IFormRegion
    {
    }

    public class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    /// <summary>
    /// Outlook add-in base: the host sets Application; no window shows a form region, so
    /// GetFormRegions hands out an empty collection of the type asked for.
    /// </summary>
    public abstract class OutlookAddInBase : AddInBase
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; set; }

        public FormRegionCollectionBase GetFormRegions(object windowOrInspector, Type type)
        {
            List<IFormRegion> list = new List<IFormRegion>();
            return (FormRegionCollectionBase)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { list }, null);
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    // The add-in imports this namespace but calls nothing in it.
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    // The add-in imports this namespace but calls nothing in it.
    internal static class NamespaceMarker
    {
    }
}
