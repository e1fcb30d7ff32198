/*
 * Defines a user control whose code-behind only builds its visual tree from its paired markup.
 */
using System.Net.Http;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using AvaloniaProgressRing;
using Material.Icons;
using Microsoft.Extensions.Configuration.Json;
using Newtonsoft.Json.Linq;
using welvorix.services;

namespace welvorix.avalonia;

public partial class SubscribeNow : UserControl
{
    public SubscribeNow()
    {
        // Loads the markup and wires up named controls, so any code that touches those controls
        // must run after this call.
        InitializeComponent();
    }
}
