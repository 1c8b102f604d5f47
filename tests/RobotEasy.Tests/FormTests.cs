using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormTests
{
    // Runs the body on its own STA thread, as the program's UI thread would be.
    private static void OnUiThread(Action body)
    {
        Exception failure = null;
        Thread thread = new Thread(() =>
        {
            try { body(); }
            catch (Exception e) { failure = e; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "UI thread hung");
        if (failure != null)
        {
            throw new Exception("UI thread failed", failure);
        }
    }

    // Calls act, and each time the message loop goes idle hands a form that act opened to onShown
    // (which must close it); returns the types of the forms seen.
    private static List<Type> WhileShowing(Action act, Action<Form> onShown)
    {
        List<Form> before = Application.OpenForms.Cast<Form>().ToList();
        List<Type> seen = new List<Type>();
        EventHandler idle = (sender, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !before.Contains(f));
            if (form != null)
            {
                before.Add(form);
                seen.Add(form.GetType());
                onShown(form);
            }
        };
        Application.Idle += idle;
        try { act(); }
        finally { Application.Idle -= idle; }
        return seen;
    }

    private static IEnumerable<FieldInfo> ComponentFields(Type type)
    {
        return type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
            .Where(f => typeof(Component).IsAssignableFrom(f.FieldType));
    }

    // Every control the form declares exists and sits on the form.
    private static void AssertControlsPlaced(Form form)
    {
        foreach (FieldInfo field in ComponentFields(form.GetType()))
        {
            object value = field.GetValue(form);
            Assert.True(value != null, form.GetType().Name + "." + field.Name + " was not created");
            if (value is Control control && !(control is ToolStripDropDown))
            {
                Assert.True(control.FindForm() == form, form.GetType().Name + "." + field.Name + " is not on the form");
            }
        }
    }

    public static IEnumerable<object[]> Forms()
    {
        return typeof(LauncherForm).Assembly.GetTypes()
            .Where(t => typeof(Form).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => new object[] { t.Name });
    }

    [Fact]
    public void StartRunsTheLauncherWithItsControls()
    {
        OnUiThread(() =>
        {
            List<Type> seen = WhileShowing(Program.Main, form =>
            {
                AssertControlsPlaced(form);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                form.Close();
            });
            Assert.Equal(new[] { typeof(LauncherForm) }, seen);
        });
    }

    [Theory]
    [MemberData(nameof(Forms))]
    public void EveryFormOpensAndCloses(string name)
    {
        OnUiThread(() =>
        {
            Form form = (Form)Activator.CreateInstance(typeof(LauncherForm).Assembly.GetType(name), true);
            AssertControlsPlaced(form);
            form.Show();
            Application.DoEvents();
            Assert.True(form.Visible);
            form.Close();
            Application.DoEvents();
            Assert.True(form.IsDisposed);
        });
    }

    [Fact]
    public void LauncherButtonsMinimiseOpenSettingsAndAboutAndClose()
    {
        OnUiThread(() =>
        {
            LauncherForm launcher = new LauncherForm();
            launcher.Show();
            Application.DoEvents();
            Button Find(string text) => All(launcher).OfType<Button>().First(b => b.Text == text);

            List<Type> opened = WhileShowing(() =>
            {
                Find("Settings").PerformClick();
                Find("About").PerformClick();
            }, form => form.Close());
            Assert.Equal(new[] { typeof(SettingsForm), typeof(AboutForm) }, opened);
            Assert.Single(Application.OpenForms.OfType<Form>(), f => f == launcher);

            Find("X").PerformClick();
            Application.DoEvents();
            Assert.True(launcher.IsDisposed);

            // With no window manager under Xvfb a shown window is never iconified, so minimise an
            // unshown launcher, whose state is its own (an unshown button takes no PerformClick).
            using (LauncherForm hidden = new LauncherForm())
            {
                Button minimize = All(hidden).OfType<Button>().First(b => b.Text == "_");
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(minimize, new object[] { EventArgs.Empty });
                Assert.Equal(FormWindowState.Minimized, hidden.WindowState);
            }
        });
    }

    private static IEnumerable<Control> All(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control grandchild in All(child))
            {
                yield return grandchild;
            }
        }
    }

    [Fact]
    public void BankChooserOffersEachRealBankAndReturnsTheCheckedOne()
    {
        OnUiThread(() =>
        {
            using (SettingsForm form = new SettingsForm())
            {
                List<RadioButton> radios = All(form).OfType<RadioButton>().ToList();
                Assert.Equal(Enumerable.Range(1, 8).Select(i => (PaperBank)i), radios.Select(r => (PaperBank)r.Tag));
                radios[1].Checked = true;
                Assert.Equal(PaperBank.PAPER_BANK_GESP, form.Bank);
            }
        });
    }

    [Fact]
    public void BankChosenInSettingsIsKeptInAppStateOnOkOnly()
    {
        OnUiThread(() =>
        {
            using (LauncherForm launcher = new LauncherForm())
            {
                launcher.Show();
                Application.DoEvents();
                Button settings = All(launcher).OfType<Button>().First(b => b.Text == "Settings");
                void ChooseYclAnd(string button) => WhileShowing(settings.PerformClick, form =>
                {
                    All(form).OfType<RadioButton>().First(r => r.Text == "YCL").Checked = true;
                    All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
                });
                AppState.CurrentBank = PaperBank.PAPER_BANK_NONE;
                ChooseYclAnd("Cancel");
                Assert.Equal(PaperBank.PAPER_BANK_NONE, AppState.CurrentBank);
                ChooseYclAnd("OK");
                Assert.Equal(PaperBank.PAPER_BANK_YCL, AppState.CurrentBank);
            }
        });
    }
}
