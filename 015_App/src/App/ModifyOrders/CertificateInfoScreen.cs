/*
 * Shows a dialog that lists a certificate's details as label/value rows and copies the selected
 * value into a text box below the grid. The constructor first builds the fixed controls, then
 * fills the grid from the given details, then applies localized texts. That order means the panel
 * and text box exist before the grid is placed in them. The grid's "value" column name links the
 * grid builder to the click handler. The click handler is attached while the grid is filled and
 * detached when the form closes.
 */
using BasketPanel;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TradeSelectors;

namespace App.ModifyOrders
{
	[PanelName("CertificateInfoScreen")]
	public partial class CertificateInfoScreen : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, Globals.ILocalizableScreen
	{
		public CertificateInfoScreen(Globals.CertificateDetails data)
		{
			InitializeComponent();
			labelCaption.Font = Session.AppStyle.Get().Fonts().CaptionFont();
			base.Icon = Globals.Resources.GetIcon("resources.Panels.changePassword.ico");
			pictureBoxCertificate.Image = (System.Drawing.Image)Globals.Resources.GetImage("resources.main.certificate.png");
			// InitializeComponent must run before this call, because FillGrid writes to
			// textBoxInfo and adds the grid to panel.
			FillGrid(data);
			base.DrawThemeFooter = false;
			Localize();
		}

		/// <summary>
		/// The caption gets a trailing colon, while the window title uses the same string without
		/// one. Row labels are looked up only in FillGrid, so calling this again does not relabel
		/// the rows.
		/// </summary>
		public void Localize()
		{
			labelCaption.Text = Globals.Resources.GetString("screen.certificationInfo.certificateInformation") + ":";
			labelInfo.Text = Globals.Resources.GetString("screen.certificationInfo.notAuthorityCertificates");
			this.Text = Globals.Resources.GetString("screen.certificationInfo.certificateInformation");
		}

		/// <summary>
		/// Builds the grid in code rather than in InitializeComponent. If any step throws, the
		/// remaining steps are skipped and the grid may not be added to panel, but the form still
		/// opens.
		/// </summary>
		private void FillGrid(Globals.CertificateDetails data)
		{
			try
			{
				dataGrid = new StyledDataGrid();
				((ISupportInitialize)(dataGrid)).BeginInit();
				// DataGrid_CellClick reads cells through the column name "value", so renaming it
				// breaks the click handler.
				dataGrid.Columns.AddRange(new DataGridViewColumn[] {
						new KeyValueColumn("key", Globals.Resources.GetString("screen.certificationInfo.key"), ColumnAlignment.Left),
						new KeyValueColumn("value", Globals.Resources.GetString("screen.certificationInfo.value"), ColumnAlignment.Left)
					});
				dataGrid.RowHeadersVisible = false;
				dataGrid.Dock = DockStyle.Fill;
				dataGrid.BackgroundColor = Session.AppStyle.Get().Theme.Colors.TableBackcolor;
				dataGrid.BorderStyle = BorderStyle.FixedSingle;
				dataGrid.AllowUserToResizeRows = false;
				dataGrid.AllowUserToAddRows = false;
				dataGrid.AllowUserToDeleteRows = false;
				dataGrid.AllowUserToResizeColumns = false;
				dataGrid.RowTemplate.Height = 16;
				dataGrid.AutoSize = true;
				dataGrid.DefaultCellStyle.Font = Session.AppStyle.Get().Fonts().GridFont();
				dataGrid.DefaultCellStyle.SelectionBackColor = Session.AppStyle.Get().Theme.Colors.TableSelectionBackColor;
				dataGrid.DefaultCellStyle.SelectionForeColor = Session.AppStyle.Get().Theme.Colors.TableSelectionForeColor;
				dataGrid.DefaultCellStyle.BackColor = Session.AppStyle.Get().Theme.Colors.TableAlternativeBackgroundColor;
				dataGrid.DefaultCellStyle.ForeColor = Session.AppStyle.Get().Theme.Colors.TableForeColor;
				dataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
				dataGrid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
				dataGrid.ColumnHeadersDefaultCellStyle.BackColor = Session.AppStyle.Get().Theme.Colors.TableAlternativeBackgroundColor;
				dataGrid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
				dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
				// Row and column headers are both hidden, so only the nine label/value rows are
				// visible.
				dataGrid.ColumnHeadersVisible = false;
				dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
				dataGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
				dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
				// Together with ReadOnly, this lets users select whole rows but never edit a cell.
				dataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
				dataGrid.MultiSelect = false;
				dataGrid.ReadOnly = true;
				dataGrid.UseThemeColors = true;
				dataGrid.UseThemeFonts = true;
				dataGrid.ShowGridLines = false;
				// Each row pairs a localized label with the raw field, and the order of these
				// calls is the display order.
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.from"), data.From);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.to"), data.To);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.validDate"), data.ValidDate);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.expiryDate"), data.ExpiryDate);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.subject"), data.Subject);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.issuer"), data.Issuer);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.version"), data.Version);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.thumbprint"), data.Thumbprint);
				dataGrid.Rows.Add(Globals.Resources.GetString("screen.certificationInfo.serialNumber"), data.SerialNumber);
				dataGrid.CellClick += DataGrid_CellClick;
				// The text box shows the subject until a row is clicked.
				textBoxInfo.Text = data.Subject;
				((ISupportInitialize)(dataGrid)).EndInit();
				dataGrid.Dock = DockStyle.Fill;
				panel.Controls.Add(dataGrid);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the clicked row's value, so clicking the thumbprint row shows the thumbprint. The
		/// "{0}" format returns the string unchanged.
		/// </summary>
		private void DataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			textBoxInfo.Text = string.Format("{0}", dataGrid["value", e.RowIndex].Value.ToString());
		}

		private void CertificateInfoScreen_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Detaches the handler that FillGrid attached.
			dataGrid.CellClick -= DataGrid_CellClick;
		}

		protected override void Dispose(bool disposing)
		{
			// The components container is released only when disposing is true, and the base class
			// runs in both cases.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the fixed controls: the picture at (6,12) and the labels to its right at x=77.
		/// The grid panel starts at y=98 and is 177 px high, ending at 275. The text box starts at
		/// 281 and ends at 357, inside the 382 px client height. This method also attaches
		/// FormClosed.
		/// </summary>
		private void InitializeComponent()
		{
			pictureBoxCertificate = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
			labelInfo = new StyledLabel();
			textBoxInfo = new StyledTextBox();
			labelCaption = new StyledLabel();
			panel = new Panel();
			((ISupportInitialize)(pictureBoxCertificate)).BeginInit();
			SuspendLayout();
			pictureBoxCertificate.Location = new System.Drawing.Point(6, 12);
			pictureBoxCertificate.Name = "pictureBoxCertificate";
			pictureBoxCertificate.Size = new System.Drawing.Size(65, 65);
			pictureBoxCertificate.TabIndex = 2;
			pictureBoxCertificate.TabStop = false;
			labelInfo.AntiAlias = false;
			labelInfo.BorderStyle = BorderStyle.None;
			labelInfo.Location = new System.Drawing.Point(77, 31);
			labelInfo.Name = "labelInfo";
			labelInfo.PaddingBottom = 1;
			labelInfo.PaddingLeft = 3;
			labelInfo.PaddingRight = 1;
			labelInfo.Size = new System.Drawing.Size(298, 61);
			labelInfo.TabIndex = 4;
			labelInfo.Text = "Нет доверия к этому корневому сертификату центра сертификации, поскольку он не найден в хранилище доверенных корневых сертификатов центров сертификации.";
			labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labelInfo.WordWrap = true;
			textBoxInfo.AutoCompleteSource = AutoCompleteSource.None;
			textBoxInfo.BackColor = System.Drawing.Color.Transparent;
			textBoxInfo.Location = new System.Drawing.Point(1, 281);
			textBoxInfo.MaxLength = 32767;
			textBoxInfo.Multiline = true;
			textBoxInfo.Name = "myTextBoxInfo";
			textBoxInfo.PasswordChar = '\0';
			textBoxInfo.ReadOnly = false;
			textBoxInfo.ScrollBars = ScrollBars.Vertical;
			textBoxInfo.SelectionLength = 0;
			textBoxInfo.SelectionStart = 0;
			textBoxInfo.Size = new System.Drawing.Size(381, 76);
			textBoxInfo.TabIndex = 3;
			textBoxInfo.WordWrap = true;
			labelCaption.AntiAlias = false;
			labelCaption.BorderStyle = BorderStyle.None;
			labelCaption.Location = new System.Drawing.Point(77, 12);
			labelCaption.Name = "labelCaption";
			labelCaption.PaddingBottom = 1;
			labelCaption.PaddingLeft = 3;
			labelCaption.PaddingRight = 1;
			labelCaption.Size = new System.Drawing.Size(284, 23);
			labelCaption.TabIndex = 5;
			labelCaption.Text = "Certificate Information";
			labelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labelCaption.WordWrap = true;
			panel.Location = new System.Drawing.Point(1, 98);
			panel.Name = "panel";
			panel.Size = new System.Drawing.Size(381, 177);
			panel.TabIndex = 6;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			base.ClientSize = new System.Drawing.Size(387, 382);
			base.Controls.Add(panel);
			base.Controls.Add(labelCaption);
			base.Controls.Add(labelInfo);
			base.Controls.Add(textBoxInfo);
			base.Controls.Add(pictureBoxCertificate);
			this.DoubleBuffered = true;
			base.Name = "CertificateInfoScreen";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Certificate Information";
			base.TopMost = true;
			this.FormClosed += CertificateInfoScreen_FormClosed;
			((ISupportInitialize)(pictureBoxCertificate)).EndInit();
			base.ResumeLayout(false);
		}
	}
}
