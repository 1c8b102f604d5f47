using System.Windows.Forms;

// Own controls that the forms declare and no file holds. The forms set no member of their own on
// them, so each is its base control.

public class StyledLabel : Label { }

public class ThemedButton : Button { }

public class Notice : Label { }
