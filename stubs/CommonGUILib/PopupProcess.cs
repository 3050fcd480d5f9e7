// Stand-in for DSS.CommonGUILib.PopupProcess (outside code, the maker's GUI library): a small borderless
// window with a picture and a message that a program shows while it is busy (006's MTMainForm shows it
// while it waits for its threads to end). Written from its callers: SetLocationCenter, ProcessMessage,
// PictureBoxImage.
using System.Drawing;
using System.Windows.Forms;

namespace DSS.CommonGUILib
{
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

        /// <summary>The (animated) picture shown at the left.</summary>
        public Image PictureBoxImage
        {
            get { return _picture.Image; }
            set { _picture.Image = value; }
        }

        /// <summary>Places the popup at the centre of the given window.</summary>
        public void SetLocationCenter(Form owner)
        {
            Rectangle r = owner.Bounds;
            Location = new Point(r.Left + (r.Width - Width) / 2, r.Top + (r.Height - Height) / 2);
        }
    }
}
