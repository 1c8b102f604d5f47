using System.Windows;

namespace ZALSALIN.DocGen.MVVM.Views
{
    /// <summary>
    /// The document preview in a window of its own (CreateViewModel.PopOutPreviewWindow).
    /// </summary>
    public partial class DocumentPreviewWindow : Window
    {
        public DocumentPreviewWindow()
        {
            InitializeComponent();
        }
    }
}
