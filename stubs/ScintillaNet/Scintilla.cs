// Stand-in for the ScintillaNet 2.x editor control (native SciLexer), which no package here serves.
// 013's EditorForm and ProgrammingForm place it as a text box and call none of its own members, so a
// RichTextBox does the work.
using System.Windows.Forms;

namespace ScintillaNet
{
    public class Scintilla : RichTextBox
    {
    }
}
