/*
 * Tests the jobs that run external tools, calling actions members directly and checking the
 * commands recorded in the run folder's standin-calls.log. AssertCalls waits until as many calls
 * are logged as there are expected fragments. It then requires that exact count and each fragment
 * in order. The reboot test sorts the calls instead, since they come in no fixed order. Where a
 * job reads database rows or share files, the test writes just those first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// The jobs that start Windows tools on the hosts: the copies, the scripts' run, the KR reloads,
    /// the clean-up and the reboots. Mono splits the arguments by shell rules, so the recorded calls
    /// lack the unquoted backslashes.
    /// </summary>
    public class ToolsTests
    {
        [Fact]
        public void CopyActionsCopyImagesExtractsAndScripts()
        {
            using (var run = new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                // Only VERSION is needed, because 7.1 appears in the names of the two tool calls.
                Hosts.Rows(RunFolder.Old, "INSERT INTO dus.pst_internal_code (code_id, int_code_char) VALUES ('VERSION', '7.1')");
                new actions().CopyActions();
                run.AssertCalls(@"Robocopy.exe \dbsw-oldBilder$ \dbsw-newBilder$ /MIR", @"Robocopy.exe \dbsw-oldc$Duplexextrakt \dbsw-newc$Duplexextrakt /MIR",
                    @"W2K_C_DUPLEXTOOL_7.1Individual", @"W2K_C_DUPLEXTOOL_7.1KR_BACK");
            }
        }

        [Fact]
        public void ScriptsAreCopiedToTheNewServer()
        {
            using (var run = new RunFolder())
            {
                new actions().SqlScriptsCopy();
                run.AssertCalls(run.Dir + @"Input \dbsw-newc$TempInput /MIR");
            }
        }

        [Fact]
        public void ServerScriptRunsBeforeClientScript()
        {
            using (var run = new RunFolder())
            {
                new actions().ClientServerScript();
                // The Input copy must come first, then the server script as dus, then the client
                // script as duc.
                run.AssertCalls("Robocopy.exe " + run.Dir + @"Input \dbsw-newc$TempInput /MIR", @"xcmd.exe \dbsw-new sqlplus dus/DUS_PASSWORD @C:\Temp\Input\Server.sql",
                    @"xcmd.exe \dbsw-new sqlplus duc/DUC_PASSWORD @C:\Temp\Input\Client.sql");
            }
        }

        [Fact]
        public void KrReloadRunsAllFiveSteps()
        {
            using (var run = new RunFolder())
            {
                // Writes a step's success log on the new server's share, named with today's date
                // and the OrtsCode OC1, so the file matches only on the day the test runs.
                Action<int> finished = step => run.Share(RunFolder.New, "c$/Program Files/Duplex/Database/asm2logs/KR_Reload" + step + "_" +
                    DateTime.Now.ToString("yyyyMMdd") + "_OC1.log", "**** KR_Reload" + step + " finished successfully ****\n");
                for (int step = 2; step <= 5; step++)
                    finished(step);
                // Step 1 finishes only in its rerun, while the program waits before reading its log again.
                Task.Run(() => { run.Calls(2); finished(1); });
                // Step 1's log appears only after two calls are logged. So step 1 is expected
                // twice before steps 2 to 5, with no KR Back mail.
                new actions().KRStepping();
                run.AssertCalls(new[] { 1, 1, 2, 3, 4, 5 }.Select(step => @"KR_BACK\KR_Reload" + step + ".sql").ToArray());
                Assert.DoesNotContain("KR Back", RunFolder.Mails());
            }
        }

        [Fact]
        public void CleanUpEmptiesOldImagesAndFetchesServerLogs()
        {
            using (var run = new RunFolder())
            {
                run.Share(RunFolder.Old, "Bilder$/2024/a.tif", "image");
                run.Share(RunFolder.Old, "Bilder$/2025/b.tif", "image");
                new actions().CleanUp();
                // Both year folders under the old server's Bilder$ share must be gone.
                Assert.Empty(Directory.GetDirectories("/" + RunFolder.Old + "/Bilder$"));
                // The single call copies the *.log files from the new server's C$ Temp into
                // LogsServer.
                run.AssertCalls(@"Robocopy.exe \dbsw-newC$Temp " + run.Dir + "LogsServer*.log");
            }
        }

        [Fact]
        public void ClientsAndOldServerAreRebooted()
        {
            using (var run = new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                foreach (string ws in new[] { RunFolder.Old, "ws-a", "ws-b" })
                    Hosts.Rows(RunFolder.Old, "INSERT INTO dus.ws VALUES (@p0, 1)", ws);
                new actions().ClientsReboot();
                // The old server's reboot carries its own comment, unlike the clients' reboots.
                // Calls(3) waits for all three calls, which are sorted before comparing.
                Assert.Equal(new[] { @"Shutdown.exe /r /m \dbsw-old /c TEST Shutdown", @"Shutdown.exe /r /m \ws-a /c Restart nach DB Switch",
                                     @"Shutdown.exe /r /m \ws-b /c Restart nach DB Switch" }, run.Calls(3).OrderBy(call => call));
            }
        }
    }
}
