using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using SPListDb;
using Xunit;

namespace SPListDb.Tests
{
    // The jobs open modal dialogs: a timer on the test thread plays the user, one step after another.
    public class ListDataSaverTests
    {
        const string Site = "http://localhost/sites/sales";

        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static TForm Shown<TForm>() where TForm : Form
        {
            return Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
        }

        static void Drive(Action job, params Func<bool>[] steps)
        {
            int step = 0, ticks = 0;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    if (step < steps.Length && steps[step]())
                        step++;
                    else if (++ticks > 150)
                        foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                            form.Close();
                };
                timer.Start();
                job();
            }
            Assert.True(step == steps.Length, "the dialogs stopped at step " + step);
        }

        // Types a password into the connect dialog and presses Connect.
        static bool Connect()
        {
            var dlg = Shown<SPConnectDlg>();
            if (dlg == null || Shown<SPPleaseWaitDlg>() != null)
                return false;
            var password = Get<TextBox>(dlg, "Password");
            password.Text = "";
            password.Text = "secret";
            Get<Button>(dlg, "Connect").PerformClick();
            return true;
        }

        // Presses OK in the lists dialog once the checked list's preview has been loaded.
        static bool ConfirmList()
        {
            var dlg = Shown<SPListsDlg>();
            if (dlg == null || Shown<SPPleaseWaitDlg>() != null || Get<ListView>(dlg, "Lists").CheckedItems.Count == 0
                || ((Tuple<Microsoft.SharePoint.Client.List, DataTable>)Get<ListView>(dlg, "Lists").CheckedItems[0].Tag).Item2 == null)
                return false;
            Get<Button>(dlg, "OK").PerformClick();
            return true;
        }

        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "spdb-" + Guid.NewGuid() + "." + ext);
        }

        [Fact]
        public void SavesListPickedInDialogToXlsx()
        {
            string path = TempFile("xlsx"), url = Site, user = "anna", list = "";
            bool saved = false;
            Drive(() => saved = new ListDataSaver().SaveFromListToFile("en-US", DataSourceFormat.Xlsx, ref path, ref url, ref user, ref list),
                Connect,
                () =>
                {
                    var dlg = Shown<SPListsDlg>();
                    if (dlg == null)
                        return false;
                    // The hidden list is not offered.
                    Assert.Equal(new[] { "Customers", "Events" }, Get<ListView>(dlg, "Lists").Items.Cast<ListViewItem>().Select(i => i.Text));
                    Get<ListView>(dlg, "Lists").Items.Find("Customers", false)[0].Checked = true;
                    return true;
                },
                () =>
                {
                    // Unchecking the only checked list leaves nothing for OK to take.
                    var dlg = Shown<SPListsDlg>();
                    if (Shown<SPPleaseWaitDlg>() != null)
                        return false;
                    Get<ListView>(dlg, "Lists").Items.Find("Customers", false)[0].Checked = false;
                    Assert.False(Get<Button>(dlg, "OK").Enabled);
                    Get<ListView>(dlg, "Lists").Items.Find("Events", false)[0].Checked = true;
                    return true;
                },
                ConfirmList);

            Assert.True(saved);
            Assert.Equal("Events", list);
            using (var book = new XLWorkbook(path))
            {
                var sheet = book.Worksheet("Events");
                Assert.Equal(new[] { "Event", "Date", "Place" }, sheet.Row(1).Cells(1, 3).Select(c => c.GetString()));
                Assert.Equal("Partner day", sheet.Cell(3, 1).GetString());
                Assert.Equal("Room 12", sheet.Cell(3, 3).GetString());
                Assert.Equal(3, sheet.LastRowUsed().RowNumber());
            }
            File.Delete(path);
        }

        const string CustomersCsv =
            "\"Company\";\"Contact\";\"E-mail\";\"City\"\r\n" +
            "\"Northwind Traders\";\"Anna Berg\";\"anna@northwind.example\";\"Berlin\"\r\n" +
            "\"Contoso \"\"Retail\"\"\";\"Luis Ortega\";\"luis@contoso.example\";\"Madrid\"\r\n" +
            "\"Fabrikam\";\"Mei Chen\";\"mei@fabrikam.example\";\"\"\r\n";

        [Fact]
        public void SavesGivenListToCsv()
        {
            string path = TempFile("csv"), url = Site, user = "anna", list = "Customers";
            bool saved = false;
            Drive(() => saved = new ListDataSaver().SaveFromListToFile("en-US", DataSourceFormat.Csv, ref path, ref url, ref user, ref list),
                Connect, ConfirmList);

            Assert.True(saved);
            Assert.Equal(CustomersCsv, File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void UpdatesExistingCache()
        {
            var path = TempFile("csv");
            File.WriteAllText(path, "\"Company\"\r\n\"Old\"\r\n");
            bool updated = false;
            Drive(() => updated = new ListDataSaver().UpdateFileFromList("en-US", DataSourceFormat.Csv, path, Site, "anna", "Customers"),
                Connect);

            Assert.True(updated);
            Assert.Equal(CustomersCsv, File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void ReportsUnknownSiteAndList()
        {
            var saver = new ListDataSaver();
            var errors = DetailReportSaverTests.CatchErrors(saver);
            Func<bool> cancelAfterError = () =>
            {
                var dlg = Shown<SPConnectDlg>();
                lock (errors)
                    if (dlg == null || errors.Count == 0 || Shown<SPPleaseWaitDlg>() != null)
                        return false;
                dlg.Close();
                return true;
            };

            string path = TempFile("xlsx"), url = "http://localhost/sites/none", user = "anna", list = "";
            var given = path;
            bool saved = true;
            Drive(() => saved = saver.SaveFromListToFile("en-US", DataSourceFormat.Xlsx, ref path, ref url, ref user, ref list),
                Connect, cancelAfterError);
            Assert.False(saved);
            Assert.Equal(given, path);
            Assert.Equal(new[] { "The remote server returned an error: (404) Not Found." }, errors);

            errors.Clear();
            bool updated = true;
            Drive(() => updated = saver.UpdateFileFromList("en-US", DataSourceFormat.Csv, path, Site, "anna", "Orders"),
                Connect, cancelAfterError);
            Assert.False(updated);
            Assert.Equal(new[] { "List 'Orders' does not exist at site with URL '" + Site + "'." }, errors);
            Assert.False(File.Exists(path));
        }
    }
}
