/*
 * xUnit tests that drive a shown MainForm through its controls, found by type and button text, and
 * check its layout, adding files through the open dialog, the preview and deleting. xUnit builds a
 * new instance for each test, so every test gets a fresh form and its own temporary directory, and
 * Dispose removes both. Pump runs the message loop after each action so the form's handlers finish
 * before the asserts. ClickAdd fills the modal dialog from a timer because PerformClick blocks
 * while the dialog is open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Lab09
{
    public class MainFormTests : IDisposable
    {
        readonly MainForm form = new MainForm();
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Button Add => form.Controls.OfType<Button>().Single(b => b.Text == "Add");
        Button Delete => form.Controls.OfType<Button>().Single(b => b.Text == "Delete");
        ListBox List => form.Controls.OfType<ListBox>().Single();
        PictureBox Preview => form.Controls.OfType<PictureBox>().Single();

        public MainFormTests() { form.Show(); Pump(); }

        public void Dispose() { form.Dispose(); Directory.Delete(dir, true); }

        static void Pump()
        {
            // This waits a fixed 300 ms rather than for any particular state.
            for (DateTime end = DateTime.Now.AddMilliseconds(300); DateTime.Now < end; ) Application.DoEvents();
        }

        string Image(string name, int size)
        {
            string path = Path.Combine(dir, name);
            // The sizes 10, 20 and 30 let tests tell which file the preview shows from its
            // Image.Size.
            using (Bitmap bmp = new Bitmap(size, size)) bmp.Save(path);
            return path;
        }

        /// <summary>
        /// This is a depth-first search that checks each control before its children and returns
        /// null when nothing matches.
        /// </summary>
        static Control Find(Control parent, Func<Control, bool> match) =>
            parent.Controls.Cast<Control>().Select(c => match(c) ? c : Find(c, match)).FirstOrDefault(c => c != null);

        // Clicks Add and answers Mono's file dialog with the given files, or cancels it.
        void ClickAdd(string button, params string[] files)
        {
            string title = null;
            // The timer ticks on the UI thread while the dialog's modal loop is pumping messages.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Any open form other than the main one counts as the dialog, so the tick does
                // nothing until the dialog appears.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (dlg == null) return;
                // The timer stops before the click so that no later tick acts on a closed dialog.
                timer.Stop();
                title = dlg.Text;
                // Each path is quoted and the paths are joined with spaces so the dialog can split
                // several names.
                Find(dlg, c => c is ComboBox box && box.DropDownStyle == ComboBoxStyle.DropDown).Text =
                    string.Join(" ", files.Select(f => "\"" + f + "\""));
                ((Button)Find(dlg, c => c is Button && c.Text == button)).PerformClick();
            };
            timer.Start();
            Add.PerformClick();
            timer.Dispose();
            Pump();
            // The title stays null if no tick ever found the dialog.
            Assert.Equal("Open image(s)", title);
        }

        void Select(params int[] indices)
        {
            // Clearing first makes the given indices the whole selection.
            List.ClearSelected();
            Pump();
            foreach (int i in indices) { List.SetSelected(i, true); Pump(); }
        }

        [Fact]
        public void StartsEmptyAndResizesListInHeightOnly()
        {
            Assert.Equal("Lab09", form.Text);
            Assert.Equal(new Size(480, 320), form.Size);
            Assert.False(Delete.Enabled);
            Assert.Same(Preview.ErrorImage, Preview.Image);
            Assert.True(List.Right < Preview.Left);
            Size list = List.Size, preview = Preview.Size;
            // The form grows 100 wide and 50 high, but the list grows only in height while the
            // preview grows in both.
            form.Size = new Size(580, 370);
            Assert.Equal(new Size(list.Width, list.Height + 50), List.Size);
            Assert.Equal(new Size(preview.Width + 100, preview.Height + 50), Preview.Size);
        }

        [Fact]
        public void AddAppendsEveryChosenFileAndCancelAddsNothing()
        {
            string a = Image("a.png", 10), b = Image("b.jpg", 20);
            ClickAdd("Open", a, b);
            ClickAdd("Open", b);
            ClickAdd("Cancel", a);
            // Order and duplicates are kept, and Cancel adds nothing.
            Assert.Equal(new[] { a, b, b }, List.Items.Cast<string>());
        }

        [Fact]
        public void SelectionPreviewsFirstSelectedAndEnablesDelete()
        {
            ClickAdd("Open", Image("a.png", 10), Image("b.jpg", 20), Image("c.gif", 30));
            Select(1);
            Assert.Equal(new Size(20, 20), Preview.Image.Size);
            Assert.True(Delete.Enabled);
            // The preview shows index 0, which is 10×10, even though index 2 was selected first.
            Select(2, 0);
            Assert.Equal(new Size(10, 10), Preview.Image.Size);
            Select();
            Assert.Same(Preview.ErrorImage, Preview.Image);
            Assert.False(Delete.Enabled);
        }

        [Fact]
        public void DeleteRemovesSelectedAndClearsPreview()
        {
            string a = Image("a.png", 10), b = Image("b.jpg", 20), c = Image("c.gif", 30);
            ClickAdd("Open", a, b, c);
            Select(2, 0);
            Delete.PerformClick();
            Pump();
            Assert.Equal(new[] { b }, List.Items.Cast<string>());
            Assert.False(Delete.Enabled);
            Assert.Same(Preview.ErrorImage, Preview.Image);
        }
    }
}
