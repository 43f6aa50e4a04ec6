/*
 * Keeps a list of image file paths that the user picks and previews the selected one. Main runs
 * the message loop on MainForm, whose constructor builds every control in code and places each one
 * relative to those built before it. Add appends paths from a multi-select file dialog. Selecting
 * an entry loads its path into the picture box and enables Delete, which removes all selected
 * entries. With nothing selected, the preview shows the picture box's error image and Delete is
 * disabled.
 */
using System;
using System.Windows.Forms;

namespace Lab09
{
    static class Program
    {
        /// <summary>
        /// WinForms dialogs such as OpenFileDialog need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    class MainForm : Form
    {
        private PictureBox pictureBox;
        private ListBox listBox;
        private Button delBtn;
        public MainForm()
        {
            Text = "Lab09";
            Width = 480;
            Height = 320;

            Button addBtn = new Button();
            addBtn.Top = 10;
            addBtn.Left = 10;
            addBtn.Text = "Add";
            addBtn.Parent = this;
            addBtn.Click += new EventHandler(addBtn_Click);
            
            delBtn = new Button();
            delBtn.Top = 10;
            delBtn.Left = addBtn.Right + 10;
            delBtn.Text = "Delete";
            delBtn.Enabled = false;
            delBtn.Click += new EventHandler(delBtn_Click);
            delBtn.Parent = this;
            
            pictureBox = new PictureBox();
            pictureBox.Left = 300;
            pictureBox.Top = 10;
            // Anchored on all sides, the preview fills the area from x=300 to 10 px short of the
            // right and bottom edges, and it grows with the form.
            pictureBox.Width = ClientRectangle.Width - pictureBox.Left - 10;
            pictureBox.Height = ClientRectangle.Height - pictureBox.Top - 10;
            pictureBox.BorderStyle = BorderStyle.FixedSingle;
            pictureBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.Image = pictureBox.ErrorImage;
            pictureBox.Parent = this;

            listBox = new ListBox();
            listBox.Left = 10;
            listBox.Top = delBtn.Bottom + 10;
            // The list fills the gap left of the preview, 300 - 10 - 10 = 280 px wide, and stays
            // that width because it has no Right anchor.
            listBox.Width = pictureBox.Left - listBox.Left - 10;
            listBox.Height = ClientRectangle.Height - listBox.Top - 10;
            listBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            listBox.SelectionMode = SelectionMode.MultiExtended;
            // Without this, the height would snap to whole rows and leave a gap at the bottom.
            listBox.IntegralHeight = false;
            listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
            listBox.Parent = this;
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, as after ClearSelected in
            // delBtn_Click.
            if (listBox.SelectedIndex < 0)
            {
                delBtn.Enabled = false;
                pictureBox.Image = pictureBox.ErrorImage;
                return;
            }
            delBtn.Enabled = true;

            pictureBox.ImageLocation = listBox.SelectedItem.ToString();
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open image(s)";
            dlg.Multiselect = true;
            dlg.Filter = "Images|*.jpg;*.jpeg;*.png;*.gif;*.bmp|All Files (*.*)|*.*";

            // A cancelled dialog leaves the list unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                foreach (string fileName in dlg.FileNames)
                {
                    // Paths are not checked for duplicates, so the same file can appear twice.
                    listBox.Items.Add(fileName);
                }
            }
        }

        private void delBtn_Click(object sender, EventArgs e)
        {
            // Clears the selection once first, so the preview is reset with nothing selected, then walks
            // the copied indices from last to first, so removing an entry never shifts the
            // position of a selected entry still to be removed.
            int[] selected = new int[listBox.SelectedIndices.Count];
            // The indices are copied first because ClearSelected empties SelectedIndices.
            listBox.SelectedIndices.CopyTo(selected, 0);
            listBox.ClearSelected();
            // For example, with {1, 3} selected, index 3 is removed first and then index 1.
            for(int i = selected.Length-1; i >= 0; i--)
            {
                listBox.Items.RemoveAt(selected[i]);
            }
        }
    }
}
