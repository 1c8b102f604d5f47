using System.Windows;

namespace ZALSALIN.DocGen
{
    /// <summary>
    /// The main window: its view model (MainWindowViewModel) is made in MainWindow.xaml and runs
    /// the start-up.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
