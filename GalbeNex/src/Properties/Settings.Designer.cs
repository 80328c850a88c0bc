using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GalbeNex.Properties
{
    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("1")]
        public int CommandBarPosition
        {
            get => (int)this["CommandBarPosition"];
            set => this["CommandBarPosition"] = value;
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int CommandBarRowIndex
        {
            get => (int)this["CommandBarRowIndex"];
            set => this["CommandBarRowIndex"] = value;
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int CommandBarTop
        {
            get => (int)this["CommandBarTop"];
            set => this["CommandBarTop"] = value;
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("0")]
        public int CommandBarLeft
        {
            get => (int)this["CommandBarLeft"];
            set => this["CommandBarLeft"] = value;
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool CommandBarVisible
        {
            get => (bool)this["CommandBarVisible"];
            set => this["CommandBarVisible"] = value;
        }
    }
}
