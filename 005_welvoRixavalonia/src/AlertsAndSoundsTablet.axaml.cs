using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace welvorix.avalonia
{
    public class AlertsAndSoundsTablet : UserControl
    {
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.DockPanel KeysDockLayout;
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.Button KeysBackBtn;
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.Button SaveProfileBtn;
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.Button PlayBtn;
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.Button PauseBtn;
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
        internal global::Avalonia.Controls.Button BrowseBtn;

        public AlertsAndSoundsTablet() { InitializeComponent(); }

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0"), ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            KeysDockLayout = this.FindNameScope()?.Find<global::Avalonia.Controls.DockPanel>("KeysDockLayout");
            KeysBackBtn = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("KeysBackBtn");
            SaveProfileBtn = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("SaveProfileBtn");
            PlayBtn = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("PlayBtn");
            PauseBtn = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("PauseBtn");
            BrowseBtn = this.FindNameScope()?.Find<global::Avalonia.Controls.Button>("BrowseBtn");
        }
    }
}
