/*
 * Gives list box rows a screen-reader identity as buttons: each row derives a spoken name from its
 * data item and exposes an invoke action that selects it. The item resolves the name whenever its
 * DataContext changes and stores it as the automation name and help text; the peer resolves it
 * again on request and falls back to the base name. Children are hidden so the row is read as one
 * element.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;

namespace welvorix.avalonia
{
    public class AccessibleListBoxItem : ListBoxItem
    {
        public AccessibleListBoxItem()
        {
            Focusable = true;
            IsTabStop = true;
            AutomationProperties.SetAccessibilityView(this, AccessibilityView.Content);
            AutomationProperties.SetClassNameOverride(this, "android.widget.Button");
            AutomationProperties.SetControlTypeOverride(this, AutomationControlType.Button);
            AutomationProperties.SetIsControlElementOverride(this, true);
        }

        protected override Type StyleKeyOverride => typeof(ListBoxItem);

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            var automationName = ResolveAutomationName(DataContext);
            // A blank result leaves any previously set name and help text in place.
            if (!string.IsNullOrWhiteSpace(automationName))
            {
                AutomationProperties.SetName(this, automationName);
                AutomationProperties.SetHelpText(this, automationName);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AccessibleListBoxItemAutomationPeer(this);
        }

        internal void InvokeFromAutomation()
        {
            if (!IsEnabled)
            {
                return;
            }

            // Clearing and then setting IsSelected produces a selection change even when the row
            // is already selected, so invoking a selected row still reaches selection handlers.
            Focus(Avalonia.Input.NavigationMethod.Pointer);
            if (IsSelected)
            {
                IsSelected = false;
            }

            IsSelected = true;
        }

        /// <summary>
        /// Tries SettingsItem, then plain strings, then public string properties in the listed
        /// order, returning the first one that is not blank; for an item whose DisplayName is empty
        /// and whose Name is "Kitchen", DisplayName is skipped and "Kitchen" is returned.
        /// </summary>
        internal static string? ResolveAutomationName(object? item)
        {
            if (item == null)
            {
                return null;
            }

            if (item is SettingsItem settingsItem)
            {
                return settingsItem.Name;
            }

            if (item is string text)
            {
                return text;
            }

            var type = item.GetType();
            string[] propertyNames =
            {
                "AccessibilityName",
                "DisplayName",
                "FullName",
                "Name",
                "Title",
                "Label",
                "Text",
                "Number"
            };

            foreach (var propertyName in propertyNames)
            {
                // Properties whose value is not a string, such as a numeric Number, are skipped
                // because the pattern match fails.
                if (type.GetProperty(propertyName)?.GetValue(item) is string propertyValue &&
                    !string.IsNullOrWhiteSpace(propertyValue))
                {
                    return propertyValue;
                }
            }

            var fallback = item.ToString();
            // The default object.ToString returns the full type name, which would be meaningless
            // to read aloud, so that case yields null.
            return fallback == type.FullName ? null : fallback;
        }
    }

    public class AccessibleListBoxItemAutomationPeer : ListItemAutomationPeer, IInvokeProvider
    {
        private readonly AccessibleListBoxItem _owner;

        public AccessibleListBoxItemAutomationPeer(AccessibleListBoxItem owner)
            : base(owner)
        {
            _owner = owner;
        }

        public void Invoke()
        {
            _owner.InvokeFromAutomation();
        }

        /// <summary>
        /// Returns the empty string rather than null when neither the data item nor the base peer
        /// supplies a name.
        /// </summary>
        protected override string GetNameCore()
        {
            return AccessibleListBoxItem.ResolveAutomationName(_owner.DataContext)
                ?? base.GetNameCore()
                ?? string.Empty;
        }

        protected override IReadOnlyList<AutomationPeer> GetChildrenCore()
        {
            return Array.Empty<AutomationPeer>();
        }

        protected override object GetProviderCore(Type providerType)
        {
            if (providerType == typeof(IInvokeProvider))
            {
                return this;
            }

            return base.GetProviderCore(providerType);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        protected override bool HasKeyboardFocusCore()
        {
            return _owner.IsFocused;
        }

        protected override void SetFocusCore()
        {
            _owner.Focus(Avalonia.Input.NavigationMethod.Pointer);
        }

        protected override string GetClassNameCore()
        {
            return "android.widget.Button";
        }
    }
}
