/*
 * Code-behind for the sending page's record-range and delay boxes. PreviewTextInput handlers
 * reject keystrokes that would leave a box holding something other than an unsigned integer, and
 * for the range boxes they also reject 0 or values above RecCountTotal. TextChanged handlers then
 * check the whole range RecFirst ≤ RecLast ≤ RecCountTotal, show or hide tbInvalidRange, and write
 * RecCountOK and any accepted bound back to Results.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBDAVIAWizard.ViewModel;
using SPage = OBDAVIAWizard.ViewModel.SendingPage;

namespace OBDAVIAWizard.View
{
/// <summary>
/// Interaction logic for SendingPage.xaml
/// </summary>
public partial class SendingPage: UserControl
{
public SendingPage(): base()
{
InitializeComponent();
}
/// <summary>
/// Builds the text the box would hold after this keystroke: the part before the selection, the
/// typed text, then the part after it. For example, "125" with "2" selected and "7" typed gives
/// "175". Fails on text that is not a uint, such as "-" or anything above 4294967295.
/// </summary>
private static bool GetResultNum(TextBox txtBox, TextCompositionEventArgs e, out uint num)
{
var txt = txtBox.Text;
int len = txt.Length;
int start = txtBox.SelectionStart,
stop = start + txtBox.SelectionLength,
newLen = len + e.Text.Length - (stop - start);
string newTxt = new StringBuilder(newLen).
Append(txt, 0, start).
Append(e.Text).
Append(txt, stop, len - stop).
ToString();
return uint.TryParse(newTxt, out num);
}
private void RecFirst_PreviewTextInput(object sender, TextCompositionEventArgs e)
{
var txtBox = sender as TextBox;
uint num;
// Setting Handled to true swallows the keystroke, so text that is not a number never reaches the
// box.
if ((e.Handled = !GetResultNum(txtBox, e, out num)))
return;
var model = txtBox.DataContext as SPage;
// Ordering against RecLast is not checked here; RecFirst_TextChanged does that.
e.Handled = (0 == num || model.Results.RecCountTotal < num);
}
private void RecLast_PreviewTextInput(object sender, TextCompositionEventArgs e)
{
var txtBox = sender as TextBox;
uint num;
if ((e.Handled = !GetResultNum(txtBox, e, out num)))
return;
var model = txtBox.DataContext as SPage;
e.Handled = (0 == num || model.Results.RecCountTotal < num);
}
private void SendDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
{
uint num;
// Only the typed characters are parsed, not the resulting text, so any digit passes whatever the
// final value.
e.Handled = !uint.TryParse(e.Text, out num);
}
private void PreventCutPaste(object sender, CanExecuteRoutedEventArgs e)
{
// Marking Paste unavailable and handled keeps pasted text from bypassing the PreviewTextInput
// filters.
if (e.Command == ApplicationCommands.Paste)
{
e.CanExecute = false;
e.Handled = true;
}
}
private void RecFirst_TextChanged(object sender, TextChangedEventArgs e)
{
var txtBox = sender as TextBox;
// There is nothing to validate against until a view model is attached.
if (null == txtBox.DataContext) return;
var model = txtBox.DataContext as SPage;
uint num;
var hasNum = uint.TryParse(txtBox.Text, out num);
// With RecCountTotal 100 and RecLast 50, "20" passes but "60" fails because it exceeds RecLast.
var isOK =
hasNum &&
0 < num && num <= model.Results.RecLast &&
model.Results.RecLast <= model.Results.RecCountTotal;
tbInvalidRange.Visibility = isOK ? Visibility.Collapsed : Visibility.Visible;
model.Results.RecCountOK = isOK;
// Invalid text leaves the previous RecFirst in the model, and only RecCountOK reports the failure.
// Both boxes share this flag, so the last edited box decides it.
if (isOK) model.Results.RecFirst = num;
}
private void RecLast_TextChanged(object sender, TextChangedEventArgs e)
{
var txtBox = sender as TextBox;
if (null == txtBox.DataContext) return;
var model = txtBox.DataContext as SPage;
uint num;
var hasNum = uint.TryParse(txtBox.Text, out num);
var isOK =
hasNum &&
0 < model.Results.RecFirst && model.Results.RecFirst <= num &&
num <= model.Results.RecCountTotal;
tbInvalidRange.Visibility = isOK ? Visibility.Collapsed : Visibility.Visible;
model.Results.RecCountOK = isOK;
if (isOK) model.Results.RecLast = num;
}
}
}
