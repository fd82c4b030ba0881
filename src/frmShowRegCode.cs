/*
 * A read-only box showing _regCode for copying; set that field before the form loads, because the
 * box is filled from it only in the Load handler.
 */
using System;
using System.Windows.Forms;

namespace dbhelp
{
    /// <summary>
    /// 显示客户端注册码,供复制
    /// </summary>
    public class frmShowRegCode : Form
    {
        public string _regCode = "";
        private TextBox txtRegCode = new TextBox();
        private Button btnClose = new Button();

        public frmShowRegCode()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Text = "注册码";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(400, 110);
            txtRegCode.Name = "txtRegCode";
            txtRegCode.ReadOnly = true;
            txtRegCode.Multiline = true;
            txtRegCode.SetBounds(12, 12, 376, 50);
            btnClose.Name = "btnClose";
            btnClose.Text = "关闭";
            btnClose.SetBounds(308, 72, 80, 26);
            btnClose.DialogResult = DialogResult.Cancel;
            this.Controls.Add(txtRegCode);
            this.Controls.Add(btnClose);
            this.CancelButton = btnClose;
            this.Load += new EventHandler(frmShowRegCode_Load);
        }

        private void frmShowRegCode_Load(object sender, EventArgs e)
        {
            txtRegCode.Text = _regCode;
        }
    }
}
