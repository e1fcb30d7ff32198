/*
 * Wraps Avalonia's Button so screen readers see one focusable button with a configurable class
 * name, and keeps keyboard focus on it through pointer, touch exploration and clicks. Its
 * automation peer sends invoke requests back to the button, which runs the normal click path on
 * the UI thread while flagging that the click came from automation. Focus is always taken with the
 * pointer navigation method.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Input;
using Avalonia.Threading;

namespace welvorix.avalonia
{
    public class AccessibleButton : Button
    {
        /// <summary>
        /// The peer reads this value live for the class name, but the constructor copies it into
        /// the class name override only once, so a later assignment changes what the peer reports
        /// and not the attached override.
        /// </summary>
        public string AccessibilityClassName { get; set; } = "android.widget.Button";
        public bool ExposeAutomationChildren { get; set; }
        /// <summary>
        /// True only while an automation-driven OnClick is running; InvokeClickFromAutomation
        /// resets it in a finally block, so it is false again even if a click handler throws.
        /// </summary>
        internal bool IsInvokingFromAutomation { get; private set; }
        
        public AccessibleButton()
        {
            Focusable = true;
            IsTabStop = true;
            AutomationProperties.SetAccessibilityView(this, AccessibilityView.Content);
            AutomationProperties.SetClassNameOverride(this, AccessibilityClassName);
            AutomationProperties.SetControlTypeOverride(this, AutomationControlType.Button);
            AutomationProperties.SetIsControlElementOverride(this, true);
        }

        protected override Type StyleKeyOverride => typeof(Button);

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AccessibleButtonAutomationPeer(this);
        }
        
        protected override void OnPointerEntered(PointerEventArgs e)
        {
            // Lets touch exploration on Android move focus to the button as the finger passes over
            // it.
            FocusFromTouchExploration(e.KeyModifiers);
            base.OnPointerEntered(e);
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            FocusFromTouchExploration(e.KeyModifiers);
            base.OnPointerMoved(e);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            if (IsEnabled && !IsFocused)
            {
                FocusSelf(e.KeyModifiers);
            }

            base.OnPointerPressed(e);
        }

        /// <summary>
        /// Focuses before the click runs so handlers see the button focused, then posts a second
        /// focus at input priority so focus returns here after the click's own work, even if a
        /// handler moved it.
        /// </summary>
        protected override void OnClick()
        {
            FocusSelf();
            base.OnClick();

            Dispatcher.UIThread.Post(() => FocusSelf(), DispatcherPriority.Input);
        }

        /// <summary>
        /// Checks IsEnabled before dispatching and again inside the posted callback, because the
        /// button may be disabled between the post and its execution.
        /// </summary>
        internal void InvokeFromAutomation()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (Dispatcher.UIThread.CheckAccess())
            {
                InvokeClickFromAutomation();
                return;
            }

            Dispatcher.UIThread.Post(() =>
            {
                if (IsEnabled)
                {
                    InvokeClickFromAutomation();
                }
            }, DispatcherPriority.Input);
        }

        private void FocusSelf(KeyModifiers keyModifiers = KeyModifiers.None)
        {
            Focus(NavigationMethod.Pointer, keyModifiers);
        }

        private void FocusFromTouchExploration(KeyModifiers keyModifiers)
        {
            if (OperatingSystem.IsAndroid() && IsEnabled && !IsFocused)
            {
                FocusSelf(keyModifiers);
            }
        }

        private void InvokeClickFromAutomation()
        {
            IsInvokingFromAutomation = true;
            try
            {
                OnClick();
            }
            finally
            {
                IsInvokingFromAutomation = false;
            }
        }
    }

    public class AccessibleButtonAutomationPeer : ButtonAutomationPeer, IInvokeProvider
    {
        private readonly AccessibleButton _owner;

        public AccessibleButtonAutomationPeer(AccessibleButton owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Hides the base Invoke; with the explicit IInvokeProvider implementation below, both
        /// public and interface calls go through the owner's automation path.
        /// </summary>
        public new void Invoke()
        {
            _owner.InvokeFromAutomation();
        }

        void IInvokeProvider.Invoke()
        {
            _owner.InvokeFromAutomation();
        }

        protected override object GetProviderCore(Type providerType)
        {
            // Answers invoke provider requests with this peer so automation clients reach
            // InvokeFromAutomation.
            if (providerType == typeof(IInvokeProvider))
            {
                return this;
            }

            return base.GetProviderCore(providerType);
        }

        protected override IReadOnlyList<AutomationPeer> GetChildrenCore()
        {
            // Children stay hidden by default so content inside the button is not announced as
            // separate elements.
            return _owner.ExposeAutomationChildren ? base.GetChildrenCore() : Array.Empty<AutomationPeer>();
        }

        protected override string GetClassNameCore()
        {
            return _owner.AccessibilityClassName;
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
            _owner.Focus(NavigationMethod.Pointer);
        }
    }
}
