/*
 * Presents a TextBox to screen readers as an editable text field with a fixed class name, focusing
 * it on pointer press and, through its peer, on automation invoke or focus requests. Both
 * automation paths also move the caret to the end of the current text, so typing appends to what
 * is there.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;

namespace welvorix.avalonia
{
    public class AccessibleTextBox : TextBox
    {
        public AccessibleTextBox()
        {
            Focusable = true;
            IsTabStop = true;
            AutomationProperties.SetAccessibilityView(this, AccessibilityView.Content);
            AutomationProperties.SetClassNameOverride(this, "android.widget.EditText");
            AutomationProperties.SetControlTypeOverride(this, AutomationControlType.Edit);
            AutomationProperties.SetIsControlElementOverride(this, true);
        }

        protected override Type StyleKeyOverride => typeof(TextBox);

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AccessibleTextBoxAutomationPeer(this);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            // Takes focus before the base handler runs, skipping boxes that are disabled or
            // already focused.
            if (IsEnabled && !IsFocused)
            {
                Focus(NavigationMethod.Pointer, e.KeyModifiers);
            }

            base.OnPointerPressed(e);
        }
    }

    public class AccessibleTextBoxAutomationPeer : TextBoxAutomationPeer, IInvokeProvider
    {
        private readonly AccessibleTextBox _owner;

        public AccessibleTextBoxAutomationPeer(AccessibleTextBox owner)
            : base(owner)
        {
            _owner = owner;
        }

        public void Invoke()
        {
            if (!_owner.IsEnabled)
            {
                return;
            }

            _owner.Focus(NavigationMethod.Pointer);
            // A null Text counts as length zero, so the caret goes to index 0; for "123" it goes
            // to 3, after the last character.
            _owner.CaretIndex = _owner.Text?.Length ?? 0;
        }

        protected override object GetProviderCore(Type providerType)
        {
            // Adds the invoke pattern to the text box peer so an automation invoke focuses the
            // field.
            if (providerType == typeof(IInvokeProvider))
            {
                return this;
            }

            return base.GetProviderCore(providerType);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Edit;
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

        /// <summary>
        /// Does the same as Invoke, but without checking IsEnabled first.
        /// </summary>
        protected override void SetFocusCore()
        {
            _owner.Focus(NavigationMethod.Pointer);
            _owner.CaretIndex = _owner.Text?.Length ?? 0;
        }

        protected override string GetClassNameCore()
        {
            return "android.widget.EditText";
        }
    }
}
