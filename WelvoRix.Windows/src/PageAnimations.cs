using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelvoRix.Windows
{
    public static class PageAnimations
    {
        /// <summary>
        /// Brings the page in from right, while also fading in.
        /// </summary>
        /// <returns>Task to await.</returns>
        /// <param name="seconds">Amount of seconds the page should take to arive.</param>
        public static async Task SlideAndFadeInFromRightAsync(this Page page, float seconds)
        {
            // slide in from the right while also fading in
            Storyboard sb = new Storyboard();
            // The storyboard starts before the page is made visible, so the first visible frame is
            // already animated.
            StoryboardHelpers.AddSlideFromRight(sb, seconds, page.WindowWidth, 0.9f, true);
            StoryboardHelpers.AddFadeIn(sb, seconds, false);
            sb.Begin(page);

            // make the page visible
            page.Visibility = System.Windows.Visibility.Visible;

            // The wait only approximates the storyboard length: 0.3 seconds waits 300 ms, and
            // fractions of a millisecond are truncated.
            await Task.Delay((int)(seconds * 1000f));
        }

        /// <summary>
        /// Moves the page out left, while also fading out.
        /// </summary>
        /// <returns>Task to await.</returns>
        /// <param name="seconds">Amount of seconds the page should take to leave.</param>
        public static async Task SlideAndFadeOutToLeftAsync(this Page page, float seconds)
        {
            // Visibility is forced here too, so a hidden page still shows its exit animation.
            Storyboard sb = new Storyboard();
            StoryboardHelpers.AddSlideToLeft(sb, seconds, page.WindowWidth, 0.9f, true);
            StoryboardHelpers.AddFadeOut(sb, seconds);
            sb.Begin(page);

            // make the page visible
            page.Visibility = System.Windows.Visibility.Visible;

            await Task.Delay((int)(seconds * 1000f));
        }
    }
}
