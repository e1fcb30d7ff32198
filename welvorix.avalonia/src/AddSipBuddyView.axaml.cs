/*
 * Avalonia user control whose constructor builds its layout from the paired markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class AddSipBuddyView : UserControl
{
   public AddSipBuddyView()
   {
      // Named child controls exist only after this call.
      this.InitializeComponent();
   }
}
