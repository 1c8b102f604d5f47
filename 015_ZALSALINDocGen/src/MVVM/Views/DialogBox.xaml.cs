using System.Windows.Controls;

namespace ZALSALIN.DocGen.MVVM.Views
{
    /// <summary>
    /// Interaction logic for DialogBox.xaml
    /// </summary>
    public partial class DialogBox : UserControl
    {
        public DialogBox()
        {
            // This loads the XAML, which holds only an empty grid.
            InitializeComponent();
        }
    }
}
