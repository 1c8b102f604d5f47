using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed;

namespace ZALSALIN.DocGen.MVVM.Views
{
    /// <summary>
    /// Interaction logic for DocumentPreview.xaml
    /// </summary>
    public partial class DocumentPreview : UserControl
    {
        public DocumentPreview()
        {
            InitializeComponent();
            
            
        }

        /// <summary>
        /// Needed for the docViewer.FitToPage functionality
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void docViewer_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // This re-fits on every document change, so each newly loaded PDF opens scaled to show
            // one whole page.
            docViewer.FitToPage();
        }
    }
}
