/*
 * Compares the hardware identifiers with values read directly from the system, checks that
 * registration refuses malformed codes, and runs shell commands through CommandShell, one of them
 * with a large output.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace dbhelp.Tests
{
    public class HardwareTests
    {
        [Fact]
        public void HardwareIds()
        {
            // The expected MAC comes from the first interface in ordinal name order whose type is
            // not the excluded value and which is up, upper-cased to match getMacString.
            string card = Directory.GetDirectories("/sys/class/net").OrderBy(d => d, StringComparer.Ordinal)
                .First(d => File.ReadAllText(d + "/type").Trim() != "772" && File.ReadAllText(d + "/operstate").Trim() == "up");
            string mac = File.ReadAllText(card + "/address").Trim().ToUpperInvariant();
            Assert.Equal(mac, HardWareInfo.getMacString());
            string cpu = HardWareInfo.GetCpuID();
            string disk = HardWareInfo.GetHardDiskID();
            Assert.False(string.IsNullOrEmpty(cpu));
            Assert.False(string.IsNullOrEmpty(disk));
            // getHardInfo puts the given name and a dash before the dash-joined CPU, disk and MAC
            // identifiers.
            Assert.Equal("erp-" + cpu + "-" + disk + "-" + mac, regCode.getHardInfo("erp"));
            Assert.Equal(cpu + "-" + disk + "-" + mac, HardWareInfo.get_by_hardwardID_v1());
        }

        [Fact]
        public void RegistrationRefusesWrongCodes()
        {
            Assert.False(regCode.bregister("erp", Convert.ToBase64String(new byte[16])));
            Assert.False(regCode.bregister("erp", "not base64 at all"));
            Assert.False(regCode.bregister("erp", ""));
        }

        [Fact]
        public void ShellCommands()
        {
            Assert.Equal("hello", CommandShell.RunCommand("echo hello").Trim());
            Assert.Equal("", CommandShell.RunCommand(""));
            Assert.Equal("", CommandShell.Execute(null, 0));
            // Running in a task with a ten-second wait turns a hang on large output into a failed
            // test; all 200000 characters must come back.
            var big = System.Threading.Tasks.Task.Run(() => CommandShell.Execute("head -c 200000 /dev/zero | tr '\\0' x", 0));
            Assert.True(big.Wait(10000));
            Assert.Equal(200000, big.Result.Length);
        }
    }
}
