using System.Windows;

namespace ZALSALIN.DocGen.MVVM.Views
{
    /// <summary>
    /// The help panel in a window of its own (MainWindowViewModel.PopOutWindow).
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}
