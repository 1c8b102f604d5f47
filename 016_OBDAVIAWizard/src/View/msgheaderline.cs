/*
 * A labelled line control: a title whose width and weight can be set, beside a text box. While the
 * text is empty and the box is unfocused, a hint takes the text box's place. Its look is driven by
 * dependency properties that XAML can set or bind; TitleWidth defaults to 70 pixels and HasButton
 * to true. The focus handlers and the load handler all route through SetHintIf, which swaps
 * visibility between the text box and the hint element.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for MsgHeaderLine.xaml
    /// </summary>
    public partial class MsgHeaderLine : UserControl
    {
        /// <summary>
        /// This fixed 70-pixel width is the default metadata value for TitleWidth.
        /// </summary>
        public readonly static GridLength
                    TitleWidthDefault
                    = new GridLength(70.0, GridUnitType.Pixel);

        /// <summary>
        /// Title is registered without metadata, like Text, Hint, Tip and Extension, so each of
        /// these string properties is null until set.
        /// </summary>
        public readonly static DependencyProperty
                    TitleProperty
                    = DependencyProperty.Register(
                                            "Title",
                                            typeof(string),
                                            typeof(MsgHeaderLine));

        public readonly static DependencyProperty
                    TextProperty
                    = DependencyProperty.Register(
                                            "Text",
                                            typeof(string),
                                            typeof(MsgHeaderLine));

        /// <summary>
        /// No metadata is given, so TitleWeight holds FontWeight's default value until something
        /// sets it.
        /// </summary>
        public readonly static DependencyProperty
                    TitleWeightProperty
                    = DependencyProperty.Register(
                                            "TitleWeight",
                                            typeof(FontWeight),
                                            typeof(MsgHeaderLine));

        public readonly static DependencyProperty
                    TitleWidthProperty
                    = DependencyProperty.Register(
                                            "TitleWidth",
                                            typeof(GridLength),
                                            typeof(MsgHeaderLine),
                                            new PropertyMetadata(TitleWidthDefault));

        public readonly static DependencyProperty
                    HintProperty
                    = DependencyProperty.Register(
                                            "Hint",
                                            typeof(string),
                                            typeof(MsgHeaderLine));

        public readonly static DependencyProperty
                    TipProperty
                    = DependencyProperty.Register(
                                            "Tip",
                                            typeof(string),
                                            typeof(MsgHeaderLine));

        /// <summary>
        /// HasButton defaults to true, so ButtonMargin includes its 6-pixel left gap unless
        /// HasButton is set to false.
        /// </summary>
        public readonly static DependencyProperty
                    HasButtonProperty
                    = DependencyProperty.Register(
                                            "HasButton",
                                            typeof(bool),
                                            typeof(MsgHeaderLine),
                                            new PropertyMetadata(true));

        public readonly static DependencyProperty
                    ExtensionProperty
                    = DependencyProperty.Register(
                                            "Extension",
                                            typeof(string),
                                            typeof(MsgHeaderLine));

        public
        MsgHeaderLine() : base()
        {
            InitializeComponent();
        }

        public string
                    Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string
                    Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public FontWeight
                    TitleWeight
        {
            get { return (FontWeight)GetValue(TitleWeightProperty); }
            set { SetValue(TitleWeightProperty, value); }
        }

        public GridLength
                    TitleWidth
        {
            get { return (GridLength)GetValue(TitleWidthProperty); }
            set { SetValue(TitleWidthProperty, value); }
        }

        public string
                    Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        private string
                    HintLine
        {   get;
            set;
        }

        public string
                    Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }

        public bool
                    HasButton
        {
            get { return (bool)GetValue(HasButtonProperty); }
            set { SetValue(HasButtonProperty, value); }
        }

        public string
                    Extension
        {
            get { return (string)GetValue(ExtensionProperty); }
            set { SetValue(ExtensionProperty, value); }
        }

        /// <summary>
        /// The margin is computed from HasButton on every read, not stored. When HasButton is true
        /// it is 6 pixels on the left and 3 on top and bottom; otherwise only the 3-pixel top and
        /// bottom margins remain.
        /// </summary>
        public Thickness
                    ButtonMargin
        {
            get
            {
                return HasButton ?
                    new Thickness(6.0, 3.0, 0.0, 3.0) :
                    new Thickness(0.0, 3.0, 0.0, 3.0);
            }
        }

        /// <summary>
        /// With true, the hint is shown only while txt is empty, and nothing changes otherwise.
        /// With false, txt is always shown and focused and the hint is hidden.
        /// </summary>
        private void    SetHintIf(bool showOrClear, string text = "")
        {
            if (showOrClear)
            {
                // Show hint when lost focus, only if there is no text

                if (false == String.IsNullOrEmpty(this.txt.Text))
                {
                    // Non-empty text keeps the text box visible, so typed content is never
                    // replaced by the hint.
                    return;
                }

                // If text empty, hide text box and show hint:

                this.txt.Visibility     = Visibility.Collapsed;
                this.hint.Visibility    = Visibility.Visible;
            }
            else
            {
                // Never show hint when got focus

                this.txt.Visibility     = Visibility.Visible;
                // Focus moves into txt on every call with false, including the load path when text
                // already exists.
                this.txt.Focus();

                // Hide hint:

                this.hint.Visibility    = Visibility.Collapsed;
            }
        }

        private void    Text_LostFocus(object sender, RoutedEventArgs e)
        {
            SetHintIf(true);
        }

        private void    Text_GotFocus(object sender, RoutedEventArgs e)
        {
            SetHintIf(false);
        }

        private void    Text_Loaded(object sender, RoutedEventArgs e)
        {
            HintLine = this.Hint;
            // Empty text swaps the hint in at load. Text already present takes the false branch,
            // which also gives txt keyboard focus.
            SetHintIf(string.IsNullOrEmpty(this.txt.Text), this.txt.Text);
        }
    }
}
