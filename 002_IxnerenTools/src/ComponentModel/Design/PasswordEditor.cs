using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Modálny formulár na zmenu hesla v PasswordValue: staré heslo (ak RequireOldPassword),
	/// nové heslo dvakrát; uloží CryptPassword(nové).
	/// </summary>
	public class PasswordEditor : Form
	{
		private PasswordValue passwordValue;
		private TextBox txtOld = new TextBox { Name = "txtOld", Location = new Point(120, 10), Size = new Size(160, 20), UseSystemPasswordChar = true };
		private TextBox txtNew = new TextBox { Name = "txtNew", Location = new Point(120, 40), Size = new Size(160, 20), UseSystemPasswordChar = true };
		private TextBox txtConfirm = new TextBox { Name = "txtConfirm", Location = new Point(120, 70), Size = new Size(160, 20), UseSystemPasswordChar = true };
		private Label lblError = new Label { Name = "lblError", Location = new Point(10, 98), Size = new Size(270, 18), ForeColor = Color.Red };
		private Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(124, 122), Size = new Size(75, 25) };
		private Button btnCancel = new Button { Name = "btnCancel", Text = "Zrušiť", Location = new Point(205, 122), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };

		public PasswordEditor(PasswordValue passwordValue)
		{
			this.passwordValue = passwordValue;
			Text = "Zmena hesla";
			ClientSize = new Size(290, 155);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			txtOld.Enabled = passwordValue.RequireOldPassword;
			Controls.AddRange(new Control[] {
				new Label { Text = "Staré heslo:", Location = new Point(10, 13), AutoSize = true }, txtOld,
				new Label { Text = "Nové heslo:", Location = new Point(10, 43), AutoSize = true }, txtNew,
				new Label { Text = "Potvrdenie:", Location = new Point(10, 73), AutoSize = true }, txtConfirm,
				lblError, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			btnOK.Click += new EventHandler(btnOK_Click);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (passwordValue.RequireOldPassword && !passwordValue.VerifiPassword(txtOld.Text))
				lblError.Text = "Staré heslo nie je správne.";
			else if (txtNew.Text != txtConfirm.Text)
				lblError.Text = "Nové heslo a potvrdenie sa nezhodujú.";
			else
			{
				passwordValue.Password = passwordValue.CryptPassword(txtNew.Text);
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
