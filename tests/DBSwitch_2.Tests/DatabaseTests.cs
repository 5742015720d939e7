/*
 * Tests the jobs that read from and write to the server databases, calling actions and
 * oraOperations members directly inside a RunFolder. Each test fills fresh Hosts databases with
 * just the rows the job reads and runs the job once. It then compares the resulting rows,
 * generated script files or log text with exact expected values. The old server's PST values, plus
 * its WS row for the new server, feed both generated SQL scripts. The central host holds the
 * poststelle_dup entries, and procedure calls on the new server are read back from its
 * standin_calls table.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// The jobs that read and write the Oracle hosts: the client list, the PST values, the central
    /// entry, the two individualisation scripts, the snapshot refreshes and the old schema's update.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// The central host is named like any other host: Hosts creates a PostgreSQL database of
        /// this name and Drop removes it.
        /// </summary>
        const string Central = "central-db.example";

        /// <summary>The old server's PST values, and its WS row for the new server.</summary>
        static void PstValues()
        {
            // Text codes go into int_code_char, while PST_NR 4711 and PST_ONRP 815 go into
            // int_code_number. The new server's WS row carries number 3, which the client script
            // shows as WS_NR=3.
            foreach (var code in new[] { new[] { "VERSION", "7.1" }, new[] { "DSC_CONNECTSTRING", "dsc-conn" }, new[] { "DSC_SERVER", "dsc-srv" },
                                         new[] { "ECO_SCHAPO", "ECO1" }, new[] { "PST_LANG", "D" }, new[] { "PST_LC", "de" } })
                Hosts.Rows(RunFolder.Old, "INSERT INTO dus.pst_internal_code (code_id, int_code_char) VALUES (@p0, @p1)", code[0], code[1]);
            Hosts.Rows(RunFolder.Old, "INSERT INTO dus.pst_internal_code (code_id, int_code_number) VALUES ('PST_NR', @p0), ('PST_ONRP', @p1)", 4711, 815);
            Hosts.Rows(RunFolder.Old, "INSERT INTO dus.ws VALUES (@p0, 3)", RunFolder.New);
        }

        /// <summary>
        /// Each template has a REM line naming its side, a select line and a REM VAR line. The
        /// expected scripts keep both REM lines after the Define block and drop the select line.
        /// </summary>
        static void Templates(RunFolder run)
        {
            foreach (string side in new[] { "client", "server" })
                File.WriteAllText(Path.Combine(run.Dir, "Input", "Individualisierung", "duplex_individualisierung_" + side + "schema.sql"),
                    "REM * " + side + "\nselect 1 from dual;\nREM VAR pst\n");
        }

        [Fact]
        public void AllClientsAreSortedWithoutTheServer()
        {
            using (new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                // The rows are inserted out of order and include the old server, so the expected
                // ws-a, ws-b shows both the sorting and the server's removal.
                foreach (string ws in new[] { "ws-b", RunFolder.Old, "ws-a" })
                    Hosts.Rows(RunFolder.Old, "INSERT INTO dus.ws VALUES (@p0, 1)", ws);
                Assert.Equal(new object[] { "ws-a", "ws-b" }, new oraOperations().allClients().ToArray());
            }
        }

        [Fact]
        public void PstInformationsInIndexOrder()
        {
            using (new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                PstValues();
                // The values mix text and numbers, so they are compared through ToString. The
                // expected order is the six text codes, then PST_NR, PST_ONRP and finally the new
                // server's WS number.
                Assert.Equal(new[] { "7.1", "dsc-conn", "dsc-srv", "ECO1", "D", "de", "4711", "815", "3" },
                    new oraOperations().PSTInformations().Cast<object>().Select(v => v.ToString()));
            }
        }

        [Fact]
        public void NewServerIsEnteredCentrally()
        {
            using (new RunFolder())
            using (new Hosts(Central))
            {
                // OC1 starts out pointing at the old server with flag 0, and OC2 is a control row
                // that must stay untouched.
                Hosts.Rows(Central, "INSERT INTO dupind.poststelle_dup VALUES (@p0, @p1, 0), ('OC2', 'other', 0)", RunFolder.OC, RunFolder.Old);
                new oraOperations().ServerSchemaMutation();
                // Rows come back as oc|server|flag, ordered by oc. Only the row for the run's
                // OrtsCode moves to the new server and gets flag 1.
                Assert.Equal(new[] { "OC1|dbsw-new|1", "OC2|other|0" }, Hosts.Rows(Central, "SELECT * FROM dupind.poststelle_dup ORDER BY oc"));
            }
        }

        [Fact]
        public void CentralEntryErrorIsLogged()
        {
            using (var run = new RunFolder())
            {
                // With the central database dropped the connect fails as OracleException, and the
                // job is expected to write that to its log rather than throw.
                Hosts.Drop(Central);
                new oraOperations().ServerSchemaMutation();
                Assert.Contains("Probleme beim ServerSchema mutieren", run.Log("SEDuplex_ServerSchemaMutation.log"));
                Assert.Contains("OracleException", run.Log("SEDuplex_ServerSchemaMutation.log"));
            }
        }

        [Fact]
        public void ClientScriptHoldsOldServerValues()
        {
            using (var run = new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                PstValues();
                Templates(run);
                new actions().SqlClientScriptErstellung();
                // PST_NR comes from the old server and WS_NR from its WS row for the new server.
                // WS_ID and Hostname_PstServer both take the name from NeuesSchema.txt, and Exit;
                // closes the file.
                Assert.Equal(new[] { "Define PST_NR=4711", "Define WS_NR=3", "Define WS_ID=dbsw-new", "Define WS_KZNR=0", "Define Hostname_PstServer=dbsw-new",
                                     "Define internal_pwd=INTERNAL_PASSWORD", "Define Database=clnt", "Define delete_old_ws=0", "REM * client", "REM VAR pst", "Exit;" },
                    File.ReadAllLines(Path.Combine(run.Dir, "Input", "Client.sql")));
            }
        }

        [Fact]
        public void ServerScriptHoldsOldServerValues()
        {
            using (var run = new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                PstValues();
                Templates(run);
                new actions().SqlServerScriptErstellung();
                // The server script takes PST_NR, PST_ONRP, PST_LANG, PST_LC and ECO_SCHAPO from
                // the old server and takes DSC from DSC_SERVER. DSC_CONNECTSTRING and VERSION do
                // not appear.
                Assert.Equal(new[] { "Define PST_NR=4711", "Define PST_ONRP=815", "Define PST_LANG=D", "Define PST_LC=de", "Define ECO_SCHAPO=ECO1",
                                     "Define internal_pwd=INTERNAL_PASSWORD", "Define Database=serv", "Define DSC=dsc-srv", "Define DSC_PWD=DSC_PASSWORD",
                                     "REM * server", "REM VAR pst", "Exit;" },
                    File.ReadAllLines(Path.Combine(run.Dir, "Input", "Server.sql")));
            }
        }

        [Fact]
        public void SnapshotsAreRefreshedOnTheNewServer()
        {
            using (new RunFolder())
            using (new Hosts(RunFolder.New))
            {
                new oraOperations().SnapShotRefreshsServer();
                new oraOperations().SnapShotRefreshsClient();
                // Each row is procedure|arguments|schema. The server refresh runs in dus and the
                // client refresh in duc, both on the new server.
                Assert.Equal(new[] { "DUPLEX_REPL.REFRESH|CHECKALL,Y,ALL|dus", "duplex_repl_duc.refresh_all_minus_postkonto|Y|duc" },
                    Hosts.Rows(RunFolder.New, "SELECT * FROM standin_calls"));
            }
        }

        [Fact]
        public void OldSchemaPointsAtTheNewServer()
        {
            using (new RunFolder())
            using (new Hosts(RunFolder.Old))
            {
                // Before the job PST_SERVER names the old server. Afterwards the single row must
                // name the new one, with no rows added.
                Hosts.Rows(RunFolder.Old, "INSERT INTO dus.pst_internal_code (code_id, int_code_char) VALUES ('PST_SERVER', @p0)", RunFolder.Old);
                new oraOperations().oldSchemaDeaktivate();
                Assert.Equal(new[] { RunFolder.New }, Hosts.Rows(RunFolder.Old, "SELECT int_code_char FROM dus.pst_internal_code WHERE code_id = 'PST_SERVER'"));
            }
        }
    }
}
