using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Adds slide (Margin) and fade (Opacity) animations to a storyboard, for PageAnimations.
    /// </summary>
    public static class StoryboardHelpers
    {
        /// <summary>
        /// Slides in from offset to the right. keepMargin keeps the right margin, so the width does
        /// not change during the slide.
        /// </summary>
        public static void AddSlideFromRight(this Storyboard storyboard, float seconds, double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            AddSlide(storyboard, seconds, new Thickness(keepMargin ? offset : 0, 0, -offset, 0), new Thickness(0), decelerationRatio);
        }

        /// <summary>
        /// Slides out by offset to the left.
        /// </summary>
        public static void AddSlideToLeft(this Storyboard storyboard, float seconds, double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            AddSlide(storyboard, seconds, new Thickness(0), new Thickness(-offset, 0, keepMargin ? offset : 0, 0), decelerationRatio);
        }

        /// <summary>
        /// Fades in from transparent; from false starts at the current opacity.
        /// </summary>
        public static void AddFadeIn(this Storyboard storyboard, float seconds, bool from = false)
        {
            var animation = new DoubleAnimation { Duration = new Duration(TimeSpan.FromSeconds(seconds)), To = 1 };
            if (!from)
            {
                animation.From = 0;
            }
            Add(storyboard, animation, "Opacity");
        }

        /// <summary>
        /// Fades out to transparent.
        /// </summary>
        public static void AddFadeOut(this Storyboard storyboard, float seconds)
        {
            Add(storyboard, new DoubleAnimation { Duration = new Duration(TimeSpan.FromSeconds(seconds)), From = 1, To = 0 }, "Opacity");
        }

        private static void AddSlide(Storyboard storyboard, float seconds, Thickness from, Thickness to, float decelerationRatio)
        {
            var animation = new ThicknessAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = from,
                To = to,
                DecelerationRatio = decelerationRatio
            };
            Add(storyboard, animation, "Margin");
        }

        private static void Add(Storyboard storyboard, Timeline animation, string property)
        {
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            storyboard.Children.Add(animation);
        }
    }
}
