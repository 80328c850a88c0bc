// Stand-in for the Office core interop types the add-in calls (ribbon callbacks, command bars); OfficeStandIn implements them.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's own enum also has right, bottom, floating, popup and menu-bar positions (2 to 6);
    /// this stub declares only left and top.
    /// </summary>
    public enum MsoBarPosition
    {
        msoBarLeft = 0, msoBarTop = 1
    }

    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

    public enum MsoButtonStyle { msoButtonIcon = 1, msoButtonCaption = 2 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBarButtonEvents_Event { event _CommandBarButtonEvents_ClickEventHandler Click; }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A01")]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A02")]
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A03")]
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A04")]
    public interface CommandBars : IEnumerable
    {
        CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary);
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A05")]
    public interface CommandBar
    {
        MsoBarPosition Position { get; set; }
        int RowIndex { get; set; }
        int Top { get; set; }
        int Left { get; set; }
        bool Visible { get; set; }
        CommandBarControls Controls { get; }
        void Delete();
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A06")]
    public interface CommandBarControls : IEnumerable
    {
        CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary);
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A07")]
    public interface CommandBarControl
    {
        int Id { get; }
        string Caption { get; set; }
        string Tag { get; set; }
        string TooltipText { get; set; }
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A08")]
    public interface _CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
        stdole.IPictureDisp Picture { get; set; }
        void Execute();
    }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A09")]
    public interface CommandBarButton : _CommandBarButton, _CommandBarButtonEvents_Event { }

    [ComImport, Guid("9D41B7E2-6C3A-4F18-A5D0-7B2E8C1F3A0A")]
    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }
}
