/*
 * A fixed dialog that takes a server address and port. On OK it turns the address into an IP with
 * helpNet.getIPaddress, asks the server for CLIENT_CODE over a socket, and stores the reply with
 * setClinetCode. It closes with DialogResult.OK only when a reply came and was stored; otherwise
 * it stays open with the reason in lblMsg.
 */
using System;
using System.Windows.Forms;

namespace dbhelp
{
    /// <summary>
    /// 从服务器端取得客户端配置(CLIENT_CODE),写入config.xml
    /// </summary>
    public class frmSetServerSocket : Form
    {
        private TextBox txtServer = new TextBox();
        private TextBox txtPort = new TextBox();
        private Label lblMsg = new Label();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public frmSetServerSocket()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Text = "连接服务器";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(300, 140);
            Label lblServer = new Label();
            lblServer.Text = "服务器地址";
            lblServer.SetBounds(12, 15, 75, 20);
            txtServer.Name = "txtServer";
            txtServer.SetBounds(90, 12, 190, 22);
            Label lblPort = new Label();
            lblPort.Text = "端口";
            lblPort.SetBounds(12, 43, 75, 20);
            txtPort.Name = "txtPort";
            txtPort.SetBounds(90, 40, 190, 22);
            lblMsg.Name = "lblMsg";
            lblMsg.SetBounds(12, 70, 276, 20);
            btnOK.Name = "btnOK";
            btnOK.Text = "确定";
            btnOK.SetBounds(110, 100, 80, 26);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "取消";
            btnCancel.SetBounds(200, 100, 80, 26);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { lblServer, txtServer, lblPort, txtPort, lblMsg, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string ip = helpNet.getIPaddress(txtServer.Text.Trim());
            // An empty IP skips the request entirely; the port text goes through toInt, so what a
            // bad port becomes is up to typeTool.
            string code = ip == "" ? "" : helpNet.getSocketRequest(ip, sString.toInt(txtPort.Text), "CLIENT_CODE");
            if (code == "")
            {
                lblMsg.Text = "服务器没有应答,请检查地址和端口";
                return;
            }
            try
            {
                xmlTools.setClinetCode(code);
            }
            catch (Exception ex)
            {
                lblMsg.Text = ex.Message;
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
