/*
 * Keeps the stock ListBox styling but wraps each item in an AccessibleListBoxItem, so every row
 * gets the button-like automation behaviour; an item that already is that type serves as its own
 * container.
 */
using System;
using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;

namespace welvorix.avalonia
{
    public class AccessibleListBox : ListBox
    {
        protected override Type StyleKeyOverride => typeof(ListBox);

        protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey)
        {
            return NeedsContainer<AccessibleListBoxItem>(item, out recycleKey);
        }

        protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey)
        {
            return new AccessibleListBoxItem();
        }
    }
}
