// Stand-in for the Office host (in memory): the ribbon object handed to the add-in, ribbon controls, and command bars.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Core = Microsoft.Office.Core;

namespace OfficeStandIn
{
    /// <summary>The loaded ribbon: the host asks the callbacks every time, so Invalidate has nothing to do.</summary>
    public class RibbonUI : Core.IRibbonUI
    {
        public void Invalidate()
        {
        }

        public void InvalidateControl(string ControlID)
        {
        }
    }

    /// <summary>The control a callback is asked about, with the window or selection it sits in.</summary>
    public class RibbonControl : Core.IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; }
        public object Context { get; }
    }

    public class CommandBars : Core.CommandBars
    {
        private readonly List<CommandBar> _list = new List<CommandBar>();

        /// <summary>A new bar is docked at the top and hidden until shown.</summary>
        public Core.CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary)
        {
            CommandBar bar = new CommandBar(this);
            if (Document.Given(Position))
            {
                bar.Position = (Core.MsoBarPosition)Convert.ToInt32(Position);
            }
            _list.Add(bar);
            return bar;
        }

        internal void Remove(CommandBar bar)
        {
            _list.Remove(bar);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }
    }

    public class CommandBar : Core.CommandBar
    {
        private readonly CommandBars _bars;

        public CommandBar(CommandBars bars)
        {
            _bars = bars;
            Position = Core.MsoBarPosition.msoBarTop;
        }

        public Core.MsoBarPosition Position { get; set; }
        public int RowIndex { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
        Core.CommandBarControls Core.CommandBar.Controls => Controls;

        public void Delete()
        {
            _bars.Remove(this);
        }
    }

    public class CommandBarControls : Core.CommandBarControls
    {
        private readonly List<CommandBarControl> _list = new List<CommandBarControl>();

        /// <summary>Adds a button, or a popup for msoControlPopup, before the given position or at the end.</summary>
        public Core.CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
        {
            int id = Document.Given(Id) ? Convert.ToInt32(Id) : 1;
            CommandBarControl control = Document.Given(Type) && Convert.ToInt32(Type) == (int)Core.MsoControlType.msoControlPopup
                ? new CommandBarPopup(id)
                : (CommandBarControl)new CommandBarButton(id);
            _list.Insert(Document.Given(Before) ? Convert.ToInt32(Before) - 1 : _list.Count, control);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }
    }

    public abstract class CommandBarControl : Core.CommandBarControl
    {
        protected CommandBarControl(int id)
        {
            Id = id;
        }

        public int Id { get; }
        public string Caption { get; set; } = "";
        public string Tag { get; set; } = "";
        public string TooltipText { get; set; } = "";
    }

    /// <summary>A button; Execute is the user's click and raises Click.</summary>
    public class CommandBarButton : CommandBarControl, Core.CommandBarButton
    {
        public CommandBarButton(int id) : base(id)
        {
        }

        public event Core._CommandBarButtonEvents_ClickEventHandler Click;

        public Core.MsoButtonStyle Style { get; set; }
        public stdole.IPictureDisp Picture { get; set; }

        public void Execute()
        {
            bool cancel = false;
            Click?.Invoke(this, ref cancel);
        }
    }

    public class CommandBarPopup : CommandBarControl, Core.CommandBarPopup
    {
        public CommandBarPopup(int id) : base(id)
        {
        }

        public CommandBarControls Controls { get; } = new CommandBarControls();
        Core.CommandBarControls Core.CommandBarPopup.Controls => Controls;
    }
}
