/*
 * Runs one command line through cmd.exe /C in a hidden window and returns what it printed to
 * standard output, or an empty string when the command is null, empty or anything fails.
 * RunCommand and runSetPrint both end in Execute with a 10-second wait. Execute starts reading the
 * output before it waits, so reading and waiting overlap.
 */
using System;

using System.Diagnostics;
namespace dbhelp
{
    public static class CommandShell
    {
        public static string RunCommand(string dosCommand)
        {
            // Fixed limit of 10 seconds on the wait for exit.
            return Execute(dosCommand, 10);
        }
        public static string Execute(string command, int seconds)
        {
            string output = ""; //输出字符串
            if (command != null && !command.Equals(""))
            {
                Process process = new Process();//创建进程对象
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";//设定需要执行的命令
                startInfo.Arguments = "/C " + command;//“/C”表示执行完命令后马上退出
                startInfo.UseShellExecute = false;//不使用系统外壳程序启动
                startInfo.RedirectStandardInput = false;//不重定向输入
                startInfo.RedirectStandardOutput = true; //重定向输出
                startInfo.CreateNoWindow = true;//不创建窗口
                process.StartInfo = startInfo;
                // Any exception from starting the process or reading its output is caught and
                // ignored, so output then keeps its value, normally the empty string.
                try
                {
                    if (process.Start())//开始进程
                    {
                        //等待的同时读取输出,输出多时进程不会因管道写满而停住
                        System.Threading.Tasks.Task<string> read = process.StandardOutput.ReadToEndAsync();
                        // Zero means wait without limit; any other value counts seconds, so 10
                        // waits up to 10000 ms.
                        if (seconds == 0)
                        {
                            process.WaitForExit();//这里无限等待进程结束
                        }
                        else
                        {
                            process.WaitForExit(seconds * 1000); //等待进程结束，等待时间为指定的秒数
                        }
                        output = read.Result;//读取进程的输出
                    }
                }
                catch
                {
                }
                finally
                {
                    // Close frees the Process object's resources; it does not end a child that is
                    // still running after a timed-out wait.
                    if (process != null)
                        process.Close();
                }
            }
            return output;
        }

        public static void runSetPrint()
        {
            // Runs the control command with the Printers argument and discards whatever it prints.
            RunCommand("control Printers");
        }
    }
}
