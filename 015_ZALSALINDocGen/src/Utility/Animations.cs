using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZALSALIN.DocGen.Utility
{
    /// <summary>
    /// Page entry animations: the grid fades in while it slides into place from above or below.
    /// </summary>
    public static class Animations
    {
        public static void SlideDown(Grid grid) => Slide(grid, -30);

        public static void SlideUp(Grid grid) => Slide(grid, 30);

        private static void Slide(Grid grid, double from)
        {
            var transform = new TranslateTransform();
            grid.RenderTransform = transform;
            var duration = TimeSpan.FromMilliseconds(300);
            var ease = new QuadraticEase { EasingMode = EasingMode.EaseOut };
            transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(from, 0, duration) { EasingFunction = ease });
            grid.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, duration));
        }
    }
}
