/*
 * Exercises the checks the program runs before a switch: the job-queue setting in the old server's
 * init file, the key queue on each client, and the day-end state and leftover data on the old
 * server. Each test makes a fresh RunFolder, which holds the input files and becomes the current
 * directory. Where the test needs databases, it also builds a Hosts set from duplex.sql, and both
 * are disposed at the end. Most tests call a check method directly. The tests about stopping
 * launch the program with RunFolder.Start and then look at which log files exist. Results are read
 * back from log files, from the mail sink and from the old server's standin_calls table.
 */
using System.IO;
using Xunit;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// The start and the pre-switch checks: job queue, client queues, server data. Where a check
    /// ends the process, the program runs as its users start it.
    /// </summary>
    public class ChecksTests
    {
        /// <summary>
        /// The path is relative to a host's share root, so Share(Old, InitOra, ...) writes the file
        /// under /dbsw-old/c$/ORACLE/....
        /// </summary>
        const string InitOra = @"c$/ORACLE/ORA81/database/initduplex.ora";
        const string Old = RunFolder.Old;

        /// <summary>The old server listing the clients ws-a and ws-b, all queues empty.</summary>
        static Hosts Clients()
        {
            // Builds fresh databases for the old server and both clients, and the caller's using
            // disposes the returned Hosts to drop all three. The old server's dus.ws lists itself
            // as well as the two clients.
            var hosts = new Hosts(Old, "ws-a", "ws-b");
            foreach (string ws in new[] { Old, "ws-a", "ws-b" })
                Hosts.Rows(Old, "INSERT INTO dus.ws VALUES (@p0, 1)", ws);
            return hosts;
        }

        /// <summary>Day-end done on the old server, with rows just outside the open conditions.</summary>
        static void DayEnd()
        {
            // TA_KR_OK at 1, group 928 and send status 30 all pass the server check.
            // ServerCheckFailsOnEachOpenCondition shows that 0, 927 or 29 each make it fail.
            Hosts.Rows(Old, "INSERT INTO dus.pst_internal_code (code_id, int_code_number) VALUES ('TA_KR_OK', 1)");
            Hosts.Rows(Old, "INSERT INTO dus.zv_dgrp VALUES (928); INSERT INTO dus.zv_da_file_status_send VALUES (30)");
        }

        static string[] ServerCalls()
        {
            // Returns the names of the procedures the program called on the old server, as
            // recorded in its standin_calls table.
            return Hosts.Rows(Old, "SELECT name FROM standin_calls").ToArray();
        }

        [Fact]
        public void JobQueueAt10IsLogged()
        {
            using (var run = new RunFolder())
            {
                run.Share(Old, InitOra, "db_name = duplex\njob_queue_processes = 10\n");
                new actions().JobQueProcesses();
                Assert.Contains("Job Queue Process ist  auf 10", run.Log("JobQuestatus.log"));
            }
        }

        [Fact]
        public void JobQueueNotAt10StopsAfterStart()
        {
            using (var run = new RunFolder())
            {
                // Removes Logs, Input and the other subfolders, so the assertions below prove the
                // started program creates them itself before the failed check stops it.
                foreach (string folder in Directory.GetDirectories(run.Dir))
                    Directory.Delete(folder, true);
                run.Share(Old, InitOra, "job_queue_processes = 4\n");
                run.Start();
                foreach (string folder in new[] { "Logs", "Input", "Input/Individualisierung", "Input/KR_BACK", "LogsServer" })
                    Assert.True(Directory.Exists(Path.Combine(run.Dir, folder)), folder);
                Assert.Contains("Job Queue Process nicht auf 10", run.Log("JobQuestatus.log"));
                // A missing Clients.log shows the client check never ran after the job-queue check
                // failed.
                Assert.False(File.Exists(Path.Combine(run.Dir, "Logs", "Clients.log")));
            }
        }

        [Fact]
        public void EmptyClientQueuesAreLogged()
        {
            using (var run = new RunFolder())
            using (Clients())
            {
                new oraOperations().ClientCheck();
                Assert.Contains("KEY_KL_SEQ Tabelle auf Client ws-a", run.Log("Clients.log"));
                Assert.Contains("KEY_KL_SEQ Tabelle auf Client ws-b", run.Log("Clients.log"));
            }
        }

        [Fact]
        public void ClientQueueNotEmptyMailsAndStops()
        {
            using (var run = new RunFolder())
            using (Clients())
            {
                // Only ws-b's queue gets a row, so ws-a is still logged as empty while ws-b
                // triggers the mail. Setting job_queue_processes to 10 lets the run get past the
                // first check.
                Hosts.Rows("ws-b", "INSERT INTO duc.key_kl_seq_nr VALUES (1)");
                run.Share(Old, InitOra, "job_queue_processes = 10\n");
                run.Start();
                Assert.Contains("Subject: KEY_KL_SEQ Tabelle auf Client ws-b nicht leer", RunFolder.Mails());
                Assert.Contains("KEY_KL_SEQ Tabelle auf Client ws-a", run.Log("Clients.log"));
                // A missing Server.log shows the run stopped before the server check.
                Assert.False(File.Exists(Path.Combine(run.Dir, "Logs", "Server.log")));
            }
        }

        [Fact]
        public void ServerCheckPassedRunsSendOkOnce()
        {
            using (var run = new RunFolder())
            using (new Hosts(Old))
            {
                DayEnd();
                new oraOperations().ServerLoop();
                // A passing check is expected to produce exactly one call, kr_send.send_OK, and no
                // other procedure calls.
                Assert.Equal(new[] { "kr_send.send_OK" }, ServerCalls());
                Assert.Contains("Tagesabschluss wurde erledigt", run.Log("Server.log"));
            }
        }

        [Fact]
        public void ServerDataLeftMailsWithoutSendOk()
        {
            using (new RunFolder())
            using (new Hosts(Old))
            {
                DayEnd();
                Hosts.Rows(Old, "INSERT INTO dus.key_kr_seq_nr VALUES (1)");
                new oraOperations().ServerLoop();
                // A leftover row in key_kr_seq_nr keeps send_OK from being called, even though
                // every day-end row passes.
                Assert.Empty(ServerCalls());
                Assert.Contains("Subject: Daten auf Server dbsw-old nicht leer", RunFolder.Mails());
            }
        }

        [Fact]
        public void ServerCheckFailsOnEachOpenCondition()
        {
            // One RunFolder serves all three cases, but each case gets a freshly built old-server
            // database, so only one open condition is present at a time.
            using (new RunFolder())
                foreach (string open in new[] { "UPDATE dus.pst_internal_code SET int_code_number = 0", "INSERT INTO dus.zv_dgrp VALUES (927)",
                                                "INSERT INTO dus.zv_da_file_status_send VALUES (29)" })
                    using (new Hosts(Old))
                    {
                        DayEnd();
                        Hosts.Rows(Old, open);
                        Assert.False(new oraOperations().ServerCheck(1), open);
                        Assert.Empty(ServerCalls());
                    }
        }

        [Fact]
        public void MissingDayEndRowMails()
        {
            using (new RunFolder())
            using (new Hosts(Old))
            {
                // Without DayEnd there is no TA_KR_OK row, so the check fails on the missing row
                // and mails about the query.
                Assert.False(new oraOperations().ServerCheck(1));
                Assert.Contains("Subject: Abfrage der PST_INTERNAL_CODE Tabelle NOK", RunFolder.Mails());
            }
        }
    }
}
