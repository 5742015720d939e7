/*
 * Performs the database side of the switch through System.Data.OracleClient. It reads site
 * settings and the client list from the old server, checks that the clients and the server hold no
 * pending data, registers the new server, refreshes snapshots on the new schema and points the old
 * schema at the new server. Each method that touches a database builds its own connection string
 * from the names read through input, so no connection is shared; the only fields are the SMTP host
 * and port. Most methods swallow OracleException and carry on, so a failed step shows up only
 * through an alert mail, a log file under Logs or a missing result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;


namespace DBSwitch_2
{
    /// <summary>
    /// Keeps no connection between calls; each database method opens its own OracleConnection, and
    /// the order of the steps comes only from Main.
    /// </summary>
    class oraOperations
    {
        //*********************************************************************************************
        // Holt die nachfolgenden Informationen aus der PST_INTERNAL_CODE Tabelle
        //*********************************************************************************************
        
        // Version
        // DSC Connect String
        // DSC Server
        // ECO_SCHAPO
        // PST_LANG
        // PST_LC 
        // PST_NR
        // PST_ONRP
        // WS
        public ArrayList PSTInformations()
        {
            // Holt die Datei Inhalte
            ArrayList sInfo = new ArrayList();
            // Both names are read afresh: the old one is the host to query, and the new one is the
            // WS_ID looked up by cmdWS.
            input InputInformation = new input();
            String sAltesSchema = InputInformation.AltesSchema();
            String sNeuesSchema = InputInformation.NeuesSchema();

            // connection string 
            string orConXString = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + sAltesSchema + ")(Port=1526)))" +
                "(CONNECT_DATA=(SID=DUPLEX))); User ID= dus; Password=" + ConfigurationManager.AppSettings["ServerPassword"] + "; Integrated Security=No";

            //Select statement Version           
            string orConVersion = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='VERSION'";
            //Select statement DSC Strings
            string orConDSC = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='DSC_CONNECTSTRING'";
            // Every statement reads one column of a single CODE_ID row; the scalar read below
            // keeps only the first column of the first row.
            string orConDSCServer = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='DSC_SERVER'";
            //Select statement ECO_SCHAPO
            string orConEcoSchapo = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='ECO_SCHAPO'";
            //Select statement PST_LANG
            string orConPSTLang = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='PST_LANG'";
            //Select Statement PST_LC 
            string orConPSTLC = "select INT_CODE_CHAR from PST_INTERNAL_CODE where CODE_ID='PST_LC'";
            //Select Statement PST_NR 
            string orConPSTNR = "select INT_CODE_NUMBER from PST_INTERNAL_CODE where CODE_ID='PST_NR'";
            //Select Statement PST_ONRP      
            string orConPSTONRP = "select INT_CODE_NUMBER from PST_INTERNAL_CODE where CODE_ID='PST_ONRP'";
            //Select Statement WS
            string orConWS = "select WS_NR from WS where WS_ID=:strParaWSNR";

            //Connection
            OracleConnection conPST = new OracleConnection(orConXString);
            // All nine commands share conPST, so they run one after another on the single
            // connection opened below.
            OracleCommand cmdVersion = new OracleCommand(orConVersion, conPST);
            OracleCommand cmdDSC = new OracleCommand(orConDSC, conPST);
            OracleCommand cmdDSCServer = new OracleCommand(orConDSCServer, conPST);
            OracleCommand cmdEcoSchapo = new OracleCommand(orConEcoSchapo, conPST);
            OracleCommand cmdPSTLang = new OracleCommand(orConPSTLang, conPST);
            OracleCommand cmdPSTLC = new OracleCommand(orConPSTLC, conPST);
            OracleCommand cmdPSTNR = new OracleCommand(orConPSTNR, conPST);
            OracleCommand cmdPSTONRP = new OracleCommand(orConPSTONRP, conPST);
            OracleCommand cmdWS = new OracleCommand(orConWS, conPST);

            // The new server name is the WS_ID key. Bound by name to :strParaWSNR, so the value is
            // passed as a bind variable and never spliced into the SQL.
            cmdWS.Parameters.Add("strParaWSNR", OracleType.VarChar).Value = sNeuesSchema;
            
            // An OracleException at any point stops the sequence, and the list holds only the
            // values fetched before it; for example, if the PST_NR query fails, six entries are
            // returned, and if Open fails, none are.
            try
            {
                conPST.Open();
                // Entries are appended in a fixed order, so on full success index 0 is VERSION, 1
                // and 2 the DSC values, 3 ECO_SCHAPO, 4 PST_LANG, 5 PST_LC, 6 PST_NR, 7 PST_ONRP
                // and 8 the WS value; they are Oracle types from ExecuteOracleScalar, not plain
                // strings or ints.
                sInfo.Add(cmdVersion.ExecuteOracleScalar()); //Version.
                sInfo.Add(cmdDSC.ExecuteOracleScalar()); //DSC Connect String.
                sInfo.Add(cmdDSCServer.ExecuteOracleScalar()); //DSC Servername.
                sInfo.Add(cmdEcoSchapo.ExecuteOracleScalar()); //ECO SCHAPO.
                sInfo.Add(cmdPSTLang.ExecuteOracleScalar()); //PST_LANG.
                sInfo.Add(cmdPSTLC.ExecuteOracleScalar()); //PST_LC.
                sInfo.Add(cmdPSTNR.ExecuteOracleScalar()); //PST_NR.
                sInfo.Add(cmdPSTONRP.ExecuteOracleScalar()); //PST_ONRP.
                // Uses the new schema name as the key into the WS table of the old server.
                sInfo.Add(cmdWS.ExecuteOracleScalar()); //WS.
                conPST.Close();
            }
            catch (OracleException)
            {}

            return sInfo;
        }
        //*********************************************************************************************

        //*********************************************************************************************
        // Holt alle Clients des alten Server Schemas
        //*********************************************************************************************

        // Internal variablen
        private int intSmtp = 25;
        /// <summary>
        /// SMTP relay host; every alert mail in this class is sent to it together with intSmtp
        /// (port 25).
        /// </summary>
        private string strExchange = "smtp.mail.example";

        /// <summary>
        /// Reads every WS_ID from the WS table of the old server in ascending order and removes the
        /// old server's own name, so only client names remain; ClientCheck opens one connection per
        /// returned name.
        /// </summary>
        public ArrayList allClients()
        {
            //Filedatenabfrage
            input inputFiles = new input();
            ArrayList ClientList = new ArrayList();
            String strOrtsCode = inputFiles.OrtsCode();
            // The old schema name serves both as the host to connect to and as the entry removed
            // from the result.
            String strServerPath = inputFiles.AltesSchema();

            // build connection string 
            string orConXString = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + strServerPath + ")(Port=1526)))" +
                "(CONNECT_DATA=(SID=DUPLEX))); User ID= dus; Password=" + ConfigurationManager.AppSettings["ServerPassword"] + "; Integrated Security=No";
            //Select Statement  
            string orConsql1 = "Select WS_ID from WS order by WS_ID";
            OracleConnection conClients = new OracleConnection(orConXString);
            OracleCommand cmdClients = new OracleCommand(orConsql1, conClients);

            // If the connection or the query fails, the exception is swallowed and the caller gets
            // whatever names were read so far, possibly none.
            try
            {
                conClients.Open();
                OracleDataReader ReadAllClients = cmdClients.ExecuteReader();

                while (ReadAllClients.Read())
                {
                    ClientList.Add(ReadAllClients.GetString(0));
                }
                conClients.Close();
            }


            catch (OracleException)
            { }

            // ArrayList.Remove drops only the first entry equal to the old schema name and does
            // nothing if there is none; the comparison is exact, so a row SRV01 is not removed for
            // a file line srv01.
            ClientList.Remove(strServerPath);
            return ClientList;
        }
        //*********************************************************************************************
        // Pueft ob die KEY_KL_SEQ auf den Clients leer ist
        //*********************************************************************************************
        public void ClientCheck()
        {
            // Overwrites Clients.log on every run; the Logs folder must already exist, which
            // FolderCreation in Program ensures.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(Environment.CurrentDirectory + "\\Logs\\Clients.log");

            ArrayList NonEmpty = new ArrayList();
            ArrayList AllClients = new ArrayList();

            // If the old server cannot be reached, this list is empty, the loop below checks
            // nothing and the log stays empty.
            AllClients = allClients();
            
            // A client counts as empty only when this select returns no row and the scalar is
            // null; any row at all makes it non-empty.
            String KL = "Select * from KEY_KL_SEQ_NR"; // Select Clients KEY_KL_SEQ_NR

            OracleConnection cliconn = null;
            OracleCommand klcmd = null;

            // Clients are visited in the ascending WS_ID order that allClients returns.
            for (int i = 0; i < AllClients.Count; i++)
            {
                // build connection string
                string clientConXString = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                    "(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                    "(Host=" + AllClients[i] + ")(Port=1526)))" +
                    "(CONNECT_DATA=(SID=DUPLEX))); User ID= duc; Password=" + ConfigurationManager.AppSettings["ClientPassword"] + "; Integrated Security=No";

                // Each client gets its own connection as user duc with the ClientPassword setting,
                // using the client's WS_ID as host.
                cliconn = new OracleConnection(clientConXString);

                klcmd = new OracleCommand(KL, cliconn);
                // Select statements der Clients

                try
                {
                    // An OracleException from Open or from a query skips to the next client
                    // without writing a log entry.
                    cliconn.Open();
                    klcmd.ExecuteOracleScalar();

                    if (klcmd.ExecuteOracleScalar() != null)
                    {
                        NonEmpty.Add(AllClients[i].ToString());
                    }
                    else
                    {
                        // Each entry is flushed right away, so the lines written so far stay on
                        // disk even when Environment.Exit below ends the process before
                        // writer.Close runs.
                        writer.WriteLine("KEY_KL_SEQ Tabelle auf Client " + AllClients[i].ToString());
                        writer.WriteLine(System.DateTime.Now.ToLongTimeString() + " Tabelle war leer.");
                        writer.WriteLine("=================================================================================");
                        writer.Flush();
                    }

                    if (NonEmpty.Count > 0)
                    {
                        // Trace with clients A (empty) and B (non-empty): A is logged as empty and
                        // B is added; the query then runs four more times for a = 0 to 3; at a ==
                        // 3 a mail naming NonEmpty[0], here B, is sent and the process exits, so
                        // clients after B are never checked.
                        for (int a = 0; a <= 3; a++)
                        {
                            klcmd.ExecuteOracleScalar();

                            if (a == 3)
                            {
                                for (int y = 0; y < NonEmpty.Count; y++)
                                {
                                    // Richte Adresse
                                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress("admin@mail.example");
                                    // schicke EMail an 
                                    System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("admin@mail.example");
                                    // Erstelle EMail
                                    System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage(from, to);
                                    email.Subject = "KEY_KL_SEQ Tabelle auf Client " + NonEmpty[y].ToString() + " nicht leer";
                                    email.Body = "Es waren nicht alle Daten vom Client " + NonEmpty[y].ToString() + " übermittelt worden";

                                    // Set Mail server to exchange
                                    
                                    System.Net.Mail.SmtpClient SMTP = new System.Net.Mail.SmtpClient(strExchange, intSmtp);
                                    // Sends the email
                                    SMTP.Send(email);

                                    // Ends the whole program with exit code 0, so the remaining
                                    // steps in Main, including the schema switch, do not run.
                                    Environment.Exit(0);
                                }
                            }
                        }
                    }

                    cliconn.Close();
                }
                catch (OracleException)
                {}
            }
            writer.Close();
        }
        //*********************************************************************************************
        
        //*********************************************************************************************
        // Prueft ob die KEY_KR, TA, File_Status und Step_Type auf dem Server leer sind
        //*********************************************************************************************
        public Boolean ServerCheck(int Step)
        {
            //Filedatenabfrage
            input inputFiles = new input();
            // Checks the old server and returns true only when all four conditions below hold; in
            // that case it also calls kr_send.send_OK before returning.
            String strServerPath = inputFiles.AltesSchema();

            // Bool
            Boolean Result = false;
            // Each flag starts false and is set only by a passing check, so an exception before a
            // check leaves that flag, and therefore the result, false.
            Boolean CheckKR = false;
            Boolean CheckSTNR = false;
            Boolean CheckFS = false;
            Boolean CheckTAOK = false;

            // SELECT STATEMENTS
            String KR = "Select * from KEY_KR_SEQ_NR"; // Select Server KEY_KR_SEQ_NR
            // Passes when INT_CODE_NUMBER of the TA_KR_OK row is anything other than 0.
            String TA = "Select INT_CODE_NUMBER, CODE_ID from PST_INTERNAL_CODE where CODE_ID='TA_KR_OK'"; // Select Server TA
            // Passes when no ZV_DGRP row has STEP_TYPE_NR below 928; a row with 927, for example,
            // makes the scalar non-null and the check fail.
            String STNR = "Select * from ZV_DGRP where STEP_TYPE_NR < 928"; // Select Server STEP_TYPE_NR
            // Likewise passes only when no file status below 30 remains; a status of 29, for
            // example, fails it.
            String FS = "Select * from ZV_DA_FILE_STATUS_SEND where FILE_STATUS < 30"; // Select Server FILE_STATUS

            // build connection string
            string orConXString = "DATA Source=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + strServerPath + ")(Port=1526)))" +
                "(CONNECT_DATA=(SID=DUPLEX))); User ID=dus; Password=" + ConfigurationManager.AppSettings["ServerPassword"] + "; Integrated Security=No";

            OracleConnection conKR = new OracleConnection(orConXString);
            // The KEY_KR_SEQ_NR check passes only when that table has no rows at all.
            OracleCommand cmdKR = new OracleCommand(KR, conKR);
            OracleCommand cmdTA = new OracleCommand(TA, conKR);
            OracleCommand cmdSTNR = new OracleCommand(STNR, conKR);
            OracleCommand cmdFS = new OracleCommand(FS, conKR);
            // send_OK runs on the same open connection, and only after all four checks have
            // passed.
            OracleCommand cmdSendOK = new OracleCommand("kr_send.send_OK", conKR);
            cmdSendOK.CommandType = CommandType.StoredProcedure;

            try
            {
                // If Open fails, the outer catch returns false without sending any mail.
                conKR.Open();

                // Failures inside the checks, including non-Oracle ones, are caught and mailed
                // here, so control still reaches the Result line with the flags set so far.
                try
                {
                    cmdKR.ExecuteOracleScalar();
                    cmdTA.ExecuteOracleScalar();
                    cmdSTNR.ExecuteOracleScalar();
                    cmdFS.ExecuteOracleScalar();

                    // The comparison is made on the value's string form, so only a value that
                    // prints exactly as 0 leaves CheckTAOK false.
                    if (cmdTA.ExecuteOracleScalar().ToString() != "0")
                    {
                        CheckTAOK = true;
                    }
                    // A null result means no row matched the condition, so that check passed.
                    if (cmdSTNR.ExecuteOracleScalar() == null)
                    {
                        CheckSTNR = true;
                    }
                    if (cmdFS.ExecuteOracleScalar() == null)
                    {
                        CheckFS = true;
                    }
                    if (cmdKR.ExecuteOracleScalar() == null)
                    {
                        CheckKR = true;
                    }
                }
                catch (Exception ex)
                { 
                    // Send error to Admin
                    // Richte Adresse
                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress("admin@mail.example");
                    // schicke EMail an 
                    System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("admin@mail.example");
                    // Erstelle EMail
                    System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage(from, to);
                    email.Subject = "Abfrage der PST_INTERNAL_CODE Tabelle NOK";
                    email.Body = "Die Daten in der PST_INTERNAL_TABELLE weisen Fehler auf. Bitte überprüfen" + ex.ToString();

                    // Set Mail server to exchange
                    System.Net.Mail.SmtpClient SMTP = new System.Net.Mail.SmtpClient(strExchange, intSmtp);
                    // Sends the email
                    SMTP.Send(email);
                }

                // Example: TA value 1, no low step types and no low file statuses, but one
                // KEY_KR_SEQ_NR row, gives true && true && true && false, which is false, so
                // send_OK is not called.
                Result = CheckTAOK && CheckSTNR && CheckFS && CheckKR;

                if (Result == true)
                {
                    cmdSendOK.ExecuteNonQuery();
                }

                conKR.Close();
            }
            catch (OracleException)
            {}
            // If send_OK itself throws an OracleException, Result is already true and is still
            // returned.
            return Result;
        }
        //*********************************************************************************************
        public void ServerLoop()
        {
            // Overwrites Server.log, which gets entries only when the first check passes.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(Environment.CurrentDirectory + "\\Logs\\Server.log");
            //Filedatenabfrage
            input inputFiles = new input();
            String strServerPath = inputFiles.AltesSchema();

            // Bool
            Boolean Final = ServerCheck(1);

            // When the first check passes, the four passed conditions are written to the log once,
            // each with a timestamp.
            if (Final == true)
            {
                // Runs exactly once: y starts at 1, and the condition fails once y reaches 2.
                for (int y = 1; y == 1; y++)
                {
                    if (y == 1)
                    {
                        writer.WriteLine("Datenzustand auf Server " + strServerPath);
                        writer.WriteLine(System.DateTime.Now.ToLongTimeString() + " KEY_KR_SEQ_NR Tabelle war leer.");
                        writer.WriteLine(System.DateTime.Now.ToLongTimeString() + " Tagesabschluss wurde erledigt.");
                        writer.WriteLine(System.DateTime.Now.ToLongTimeString() + " STEP_TYPE_NR keine < 928.");
                        writer.WriteLine(System.DateTime.Now.ToLongTimeString() + " FILE_STATUS keine < 30.");
                        writer.WriteLine("=================================================================================");
                        writer.Flush();
                    }
                }
            }
            else
            {
                // Runs a single pass with i = 5: one more ServerCheck, then the five-minute pause
                // from Program.Waiting; because i is 5, the alert mail is then sent, and control
                // returns to Main, which goes on to the next step.
                for (int i = 5; i <= 5 & Final == false; i++)
                {
                    Final = ServerCheck(i);

                    Program.Waiting();

                    if (i == 5)
                    {
                        // Richte Adresse
                        System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress("admin@mail.example");
                        // schicke EMail an 
                        System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("admin@mail.example");
                        // Erstelle EMail
                        System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage(from, to);
                        email.Subject = "Daten auf Server " + strServerPath + " nicht leer";
                        email.Body = "Es waren nicht alle Daten vom Server " + strServerPath + " übermittelt worden";

                        // Set Mail server to exchange
                        System.Net.Mail.SmtpClient SMTP = new System.Net.Mail.SmtpClient(strExchange, intSmtp);
                        // Sends the email
                        SMTP.Send(email);
                    }
                }
            }
            writer.Close();
        }
        //*********************************************************************************************
        public void ServerSchemaMutation()
        {
            //Filedatenabfrage
            input inputFiles = new input();
            // Registers the new server for this site: the POSTSTELLE_DUP row whose OC equals the
            // site code gets the new schema name as PSTSERVER and ALIVE set to 1.
            String strNewServerPath = inputFiles.NeuesSchema();
            String strOC = inputFiles.OrtsCode();

            // SEDUPLEX Connection
            string orSEDupConsql = "Data Source=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + "central-db.example" + ")(Port=1526)))" +
                "(CONNECT_DATA=(SID=SEDUPLEX)));User ID=dupind; Password=" + ConfigurationManager.AppSettings["DirectoryPassword"] + "; Integrated Security=No";
            // This connection targets a fixed host and the SEDUPLEX SID as user dupind, not either
            // schema from the input files.
            OracleConnection conSEDUP = new OracleConnection(orSEDupConsql);
            // Both values are bind variables; if no row has the given OC, the update changes
            // nothing and Oracle raises no error.
            string orSEDupPostsql = "UPDATE POSTSTELLE_DUP set PSTSERVER=:strPstServPara, ALIVE=1 where OC=:strOCServParam";
            OracleCommand cmdsqlPost = new OracleCommand(orSEDupPostsql, conSEDUP);

            cmdsqlPost.Parameters.Add("strPstServPara", OracleType.VarChar).Value = strNewServerPath;
            cmdsqlPost.Parameters.Add("strOCServParam", OracleType.VarChar).Value = strOC;

            try
            {
                conSEDUP.Open();
                // ExecuteOracleScalar still executes the UPDATE; its scalar result is not used.
                cmdsqlPost.ExecuteOracleScalar();
                conSEDUP.Close();
            }
            catch (OracleException ex)
            {
                // The log is opened only on failure and overwrites any earlier one; the using
                // block closes it even if writing throws.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(Environment.CurrentDirectory + "\\Logs\\SEDuplex_ServerSchemaMutation.log"))
                {
                    writer.WriteLine("Probleme beim ServerSchema mutieren");
                    writer.WriteLine("Folgener Oracle Fehler trat um " + DateTime.Now.ToLongTimeString() + " auf:");
                    writer.WriteLine(ex.ToString());
                }
            }
        }
        //*********************************************************************************************
        public void SnapShotRefreshsServer()
        {
            //Filedatenabfrage
            input inputServer = new input();
            // Runs on the new schema, after ServerSchemaMutation in Main, as user dus with the
            // ServerPassword setting.
            String strServer = inputServer.NeuesSchema();

            // connection string
            string orConSnapShotServer = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS =(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + strServer + ")(Port=1526 )))(CONNECT_DATA=(SID=DUPLEX))); User ID=dus; Password=" + ConfigurationManager.AppSettings["ServerPassword"] + "; Integrated Security=No";
            OracleConnection conSnapShotServer = new OracleConnection(orConSnapShotServer);
            // The procedure's arguments are given as literals in the command text; no parameters
            // are added to the command.
            OracleCommand cmdSnapshotServer = new OracleCommand("DUPLEX_REPL.REFRESH('CHECKALL','Y','ALL')", conSnapShotServer);
            cmdSnapshotServer.CommandType = CommandType.StoredProcedure;

            // Failures are swallowed, so Main carries on to the client refresh and the script step
            // even if this refresh did not run.
            try
            {
                conSnapShotServer.Open();
                cmdSnapshotServer.ExecuteNonQuery();
                conSnapShotServer.Close();
            }
            catch (OracleException)
            {}
        }

        public void SnapShotRefreshsClient()
        {
            //Filedatenabfrage
            input inputServer = new input();
            // Connects to the same host as the server refresh, but as user duc with the
            // ClientPassword setting.
            String strServer = inputServer.NeuesSchema();

            // connection string
            string orConSnapShotClient = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS =(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + strServer + ")(Port=1526 )))(CONNECT_DATA=(SID=DUPLEX))); User ID=duc; Password=" + ConfigurationManager.AppSettings["ClientPassword"] + "; Integrated Security=No";
            OracleConnection conSnapShotClient = new OracleConnection(orConSnapShotClient);
            // refresh_all_minus_postkonto is called with 'Y' as its only argument, given literally
            // in the command text.
            OracleCommand cmdSnapshotClient = new OracleCommand("duplex_repl_duc.refresh_all_minus_postkonto('Y')", conSnapShotClient);
            cmdSnapshotClient.CommandType = CommandType.StoredProcedure;

            try
            {
                conSnapShotClient.Open();
                cmdSnapshotClient.ExecuteNonQuery();
                conSnapShotClient.Close();
            }
            catch (OracleException)
            {}
        }
        //*********************************************************************************************
        public void oldSchemaDeaktivate()
        {
            //Filedatenabfrage
            input inputFiles = new input();
            // Works on the old server: its PST_SERVER entry in PST_INTERNAL_CODE is set to the new
            // schema name, which is bound as :strNewServerPara.
            String strOldServerPath = inputFiles.AltesSchema();
            String strNewServerPath = inputFiles.NeuesSchema();

            //connection string 
            string orConOld = "DATA SOURCE=(DESCRIPTION=(ENABLE=BROKEN)" +
                "(ADDRESS_LIST=(ADDRESS =(COMMUNITY=tcp.world)(PROTOCOL=TCP)" +
                "(Host=" + strOldServerPath + ")(Port=1526 )))(CONNECT_DATA=(SID=DUPLEX))); User ID=dus; Password=" + ConfigurationManager.AppSettings["ServerPassword"] + "; Integrated Security=No";
            //Update statement           
            string orSchemaOld = "UPDATE PST_INTERNAL_CODE set INT_CODE_CHAR=:strNewServerPara where CODE_ID='PST_SERVER'";
            //Connection
            OracleConnection conOld = new OracleConnection(orConOld);
            OracleCommand cmdSchemaOld = new OracleCommand(orSchemaOld, conOld);
            cmdSchemaOld.Parameters.Add("strNewServerPara", OracleType.VarChar).Value = strNewServerPath;

            // Every exception type is swallowed here, not just OracleException, so a failure
            // leaves no trace in the logs or in a mail.
            try
            {
                conOld.Open();
                cmdSchemaOld.ExecuteNonQuery();
                conOld.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
