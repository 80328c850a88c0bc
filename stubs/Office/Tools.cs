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
    /// Outlook add-in base: the host sets Application and adds the form regions shown in each
    /// explorer or inspector; GetFormRegions hands them out as the collection type asked for.
    /// </summary>
    public abstract class OutlookAddInBase : AddInBase
    {
        private readonly Dictionary<object, List<IFormRegion>> _formRegions = new Dictionary<object, List<IFormRegion>>();

        public Microsoft.Office.Interop.Outlook.Application Application { get; set; }

        public void AddFormRegion(object window, IFormRegion region)
        {
            List<IFormRegion> list;
            if (!_formRegions.TryGetValue(window, out list))
            {
                _formRegions[window] = list = new List<IFormRegion>();
            }
            list.Add(region);
        }

        public FormRegionCollectionBase GetFormRegions(object windowOrInspector, Type type)
        {
            List<IFormRegion> list;
            if (!_formRegions.TryGetValue(windowOrInspector, out list))
            {
                list = new List<IFormRegion>();
            }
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
