/*
 * These tests drive three WinForms dialogs without user input. Each test shows a form, finds its
 * controls by name, sets their text, clicks a button with PerformClick, and then checks
 * DialogResult and the values stored in config.xml through xmlTools. Tests that write to
 * config.xml wrap their work in ConfigBackup, which restores the file on dispose. Because every
 * test shares that one file, the assembly turns off parallel test runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace dbhelp.Tests
{
    public class DialogTests
    {
        private static Control Find(Form frm, string name)
        {
            // Searches child controls at every depth and takes the first match; a missing name
            // makes the empty result array throw IndexOutOfRangeException.
            return frm.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SetServerWritesConfig()
        {
            // Dispose restores config.xml even when an assertion fails partway through.
            using (var backup = new ConfigBackup())
            {
                FrmSetServer frm = new FrmSetServer();
                frm.Show();
                Assert.Equal("127.0.0.1", Find(frm, "txtServer").Text);
                Assert.Equal("erp", Find(frm, "txtDbName").Text);
                // The password box must show the decrypted form of the stored BY_CODE value.
                Assert.Equal(DES.DecryptDES(xmlTools.getConfigValue("BY_CODE")), Find(frm, "txtPwd").Text);
                Find(frm, "txtServer").Text = "db.local";
                Find(frm, "txtDbName").Text = "erp2";
                Find(frm, "txtUid").Text = "boss";
                Find(frm, "txtPwd").Text = "s3cret";
                ((Button)Find(frm, "btnOK")).PerformClick();
                Assert.Equal(DialogResult.OK, frm.DialogResult);
                Assert.Equal("db.local", xmlTools.getConfigValue("BY_SERVER"));
                Assert.Equal("erp2", xmlTools.getConfigValue("BY_DBNAME"));
                Assert.Equal("boss", xmlTools.getConfigValue("BY_UID"));
                Assert.Equal("s3cret", DES.DecryptDES(xmlTools.getConfigValue("BY_CODE")));
                // The password must be stored encrypted rather than as plain text.
                Assert.NotEqual("s3cret", xmlTools.getConfigValue("BY_CODE"));
            }
        }

        [Fact]
        public void SetServerCancelWritesNothing()
        {
            using (var backup = new ConfigBackup())
            {
                FrmSetServer frm = new FrmSetServer();
                frm.Show();
                Find(frm, "txtServer").Text = "db.local";
                ((Button)Find(frm, "btnCancel")).PerformClick();
                Assert.Equal(DialogResult.Cancel, frm.DialogResult);
                // Cancel must leave config.xml exactly as it was when the backup was taken.
                Assert.Equal(backup.Saved, File.ReadAllText(TestEnv.Base + "config.xml"));
            }
        }

        [Fact]
        public void ShowRegCodeForCopy()
        {
            frmShowRegCode frm = new frmShowRegCode();
            // The code is set before Show, and the box is compared with it afterwards.
            frm._regCode = bySettings.getClientRegCode();
            frm.Show();
            TextBox box = (TextBox)Find(frm, "txtRegCode");
            Assert.Equal(frm._regCode, box.Text);
            Assert.True(box.ReadOnly);
            frm.Close();
        }

        [Fact]
        public void SetServerSocketStoresClientCode()
        {
            using (var backup = new ConfigBackup())
            {
                string code = xmlTools.getClientCode();
                // Storing "stale" first lets the later check prove that the dialog rewrote
                // BY_DBNAME.
                xmlTools.setConfigValue("BY_DBNAME", "stale");
                int port;
                var server = NetTests.AnswerOnce(code, out port);
                frmSetServerSocket frm = new frmSetServerSocket();
                frm.Show();
                Find(frm, "txtServer").Text = "localhost";
                Find(frm, "txtPort").Text = port.ToString();
                ((Button)Find(frm, "btnOK")).PerformClick();
                // The server's result must be "CLIENT_CODE", and the code handed to AnswerOnce
                // must be stored under that key.
                Assert.Equal("CLIENT_CODE", server.Result);
                Assert.Equal(DialogResult.OK, frm.DialogResult);
                Assert.Equal("erp", xmlTools.getConfigValue("BY_DBNAME"));
                Assert.Equal(code, xmlTools.getConfigValue("CLIENT_CODE"));
            }
        }

        [Fact]
        public void SetServerSocketWithoutServerKeepsConfig()
        {
            using (var backup = new ConfigBackup())
            {
                frmSetServerSocket frm = new frmSetServerSocket();
                frm.Show();
                Find(frm, "txtServer").Text = "127.0.0.1";
                // Nothing is listening on this free port, so the connection attempt fails.
                Find(frm, "txtPort").Text = NetTests.FreePort().ToString();
                ((Button)Find(frm, "btnOK")).PerformClick();
                // On failure the dialog stays open, shows a message and writes nothing.
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);
                Assert.True(frm.Visible);
                Assert.NotEqual("", Find(frm, "lblMsg").Text);
                Assert.Equal(backup.Saved, File.ReadAllText(TestEnv.Base + "config.xml"));
                frm.Close();
            }
        }
    }
}
