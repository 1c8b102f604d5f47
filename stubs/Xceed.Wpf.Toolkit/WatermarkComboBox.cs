// Stand-in for Extended.Wpf.Toolkit's WatermarkComboBox (not served here): a ComboBox that draws its
// Watermark text over itself while nothing is selected or typed. Only what part 004's XAML uses.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkComboBox : ComboBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(WatermarkComboBox), new PropertyMetadata(null));

        public WatermarkComboBox()
        {
            Loaded += (s, e) => AdornerLayer.GetAdornerLayer(this)?.Add(new WatermarkAdorner(this));
            SelectionChanged += (s, e) => AdornerLayer.GetAdornerLayer(this)?.Update(this);
            AddHandler(TextBoxBase_TextChanged, new RoutedEventHandler((s, e) => AdornerLayer.GetAdornerLayer(this)?.Update(this)));
        }

        static readonly RoutedEvent TextBoxBase_TextChanged = System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent;

        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        sealed class WatermarkAdorner : Adorner
        {
            readonly WatermarkComboBox _box;

            public WatermarkAdorner(WatermarkComboBox box) : base(box)
            {
                _box = box;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                if (_box.Watermark == null || _box.SelectedItem != null || !string.IsNullOrEmpty(_box.Text))
                    return;
                var text = new FormattedText(_box.Watermark.ToString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface(_box.FontFamily, _box.FontStyle, _box.FontWeight, _box.FontStretch), _box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(_box).PixelsPerDip);
                drawingContext.DrawText(text, new Point(4, (_box.ActualHeight - text.Height) / 2));
            }
        }
    }
}
