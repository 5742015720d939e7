/*
 * Automates switching a database installation from an old server to a new one. It does this
 * through remote processes (xcmd.exe with a \\host prefix), Robocopy.exe copies, remote registry
 * edits and file cleanup. Server names come from the input class (AltesSchema for the old server,
 * NeuesSchema for the new one), and the client list and PST data come from oraOperations. The
 * public methods are separate steps with no order enforced here, but they depend on each other's
 * files. CopyActions fills the local Input folder with script templates, and the
 * Sql*ScriptErstellung methods build Client.sql and Server.sql from them. ClientServerScript or
 * SqlScriptsCopy mirror Input to C$\Temp\Input on the new server, which KRBack and
 * ClientServerScript then run from.
 */
namespace DBSwitch_2
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Mail;
    using Microsoft.Win32;

    /// <summary>
    /// Each public method creates its own input and oraOperations objects, so server names and
    /// client lists are fetched again on every call rather than shared between steps.
    /// </summary>
    internal class actions
    {
        /// <summary>
        /// Filled only by SqlClientScriptErstellung from PSTInformations and read there at indices
        /// 6 and 8, so it must hold at least nine entries.
        /// </summary>
        private ArrayList arrPstIntern = new ArrayList();
        /// <summary>
        /// Written as the Database define of Client.sql; strServerDB plays the same role for
        /// Server.sql.
        /// </summary>
        private string strClientDB = "clnt";
        /// <summary>
        /// Read from app settings once, when the object is constructed, and written as internal_pwd
        /// into both generated scripts.
        /// </summary>
        private string strInternal = ConfigurationManager.AppSettings["InternalPassword"];
        /// <summary>
        /// This field and strOldWsDel are never changed in this class; they become the WS_KZNR and
        /// delete_old_ws defines of Client.sql.
        /// </summary>
        private string strKZNrzeil = "0";
        private string strOldWsDel = "0";
        private string strServerDB = "serv";

        /// <summary>
        /// Takes the old server name from the first line of AltesSchema.txt in the working
        /// directory and reads the init file over the c$ admin share. If the required setting is
        /// absent, it ends the whole program after logging. Either way the log file is overwritten,
        /// because StreamWriter is opened without append.
        /// </summary>
        public void JobQueProcesses()
        {
            StreamReader reader = new StreamReader(Environment.CurrentDirectory + @"\AltesSchema.txt");
            string strOldServer = reader.ReadLine();
            reader.Close();
            string contents = File.ReadAllText(@"\\" + strOldServer + @"\c$\ORACLE\ORA81\database\initduplex.ora");
            // Plain case-sensitive substring test: the setting with different spacing or a
            // different value counts as missing.
            if (!contents.Contains("job_queue_processes = 10"))
            {
                using (StreamWriter writer = new StreamWriter(Environment.CurrentDirectory + @"\Logs\JobQuestatus.log"))
                {
                    writer.WriteLine(DateTime.Now.ToLongDateString() + " Job Queue Process nicht auf 10");
                    // The flush matters because Environment.Exit on the next line ends the process
                    // before the using block can dispose the writer, and unflushed text would be
                    // lost.
                    writer.Flush();
                    Environment.Exit(0);
                }
            }
            else
            {
                using (StreamWriter writer = new StreamWriter(Environment.CurrentDirectory + @"\Logs\JobQuestatus.log"))
                {
                    writer.WriteLine(DateTime.Now.ToLongDateString() + " Job Queue Process ist  auf 10");
                }
            }
        }

        /// <summary>
        /// Runs three steps strictly in sequence, each waited for. First it mirrors the local Input
        /// folder to the new server's C$\Temp\Input. Then it runs Server.sql under the dus account,
        /// and then Client.sql under duc, each output redirected to a log under C:\Temp.
        /// </summary>
        public void ClientServerScript()
        {
            input input = new input();
            string strNewServer = input.NeuesSchema();
            // The script path C:\Temp\Input\Client.sql matches the Robocopy destination on the new
            // server, which is why the copy has to finish before either script starts.
            string strClientScript = " \"sqlplus duc/" + ConfigurationManager.AppSettings["DucPassword"] + " @C:\\Temp\\Input\\Client.sql >C:\\Temp\\ClientIndividual.log \"";
            string strServerScript = " \"sqlplus dus/" + ConfigurationManager.AppSettings["DusPassword"] + " @C:\\Temp\\Input\\Server.sql >C:\\Temp\\ServerIndividual.log\"";
            Process processCopy = new Process();
            processCopy.StartInfo.FileName = "Robocopy.exe";
            // /MIR makes the destination an exact copy, deleting remote files in C$\Temp\Input
            // that are no longer in the local Input folder.
            processCopy.StartInfo.Arguments = " " + Environment.CurrentDirectory + "\\Input \\\\" + strNewServer + "\\c$\\Temp\\Input /MIR /LOG:" + Environment.CurrentDirectory + @"\Logs\CopyFilesToServer.log";
            Process processClient = new Process();
            processClient.StartInfo.FileName = "xcmd.exe";
            processClient.StartInfo.Arguments = " \\\\" + strNewServer + strClientScript;
            Process processServer = new Process();
            processServer.StartInfo.FileName = "xcmd.exe";
            processServer.StartInfo.Arguments = " \\\\" + strNewServer + strServerScript;
            processCopy.Start();
            processCopy.WaitForExit();
            // After WaitForExit, HasExited is true, so these checks only gate each step on the
            // previous one having been started and awaited.
            if (processCopy.HasExited)
            {
                processServer.Start();
                processServer.WaitForExit();
            }
            if (processServer.HasExited)
            {
                processClient.Start();
                processClient.WaitForExit();
            }
            if (processServer.HasExited)
            {
                processClient.Close();
                processServer.Close();
            }
        }

        /// <summary>
        /// Starts a remote restart for every client returned by allClients and then for the old
        /// server. It does not wait for any of these processes, so the method returns while the
        /// restarts may still be pending.
        /// </summary>
        public void ClientsReboot()
        {
            oraOperations operations = new oraOperations();
            ArrayList arrClients = new ArrayList();
            input input = new input();
            string strOldServer = input.AltesSchema();
            arrClients = operations.allClients();
            for (int i = 0; i < arrClients.Count; i++)
            {
                Process process = new Process();
                process.StartInfo.FileName = "C:\\Program Files\\Resource Kit\\Shutdown.exe";
                process.StartInfo.Arguments = " /r /m \\\\" + arrClients[i].ToString() + " /c Restart nach DB Switch";
                process.Start();
            }
            // Unlike the client loop, this call relies on Shutdown.exe being found on the PATH
            // rather than at the Resource Kit location.
            Process.Start(@"Shutdown.exe", " /r /m \\\\" + strOldServer + " /c TEST Shutdown");
        }

        /// <summary>
        /// Empties the old server's Bilder$ share one level deep, then pulls *.log files from the
        /// new server's C$\Temp into LogsServer. Files lying directly in the share root are left
        /// alone, and only top-level subdirectories are visited.
        /// </summary>
        public void CleanUp()
        {
            input input = new input();
            string strOldServer = input.AltesSchema();
            string strNewServer = input.NeuesSchema();
            string[] directories = Directory.GetDirectories("\\\\" + strOldServer + "\\Bilder$");
            string[] files = null;
            foreach (string directory in directories)
            {
                files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    // Each delete failure is swallowed, so a locked or protected file is skipped
                    // silently and the loop continues with the next one.
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            foreach (string directory in directories)
            {
                try
                {
                    // Directory.Delete without the recursive flag fails on any directory that
                    // still holds files or nested folders; that exception is swallowed, leaving
                    // such directories in place.
                    Directory.Delete(directory);
                }
                catch (Exception)
                {
                }
            }
            // Plain copy without /MIR and not awaited, so the method may return before the logs
            // arrive.
            Process.Start(@"Robocopy.exe", " \\\\" + strNewServer + @"\C$\Temp " + Environment.CurrentDirectory + "\\LogsServer\\ *.log");
        }

        /// <summary>
        /// Copies data from the old to the new server and fetches script sets from the kit share
        /// into the local Input folder. Images come first, then extrakt data, then the Individual
        /// SQL templates, then the five KR_Reload scripts. The versioned kit path uses entry 0 of
        /// PSTInformations.
        /// </summary>
        public void CopyActions()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            ArrayList arrPstInfo = new ArrayList();
            arrPstInfo = operations.PSTInformations();
            string currentDirectory = Environment.CurrentDirectory;
            string strOldServer = input.AltesSchema();
            string strNewServer = input.NeuesSchema();
            string strVersion = arrPstInfo[0].ToString();
            string strKitPath = "\\\\kitserver.example\\kit$\\W2K_C_DUPLEXTOOL_" + strVersion;
            string strImagesArgs = " \\\\" + strOldServer + @"\Bilder$ \\" + strNewServer + @"\Bilder$ /MIR /LOG:" + currentDirectory + @"\Logs\Images.log";
            string strExtraktsArgs = " \\\\" + strOldServer + @"\c$\Duplex\extrakt \\" + strNewServer + @"\c$\Duplex\extrakt /MIR /LOG:" + currentDirectory + @"\Logs\Extrakts.log";
            // Naming files after the two folders makes Robocopy copy only those files. The
            // Individual and KR_BACK copies both write SqlCopy.log, and /LOG overwrites it, so
            // only the later run's log remains.
            string strIndividualArgs = " " + strKitPath + @"\Individual " + currentDirectory + @"\Input\Individualisierung duplex_individualisierung_clientschema.sql duplex_individualisierung_serverschema.sql /LOG:" + currentDirectory + @"\Logs\SqlCopy.log";
            string strKrBackArgs = " " + strKitPath + @"\KR_BACK " + currentDirectory + @"\Input\KR_BACK KR_Reload1.sql KR_Reload2.sql KR_Reload3.sql KR_Reload4.sql KR_Reload5.sql /LOG:" + currentDirectory + @"\Logs\SqlCopy.log";
            Process processImages = new Process();
            Process processExtrakts = new Process();
            Process processIndividual = new Process();
            Process processKrBack = new Process();
            processImages.StartInfo.FileName = "Robocopy.exe";
            processImages.StartInfo.Arguments = strImagesArgs;
            processExtrakts.StartInfo.FileName = "Robocopy.exe";
            processExtrakts.StartInfo.Arguments = strExtraktsArgs;
            processIndividual.StartInfo.FileName = "Robocopy.exe";
            processIndividual.StartInfo.Arguments = strIndividualArgs;
            processKrBack.StartInfo.FileName = "Robocopy.exe";
            processKrBack.StartInfo.Arguments = strKrBackArgs;
            processImages.Start();
            processImages.WaitForExit();
            if (processImages.HasExited)
            {
                processExtrakts.Start();
                processExtrakts.WaitForExit();
            }
            if (processExtrakts.HasExited)
            {
                processIndividual.Start();
                processIndividual.WaitForExit();
            }
            if (processIndividual.HasExited)
            {
                // The KR_BACK copy is the only one not awaited with WaitForExit; the method
                // continues straight to Program.Waiting.
                processKrBack.Start();
            }
            Program.Waiting();
        }

        /// <summary>
        /// Runs reload script KR_Reload{Step}.sql as sys on the new server and judges success by a
        /// marker line in a server-side log named after the step, today's date and the OrtsCode. It
        /// retries up to four more times, five runs in all, and mails a failure notice after the
        /// last retry fails.
        /// </summary>
        public bool KRBack(int Step)
        {
            input input = new input();
            string strNewServer = input.NeuesSchema();
            string strOrtsCode = input.OrtsCode();
            string strYear = DateTime.Now.Year.ToString();
            string strMonth;
            string strDay;
            string strReload = " \"sqlplus sys/" + ConfigurationManager.AppSettings["SysPassword"] + "@(DESCRIPTION=(ENABLE=BROKEN)(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)(Host=" + strNewServer + ")(Port=1526)))(CONNECT_DATA=(SID=DUPLEX))) @C:\\Temp\\Input\\KR_BACK\\KR_Reload" + Step.ToString() + ".sql >C:\\Temp\\KR_BACK" + Step.ToString() + ".log\"";
            bool finished = false;
            // Zero-pads month and day to two digits, so month 3 becomes "03" and day 15 stays
            // "15", giving a yyyyMMdd string for the log name.
            if (DateTime.Now.Month >= 10)
            {
                strMonth = DateTime.Now.Month.ToString();
            }
            else
            {
                strMonth = "0" + DateTime.Now.Month.ToString();
            }
            if (DateTime.Now.Day >= 10)
            {
                strDay = DateTime.Now.Day.ToString();
            }
            else
            {
                strDay = "0" + DateTime.Now.Day.ToString();
            }
            string strDate = strYear + strMonth + strDay;
            string path = "\\\\" + strNewServer + @"\c$\Program Files\Duplex\Database\asm2logs\KR_Reload" + Step + "_" + strDate + "_" + strOrtsCode + ".log";
            Process process = new Process();
            process.StartInfo.FileName = "xcmd.exe";
            process.StartInfo.Arguments = " \\\\" + strNewServer + strReload;
            process.Start();
            process.WaitForExit();
            // If the log is missing after the first run, finished stays false and the retry loop
            // is entered.
            if (File.Exists(path))
            {
                string contents = File.ReadAllText(path);
                if (contents.Contains("**** KR_Reload" + Step.ToString() + " finished successfully ****"))
                {
                    finished = true;
                    Console.WriteLine(finished.ToString());
                }
                else
                {
                    finished = false;
                }
            }
            // HasExited is always true after WaitForExit, so only finished decides whether the
            // first run counts as success.
            if (process.HasExited && finished)
            {
                return true;
            }
            for (int i = 0; i <= 3; i++)
            {
                // Restarting the same Process object reuses its StartInfo, so each retry runs the
                // identical sqlplus command.
                process.Start();
                process.WaitForExit();
                Program.Waiting();
                if (File.Exists(path) && File.ReadAllText(path).Contains("**** KR_Reload" + Step.ToString() + " finished successfully ****"))
                {
                    return true;
                }
                // On the fourth retry (i == 3), with no success marker found, a mail with only a
                // subject naming the step is sent before falling through to return false.
                if (i == 3)
                {
                    MailAddress to = new MailAddress("admin@mail.example");
                    MailAddress from = new MailAddress("admin@mail.example");
                    MailMessage message = new MailMessage(from, to) {
                        Subject = "KR Back " + Step.ToString() + " ist fehlgeschlagen"
                    };
                    new SmtpClient("smtp.mail.example", 25).Send(message);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs reload steps 1 to 5 in order and stops at the first failure. For example, if step 3
        /// returns false, the loop ends with step at 4, and steps 4 and 5 never run.
        /// </summary>
        public void KRStepping()
        {
            bool finished = true;
            int step = 1;
            while ((step <= 5) && finished)
            {
                Console.WriteLine("Führe KR BACK " + step.ToString() + " aus...");
                finished = this.KRBack(step);
                step++;
            }
        }

        /// <summary>
        /// Builds Client.sql from the client template copied in by CopyActions. It writes the
        /// Define lines first, then every template line containing "REM *" or "REM VAR" in their
        /// original order, and finally Exit;. All other template lines are dropped.
        /// </summary>
        public void SqlClientScriptErstellung()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            // The output file is opened before the template is read, so Client.sql is truncated
            // even if reading the template or PST data fails afterwards.
            StreamWriter writer = new StreamWriter(Environment.CurrentDirectory + @"\Input\Client.sql");
            ArrayList arrRemLines = new ArrayList();
            this.arrPstIntern = operations.PSTInformations();
            string strNewServer = input.NeuesSchema();
            string[] arrTemplate = File.ReadAllLines(Environment.CurrentDirectory + @"\Input\Individualisierung\duplex_individualisierung_clientschema.sql");
            foreach (string strLine in arrTemplate)
            {
                if (strLine.Contains("REM *") || strLine.Contains("REM VAR"))
                {
                    arrRemLines.Add(strLine);
                }
            }
            writer.WriteLine("Define PST_NR=" + this.arrPstIntern[6].ToString());
            writer.WriteLine("Define WS_NR=" + this.arrPstIntern[8].ToString());
            writer.WriteLine("Define WS_ID=" + strNewServer);
            writer.WriteLine("Define WS_KZNR=" + this.strKZNrzeil);
            writer.WriteLine("Define Hostname_PstServer=" + strNewServer);
            writer.WriteLine("Define internal_pwd=" + this.strInternal);
            writer.WriteLine("Define Database=" + this.strClientDB);
            writer.WriteLine("Define delete_old_ws=" + this.strOldWsDel);
            foreach (object line in arrRemLines)
            {
                writer.WriteLine(line);
            }
            writer.WriteLine("Exit;");
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Same mirror as in ClientServerScript but logged separately. The Robocopy process is not
        /// awaited; the method moves on to Program.Waiting right after starting it.
        /// </summary>
        public void SqlScriptsCopy()
        {
            input input = new input();
            string strNewServer = input.NeuesSchema();
            string strInput = Environment.CurrentDirectory + @"\Input";
            string strArgs = strInput + @" \\" + strNewServer + @"\c$\Temp\Input /MIR /LOG:" + Environment.CurrentDirectory + @"\Logs\InputCopyToServer.log";
            Process.Start(@"Robocopy.exe", strArgs);
            Program.Waiting();
        }

        /// <summary>
        /// Builds Server.sql the same way as the client script, from the server template. It takes
        /// entries 2 to 7 of PSTInformations, so that list needs at least eight entries; the DSC
        /// password comes from app settings.
        /// </summary>
        public void SqlServerScriptErstellung()
        {
            StreamWriter writer = new StreamWriter(Environment.CurrentDirectory + @"\Input\Server.sql");
            ArrayList arrRemLines = new ArrayList();
            ArrayList arrPstInfo = new ArrayList();
            oraOperations operations = new oraOperations();
            arrPstInfo = operations.PSTInformations();
            string[] arrTemplate = File.ReadAllLines(Environment.CurrentDirectory + @"\Input\Individualisierung\duplex_individualisierung_serverschema.sql");
            foreach (string strLine in arrTemplate)
            {
                if (strLine.Contains("REM *") || strLine.Contains("REM VAR"))
                {
                    arrRemLines.Add(strLine);
                }
            }
            writer.WriteLine("Define PST_NR=" + arrPstInfo[6].ToString());
            writer.WriteLine("Define PST_ONRP=" + arrPstInfo[7].ToString());
            writer.WriteLine("Define PST_LANG=" + arrPstInfo[4].ToString());
            writer.WriteLine("Define PST_LC=" + arrPstInfo[5].ToString());
            writer.WriteLine("Define ECO_SCHAPO=" + arrPstInfo[3].ToString());
            writer.WriteLine("Define internal_pwd=" + this.strInternal);
            writer.WriteLine("Define Database=" + this.strServerDB);
            writer.WriteLine("Define DSC=" + arrPstInfo[2].ToString());
            writer.WriteLine("Define DSC_PWD=" + ConfigurationManager.AppSettings["DscPassword"]);
            foreach (object line in arrRemLines)
            {
                writer.WriteLine(line.ToString());
            }
            writer.WriteLine("Exit;");
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Repoints the old server and every client at the new server by setting four remote
        /// registry values on each host. It then starts a remote edittns /new on each client and on
        /// the old server without waiting. Once Program.Waiting returns, it collects each client's
        /// C$\Temp *.log files into LogsServer.
        /// </summary>
        public void TNSEditAndRegistry()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            string strNewServer = input.NeuesSchema();
            string strOldServer = input.AltesSchema();
            string currentDirectory = Environment.CurrentDirectory;
            ArrayList arrClients = new ArrayList();
            arrClients = operations.allClients();
            // OpenSubKey returns null when the key does not exist, so a host lacking it throws on
            // the following SetValue and stops the method there, leaving later hosts unchanged.
            RegistryKey keyServerName = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, strOldServer).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
            keyServerName.SetValue("Name", strNewServer, RegistryValueKind.String);
            RegistryKey keyNetDrive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, strOldServer).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
            keyNetDrive.SetValue("NetDrive", @"\\" + strNewServer + @"\Bilder$", RegistryValueKind.String);
            RegistryKey keyImage = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, strOldServer).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\IMAGE", true);
            keyImage.SetValue("ServerPath", @"\\" + strNewServer + @"\Bilder$", RegistryValueKind.String);
            RegistryKey keySupervisor = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, strOldServer).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\FLOW\\SupervisorRPC", true);
            keySupervisor.SetValue("HostName", strNewServer, RegistryValueKind.String);
            for (int i = 0; i < arrClients.Count; i++)
            {
                RegistryKey keyClientServerName = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, arrClients[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
                keyClientServerName.SetValue("Name", strNewServer, RegistryValueKind.String);
                RegistryKey keyClientNetDrive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, arrClients[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
                keyClientNetDrive.SetValue("NetDrive", @"\\" + strNewServer + @"\Bilder$", RegistryValueKind.String);
                RegistryKey keyClientImage = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, arrClients[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\IMAGE", true);
                keyClientImage.SetValue("ServerPath", @"\\" + strNewServer + @"\Bilder$", RegistryValueKind.String);
                RegistryKey keyClientSupervisor = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, arrClients[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\FLOW\\SupervisorRPC", true);
                keyClientSupervisor.SetValue("HostName", strNewServer, RegistryValueKind.String);
            }
            for (int j = 0; j < arrClients.Count; j++)
            {
                // Each client's edittns output goes to a per-host log under C:\Temp, which the
                // Robocopy loop below then collects.
                string strTnsEdit = @"\\" + arrClients[j].ToString() + @" ""C:\Progra~1\Duplex\Install\edittns /new"" >C:\Temp\" + arrClients[j].ToString() + @"_TNSEdit.log";
                Process.Start("xcmd.exe", strTnsEdit);
            }
            string strServerTnsEdit = @"\\" + strOldServer + @" ""C:\Progra~1\Duplex\Install\edittns /new"" >C:\Temp\" + strOldServer + @"_TNSEdit.log";
            Process.Start("xcmd.exe", strServerTnsEdit);
            Program.Waiting();
            for (int k = 0; k < arrClients.Count; k++)
            {
                Process process = new Process();
                process.StartInfo.FileName = "Robocopy.exe";
                // All client copies start at once and share TNSCopy.log, which /LOG overwrites on
                // each run.
                process.StartInfo.Arguments = " \\\\" + arrClients[k].ToString() + @"\C$\Temp " + currentDirectory + @"\LogsServer *.log /LOG:" + currentDirectory + @"\Logs\TNSCopy.log";
                process.Start();
            }
        }
    }
}
