/*
 * Page transitions: none, slide-and-fade in from the right, or slide-and-fade out to the left.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows {
    public enum PageAnimation {
        None,
        SlideAndFadeInFromRight,
        SlideAndFadeOutToLeft
    }
}
