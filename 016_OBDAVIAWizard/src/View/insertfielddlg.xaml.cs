/*
 * Lets the user pick one of the given field names from a combo box in a modal dialog and returns
 * it as a FIELD reference through a callback. Do shows the dialog and returns what the callback
 * captured.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for InsertFieldDlg.xaml
    /// </summary>
    public partial class InsertFieldDlg : Window
    {
        private InsertFieldDlg
        (
            Window          owner,
            IEnumerable<string>
                            fieldNames,
            Action<string>  onField
        )
        {
            InitializeComponent();

            this.Owner = owner;

            foreach (string name in fieldNames)
            {
                this.cmbNames.Items.Add(name);
            }

            // The first name is preselected, so OK has a value even if the user picks nothing.
            this.cmbNames.SelectedIndex = 0;

            this.OnField = onField;
        }

        private
        Action<string>
                    OnField
        {   get;
            set;
        }

        private
        void        OK_Click(object sender, RoutedEventArgs e)
        {
            var name = this.cmbNames.SelectedValue;

            // The result is FIELD followed by the name in double quotes; for example, Name gives
            // FIELD"Name".
            OnField(string.Format("FIELD\"{0}\"", name));

            this.DialogResult = true;
        }

        public static
        string      Do
        (
            Window      owner,
            IEnumerable<string>
                        fieldNames
        )
        {
            // res is returned unchanged, as "", when the dialog closes without OK.
            string res = "";

            (new InsertFieldDlg(owner, fieldNames, (field) => res = field)).ShowDialog();

            return res;
        }
    }
}
