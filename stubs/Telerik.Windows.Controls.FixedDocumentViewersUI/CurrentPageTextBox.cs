// Stand-in for Telerik's fixed-document viewer UI (commercial, not to be had here): the page-number box.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.FixedDocumentViewersUI
{
    /// <summary>A text box for the current page number.</summary>
    public class CurrentPageTextBox : TextBox { }
}
