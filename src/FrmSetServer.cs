/*
 * Shows a fixed-size dialog that loads the server, database, user and stored password from the
 * config store, decrypting the password with DES. On OK it writes all four back, trimming the
 * first three and encrypting the password as typed, then closes with an OK result.
 */
using System;
using System.Windows.Forms;

namespace dbhelp
{
    /// <summary>
    /// 设置数据库服务器,写入config.xml
    /// </summary>
    public class FrmSetServer : Form
    {
        private TextBox txtServer = new TextBox();
        private TextBox txtDbName = new TextBox();
        private TextBox txtUid = new TextBox();
        private TextBox txtPwd = new TextBox();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public FrmSetServer()
        {
            InitializeComponent();
            txtServer.Text = xmlTools.getConfigValue("BY_SERVER");
            txtDbName.Text = xmlTools.getConfigValue("BY_DBNAME");
            txtUid.Text = xmlTools.getConfigValue("BY_UID");
            // The password is kept encrypted in the config store, so it is decrypted here for
            // editing and encrypted again in btnOK_Click, both with the one-argument DES
            // overloads.
            txtPwd.Text = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
        }

        private void InitializeComponent()
        {
            this.Text = "服务器设置";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(300, 170);
            addRow("服务器", txtServer, "txtServer", 0);
            addRow("数据库", txtDbName, "txtDbName", 1);
            addRow("用户名", txtUid, "txtUid", 2);
            addRow("密码", txtPwd, "txtPwd", 3);
            txtPwd.PasswordChar = '*';
            btnOK.Name = "btnOK";
            btnOK.Text = "确定";
            btnOK.SetBounds(110, 130, 80, 26);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "取消";
            btnCancel.SetBounds(200, 130, 80, 26);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        /// <summary>
        /// Rows sit 28 pixels apart, each box 3 pixels above its label, so row 3 puts the label at
        /// 99 and the box at 96, ending at 118, above the buttons at 130.
        /// </summary>
        private void addRow(string title, TextBox box, string name, int row)
        {
            Label lbl = new Label();
            lbl.Text = title;
            lbl.SetBounds(12, 15 + row * 28, 70, 20);
            box.Name = name;
            box.SetBounds(90, 12 + row * 28, 190, 22);
            this.Controls.Add(lbl);
            this.Controls.Add(box);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            xmlTools.setConfigValue("BY_SERVER", txtServer.Text.Trim());
            xmlTools.setConfigValue("BY_DBNAME", txtDbName.Text.Trim());
            xmlTools.setConfigValue("BY_UID", txtUid.Text.Trim());
            xmlTools.setConfigValue("BY_CODE", DES.EncryptDES(txtPwd.Text));
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
