/*
 * A cell with an information label above a button. Pressing the button raises ChangeRequested with
 * the button's event arguments, and SetText replaces the label text.
 */
using System;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using __nea952cebd9d84b68f296905b;

namespace OrderEntry2
{
    [ScreenName("TextPlusButtonBox")]
    public partial class TextButtonBox : UserControl, CellBase
    {
        #region CellBase members

        public string Guid { get { return dragDropGuid; } }

        #endregion

        private string dragDropGuid;

        public TextButtonBox()
        {
            dragDropGuid = GuidFactory.NewGuid();
            InitializeComponent();
        }

        public event EventHandler ChangeRequested;

        /// <summary>
        /// Null or empty text is ignored, so the label keeps its previous text, which at first is
        /// the designer's default.
        /// </summary>
        public void SetText(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return;
            InfoLabel.Text = Text;
        }

        private void InfoButton_Click(object sender, EventArgs e)
        {
            if (ChangeRequested != null) ChangeRequested(this, e);
        }

        private void InfoLabel_Click(object sender, EventArgs e)
        {

        }
    }
}
