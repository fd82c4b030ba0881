/*
 * Exercises the config store, the client and registration code strings, the per-user store and the
 * shared session value against the test environment's config file. Tests that change settings do
 * it inside a ConfigBackup block, and the checks after such a block rely on disposing it to put
 * the earlier values back.
 */
using System;
using System.IO;
using Xunit;

namespace dbhelp.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigReadAndWrite()
        {
            Assert.Equal("127.0.0.1", xmlTools.getConfigValue("BY_SERVER"));
            // An unknown key reads as an empty string rather than failing.
            Assert.Equal("", xmlTools.getConfigValue("NO_SUCH_KEY"));
            Assert.NotEqual("", xmlTools.getVerValue());
            Assert.Equal(TestEnv.Base, xmlTools.getStarPath());
            using (var backup = new ConfigBackup())
            {
                // Writing with a lower-case key changes BY_DBNAME, so key lookup ignores case; the
                // ampersand and angle brackets must survive being stored, and a write to an
                // unknown key must not add it, as the next two checks show.
                xmlTools.setConfigValue("by_dbname", "R&D <1>");
                xmlTools.setConfigValue("NO_SUCH_KEY", "x");
                Assert.Equal("R&D <1>", xmlTools.getConfigValue("BY_DBNAME"));
                Assert.Equal("", xmlTools.getConfigValue("NO_SUCH_KEY"));
            }
            Assert.Equal("erp", xmlTools.getConfigValue("BY_DBNAME"));
        }

        [Fact]
        public void ClientCodeRoundTrip()
        {
            using (var backup = new ConfigBackup())
            {
                string code = xmlTools.getClientCode();
                // The decrypted client code is APP_NAME, server, database, BY_UID and the still
                // encrypted BY_CODE, each followed by a semicolon.
                Assert.Equal(xmlTools.getConfigValue("APP_NAME") + ";127.0.0.1;erp;" + xmlTools.getConfigValue("BY_UID") + ";" + xmlTools.getConfigValue("BY_CODE") + ";", DES.DecryptDES(code));
                xmlTools.setConfigValue("BY_SERVER", "elsewhere");
                xmlTools.setConfigValue("BY_DBNAME", "");
                // Restoring from the code saved before the changes puts server and database back
                // and stores the code itself under CLIENT_CODE; a code with only two fields throws
                // when a later field is indexed.
                xmlTools.setClinetCode(code);
                Assert.Equal("127.0.0.1", xmlTools.getConfigValue("BY_SERVER"));
                Assert.Equal("erp", xmlTools.getConfigValue("BY_DBNAME"));
                Assert.Equal(code, xmlTools.getConfigValue("CLIENT_CODE"));
                Assert.Throws<IndexOutOfRangeException>(() => xmlTools.setClinetCode(DES.EncryptDES("only;two")));
            }
        }

        [Fact]
        public void ClientRegCodeRoundTrip()
        {
            using (var backup = new ConfigBackup())
            {
                string password = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
                string code = bySettings.getClientRegCode();
                // Unlike the client code, the registration code carries the decrypted password
                // between fixed first and last fields, with no trailing semicolon.
                Assert.Equal("www.;127.0.0.1;" + xmlTools.getConfigValue("BY_UID") + ";" + password + ";jlf", DES.DecryptDES(code));
                xmlTools.setConfigValue("BY_SERVER", "elsewhere");
                xmlTools.setConfigValue("BY_CODE", "");
                // Success is reported as true, the server is restored and the password is stored
                // encrypted again; a code of three fields gives false and leaves the server as it
                // was.
                Assert.True(bySettings.setClientRegCode(code));
                Assert.Equal("127.0.0.1", xmlTools.getConfigValue("BY_SERVER"));
                Assert.Equal(password, DES.DecryptDES(xmlTools.getConfigValue("BY_CODE")));
                Assert.False(bySettings.setClientRegCode(DES.EncryptDES("www.;only;three")));
                Assert.Equal("127.0.0.1", xmlTools.getConfigValue("BY_SERVER"));
            }
        }

        [Fact]
        public void RegistryWriteExistsRead()
        {
            regedit reg = new regedit("DBHELP_TEST");
            reg.WTRegedit_CurrentUser("path", "/opt/app");
            Assert.True(reg.IsRegeditExit_CurrentUser("path"));
            Assert.False(reg.IsRegeditExit_CurrentUser("missing"));
            Assert.Equal("/opt/app", reg.GetRegistData_CurrentUser("path"));
            Assert.Equal("", reg.GetRegistData_CurrentUser("missing"));
            reg.DeleteRegist_CurrentUser("path");
            Assert.False(reg.IsRegeditExit_CurrentUser("path"));
            Assert.False(new regedit("DBHELP_NO_SUCH_APP").IsRegeditExit_CurrentUser("path"));

            // Records the start path under the given application name; a name never recorded reads
            // back as an empty string.
            bySettings.setAppInstallPath("dbhelp_test_app");
            Assert.Equal(xmlTools.getStarPath(), bySettings.getAppInstallPath("dbhelp_test_app"));
            Assert.Equal("", bySettings.getAppInstallPath("dbhelp_missing_app"));
        }

        [Fact]
        public void SessionValues()
        {
            erpValue my = new erpValue();
            my.UserId = "u1";
            my._dbname_user = "erp";
            bySettings.setAppValue(my);
            // The same instance comes back, not a copy, and DbName reads what was set in
            // _dbname_user.
            Assert.Same(my, bySettings.getAppValue());
            Assert.Equal("erp", bySettings.getAppValue().DbName);
        }
    }
}
