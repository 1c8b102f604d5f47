using System.Windows;

namespace ZALSALIN.DocGen
{
    /// <summary>
    /// The program: App.xaml opens MainWindow and holds the shared resources (template icons,
    /// help panel).
    /// </summary>
    public partial class App : Application
    {
    }
}
