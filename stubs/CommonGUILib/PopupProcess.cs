// Stand-in for DSS.CommonGUILib.PopupProcess (outside code: the maker's common GUI library). A small
// borderless "please wait" window with an animation picture and a message, as MTMainForm uses it while
// it waits for downloads to end on exit. Only the members the callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DSS.CommonGUILib
{
    /// <summary>A borderless window that shows a picture and a message while something runs.</summary>
    public class PopupProcess : Form
    {
        private readonly PictureBox _picture = new PictureBox();
        private readonly Label _message = new Label();

        public PopupProcess()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(320, 64);
            _picture.Location = new Point(12, 16);
            _picture.Size = new Size(32, 32);
            _picture.SizeMode = PictureBoxSizeMode.CenterImage;
            _message.Location = new Point(56, 8);
            _message.Size = new Size(252, 48);
            _message.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(_picture);
            Controls.Add(_message);
        }

        /// <summary>The message shown beside the picture.</summary>
        public string ProcessMessage
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        /// <summary>The (animated) picture.</summary>
        public Image PictureBoxImage
        {
            get { return _picture.Image; }
            set { _picture.Image = value; }
        }

        /// <summary>Places the window at the centre of the owner form.</summary>
        public void SetLocationCenter(Form owner)
        {
            Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
        }
    }
}
