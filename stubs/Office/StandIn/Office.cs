// Stand-in for the Office host (in memory): the ribbon object handed to the add-in, ribbon controls, and command bars.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Core = Microsoft.Office.Core;

namespace OfficeStandIn
{
    /// <summary>The loaded ribbon: Invalidate tells the host to ask the callbacks again.</summary>
    public class RibbonUI : Core.IRibbonUI
    {
        /// <summary>Raised with the control id, or null for the whole ribbon.</summary>
        public event Action<string> Invalidated;

        public void Invalidate()
        {
            Invalidated?.Invoke(null);
        }

        public void InvalidateControl(string ControlID)
        {
            Invalidated?.Invoke(ControlID);
        }
    }

    /// <summary>The control a callback is asked about, with the window or selection it sits in.</summary>
    public class RibbonControl : Core.IRibbonControl
    {
        public RibbonControl(string id, object context, string tag = "")
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }

    public class CommandBars : Core.CommandBars
    {
        private readonly List<CommandBar> _list = new List<CommandBar>();

        public int Count => _list.Count;

        public Core.CommandBar this[object Index] => Index is string
            ? _list.First(b => b.Name == (string)Index)
            : _list[Convert.ToInt32(Index) - 1];

        /// <summary>A new bar is docked at the top and hidden until shown.</summary>
        public Core.CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary)
        {
            CommandBar bar = new CommandBar(this, Document.Given(Name) ? (string)Name : "Custom " + (_list.Count + 1));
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

        public CommandBar(CommandBars bars, string name)
        {
            _bars = bars;
            Name = name;
            Position = Core.MsoBarPosition.msoBarTop;
        }

        public string Name { get; }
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

        public int Count => _list.Count;
        public Core.CommandBarControl this[object Index] => _list[Convert.ToInt32(Index) - 1];

        /// <summary>Adds a button, or a popup for msoControlPopup, before the given position or at the end.</summary>
        public Core.CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
        {
            int id = Document.Given(Id) ? Convert.ToInt32(Id) : 1;
            CommandBarControl control = Document.Given(Type) && Convert.ToInt32(Type) == (int)Core.MsoControlType.msoControlPopup
                ? new CommandBarPopup(this, id)
                : (CommandBarControl)new CommandBarButton(this, id);
            _list.Insert(Document.Given(Before) ? Convert.ToInt32(Before) - 1 : _list.Count, control);
            return control;
        }

        internal void Remove(CommandBarControl control)
        {
            _list.Remove(control);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }
    }

    public abstract class CommandBarControl : Core.CommandBarControl
    {
        private readonly CommandBarControls _parent;

        protected CommandBarControl(CommandBarControls parent, int id, Core.MsoControlType type)
        {
            _parent = parent;
            Id = id;
            Type = type;
            Visible = true;
        }

        public int Id { get; }
        public Core.MsoControlType Type { get; }
        public string Caption { get; set; } = "";
        public string Tag { get; set; } = "";
        public string TooltipText { get; set; } = "";
        public bool Visible { get; set; }
        public bool BeginGroup { get; set; }

        public void Delete([Optional] object Temporary)
        {
            _parent.Remove(this);
        }
    }

    /// <summary>A button; Execute is the user's click and raises Click.</summary>
    public class CommandBarButton : CommandBarControl, Core.CommandBarButton
    {
        public CommandBarButton(CommandBarControls parent, int id) : base(parent, id, Core.MsoControlType.msoControlButton)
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
        public CommandBarPopup(CommandBarControls parent, int id) : base(parent, id, Core.MsoControlType.msoControlPopup)
        {
        }

        public CommandBarControls Controls { get; } = new CommandBarControls();
        Core.CommandBarControls Core.CommandBarPopup.Controls => Controls;
    }
}
