namespace DBSwitch_2
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Mail;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    internal class actions
    {
        private ArrayList arrPstIntern = new ArrayList();
        private string strClientDB = "clnt";
        private string strInternal = ConfigurationManager.AppSettings["InternalPassword"];
        private string strKZNrzeil = "0";
        private string strOldWsDel = "0";
        private string strServerDB = "serv";

        public void JobQueProcesses()
        {
            StreamReader reader = new StreamReader(Environment.CurrentDirectory.ToString() + @"\AltesSchema.txt");
            string str = reader.ReadLine();
            reader.Close();
            string contents = File.ReadAllText(@"\\" + str + @"\c$\ORACLE\ORA81\database\initduplex.ora");
            if (!contents.Contains("job_queue_processes = 10"))
            {
                using (StreamWriter writer = new StreamWriter(Environment.CurrentDirectory.ToString() + @"\Logs\JobQuestatus.log"))
                {
                    writer.WriteLine(DateTime.Now.ToLongDateString() + " Job Queue Process nicht auf 10");
                    writer.Flush();
                    Environment.Exit(0);
                }
            }
            else
            {
                using (StreamWriter writer2 = new StreamWriter(Environment.CurrentDirectory.ToString() + @"\Logs\JobQuestatus.log"))
                {
                    writer2.WriteLine(DateTime.Now.ToLongDateString() + " Job Queue Process ist  auf 10");
                }
            }
        }

        public void ClientServerScript()
        {
            input input = new input();
            string str = input.NeuesSchema();
            string str2 = " \"sqlplus duc/" + ConfigurationManager.AppSettings["DucPassword"] + " @C:\\Temp\\Input\\Client.sql >C:\\Temp\\ClientIndividual.log \"";
            string str3 = " \"sqlplus dus/" + ConfigurationManager.AppSettings["DusPassword"] + " @C:\\Temp\\Input\\Server.sql >C:\\Temp\\ServerIndividual.log\"";
            Process process = new Process();
            process.StartInfo.FileName = "Robocopy.exe";
            process.StartInfo.Arguments = " " + Environment.CurrentDirectory + "\\Input \\\\" + str + "\\c$\\Temp\\Input /MIR /LOG:" + Environment.CurrentDirectory + @"\Logs\CopyFilesToServer.log";
            Process process2 = new Process();
            process2.StartInfo.FileName = "xcmd.exe";
            process2.StartInfo.Arguments = " \\\\" + str + str2;
            Process process3 = new Process();
            process3.StartInfo.FileName = "xcmd.exe";
            process3.StartInfo.Arguments = " \\\\" + str + str3;
            process.Start();
            process.WaitForExit();
            if (process.HasExited)
            {
                process3.Start();
                process3.WaitForExit();
            }
            if (process3.HasExited)
            {
                process2.Start();
                process2.WaitForExit();
            }
            if (process3.HasExited)
            {
                process2.Close();
                process3.Close();
            }
        }

        public void ClientsReboot()
        {
            oraOperations operations = new oraOperations();
            ArrayList list = new ArrayList();
            input input = new input();
            string str = input.AltesSchema();
            list = operations.allClients();
            for (int i = 0; i < list.Count; i++)
            {
                Process process = new Process();
                process.StartInfo.FileName = "C:\\Program Files\\Resource Kit\\Shutdown.exe";
                process.StartInfo.Arguments = " /r /m \\\\" + list[i].ToString() + " /c Restart nach DB Switch";
                process.Start();
            }
            Process.Start(@"Shutdown.exe", " /r /m \\\\" + str + " /c TEST Shutdown");
        }

        public void CleanUp()
        {
            input input = new input();
            string str = input.AltesSchema();
            string str2 = input.NeuesSchema();
            string[] directories = Directory.GetDirectories("\\\\" + str + "\\Bilder$");
            string[] files = null;
            foreach (string str3 in directories)
            {
                files = Directory.GetFiles(str3);
                foreach (string str4 in files)
                {
                    try
                    {
                        File.Delete(str4);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            foreach (string str5 in directories)
            {
                try
                {
                    Directory.Delete(str5);
                }
                catch (Exception)
                {
                }
            }
            Process.Start(@"Robocopy.exe", " \\\\" + str2 + @"\C$\Temp " + Environment.CurrentDirectory.ToString() + "\\LogsServer\\ *.log");
        }

        public void CopyActions()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            ArrayList list = new ArrayList();
            list = operations.PSTInformations();
            string currentDirectory = Environment.CurrentDirectory;
            string str2 = input.AltesSchema();
            string str3 = input.NeuesSchema();
            string str4 = list[0].ToString();
            string str5 = "\\\\kitserver.example\\kit$\\W2K_C_DUPLEXTOOL_" + str4;
            string str6 = " \\\\" + str2 + @"\Bilder$ \\" + str3 + @"\Bilder$ /MIR /LOG:" + currentDirectory + @"\Logs\Images.log";
            string str7 = " \\\\" + str2 + @"\c$\Duplex\extrakt \\" + str3 + @"\c$\Duplex\extrakt /MIR /LOG:" + currentDirectory + @"\Logs\Extrakts.log";
            string str8 = " " + str5 + @"\Individual " + currentDirectory + @"\Input\Individualisierung duplex_individualisierung_clientschema.sql duplex_individualisierung_serverschema.sql /LOG:" + currentDirectory + @"\Logs\SqlCopy.log";
            string str9 = " " + str5 + @"\KR_BACK " + currentDirectory + @"\Input\KR_BACK KR_Reload1.sql KR_Reload2.sql KR_Reload3.sql KR_Reload4.sql KR_Reload5.sql /LOG:" + currentDirectory + @"\Logs\SqlCopy.log";
            Process process = new Process();
            Process process2 = new Process();
            Process process3 = new Process();
            Process process4 = new Process();
            process.StartInfo.FileName = "Robocopy.exe";
            process.StartInfo.Arguments = str6;
            process2.StartInfo.FileName = "Robocopy.exe";
            process2.StartInfo.Arguments = str7;
            process3.StartInfo.FileName = "Robocopy.exe";
            process3.StartInfo.Arguments = str8;
            process4.StartInfo.FileName = "Robocopy.exe";
            process4.StartInfo.Arguments = str9;
            process.Start();
            process.WaitForExit();
            if (process.HasExited)
            {
                process2.Start();
                process2.WaitForExit();
            }
            if (process2.HasExited)
            {
                process3.Start();
                process3.WaitForExit();
            }
            if (process3.HasExited)
            {
                process4.Start();
            }
            Program.Waiting();
        }

        public bool KRBack(int Step)
        {
            input input = new input();
            string str = input.NeuesSchema();
            string str2 = input.OrtsCode();
            string str3 = DateTime.Now.Year.ToString();
            string str4;
            string str7;
            string str5 = " \"sqlplus sys/" + ConfigurationManager.AppSettings["SysPassword"] + "@(DESCRIPTION=(ENABLE=BROKEN)(ADDRESS_LIST=(ADDRESS=(COMMUNITY=tcp.world)(PROTOCOL=TCP)(Host=" + str + ")(Port=1526)))(CONNECT_DATA=(SID=DUPLEX))) @C:\\Temp\\Input\\KR_BACK\\KR_Reload" + Step.ToString() + ".sql >C:\\Temp\\KR_BACK" + Step.ToString() + ".log\"";
            string str6 = ".log";
            bool flag = false;
            bool flag2 = false;
            if (DateTime.Now.Month >= 10)
            {
                str4 = DateTime.Now.Month.ToString();
            }
            else
            {
                str4 = "0" + DateTime.Now.Month.ToString();
            }
            if (DateTime.Now.Day >= 10)
            {
                str7 = DateTime.Now.Day.ToString();
            }
            else
            {
                str7 = "0" + DateTime.Now.Day.ToString();
            }
            string str8 = str3 + str4 + str7;
            string path = string.Concat(new object[] { "\\\\", str, @"\c$\Program Files\Duplex\Database\asm2logs\KR_Reload", Step, "_", str8, "_", str2, str6 });
            Process process = new Process();
            process.StartInfo.FileName = "xcmd.exe";
            process.StartInfo.Arguments = " \\\\" + str + str5;
            process.Start();
            process.WaitForExit();
            if (File.Exists(path))
            {
                string contents = File.ReadAllText(path);
                if (contents.Contains("**** KR_Reload" + Step.ToString() + " finished successfully ****"))
                {
                    flag = true;
                    Console.WriteLine(flag.ToString());
                }
                else
                {
                    flag = false;
                }
            }
            if (process.HasExited && flag)
            {
                flag2 = true;
                return flag2;
            }
            for (int i = 0; i <= 3; i++)
            {
                process.Start();
                process.WaitForExit();
                Program.Waiting();
                if (File.Exists(path) && File.ReadAllText(path).Contains("**** KR_Reload" + Step.ToString() + " finished successfully ****"))
                {
                    flag2 = true;
                    return flag2;
                }
                if (i == 3)
                {
                    MailAddress to = new MailAddress("admin@mail.example");
                    MailAddress from = new MailAddress("admin@mail.example");
                    MailMessage message = new MailMessage(from, to) {
                        Subject = "KR Back " + Step.ToString() + " ist fehlgeschlagen"
                    };
                    new SmtpClient("smtp.mail.example", 0x19).Send(message);
                }
            }
            return flag2;
        }

        public void KRStepping()
        {
            bool flag = true;
            int step = 1;
            while ((step <= 5) && flag)
            {
                Console.WriteLine("Führe KR BACK " + step.ToString() + " aus...");
                flag = this.KRBack(step);
                step++;
            }
        }

        public void SqlClientScriptErstellung()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            StreamWriter writer = new StreamWriter(Environment.CurrentDirectory.ToString() + @"\Input\Client.sql");
            ArrayList list2 = new ArrayList();
            this.arrPstIntern = operations.PSTInformations();
            string str = input.NeuesSchema();
            string[] strArray = File.ReadAllLines(Environment.CurrentDirectory.ToString() + @"\Input\Individualisierung\duplex_individualisierung_clientschema.sql");
            foreach (string str2 in strArray)
            {
                if (str2.Contains("REM *") || str2.Contains("REM VAR"))
                {
                    list2.Add(str2);
                }
            }
            writer.WriteLine("Define PST_NR=" + this.arrPstIntern[6].ToString());
            writer.WriteLine("Define WS_NR=" + this.arrPstIntern[8].ToString());
            writer.WriteLine("Define WS_ID=" + str);
            writer.WriteLine("Define WS_KZNR=" + this.strKZNrzeil);
            writer.WriteLine("Define Hostname_PstServer=" + str);
            writer.WriteLine("Define internal_pwd=" + this.strInternal);
            writer.WriteLine("Define Database=" + this.strClientDB);
            writer.WriteLine("Define delete_old_ws=" + this.strOldWsDel);
            foreach (object obj2 in list2)
            {
                writer.WriteLine(obj2);
            }
            writer.WriteLine("Exit;");
            writer.Flush();
            writer.Close();
        }

        public void SqlCriptsCopy()
        {
            input input = new input();
            string str = input.NeuesSchema();
            string str2 = Environment.CurrentDirectory + @"\Input";
            string str3 = str2 + @" \\" + str + @"\c$\Temp\Input /MIR /LOG:" + Environment.CurrentDirectory + @"\Logs\InputCopyToServer.log";
            Process.Start(@"Robocopy.exe", str3);
            Program.Waiting();
        }

        public void SqlServerScriptErstellung()
        {
            StreamWriter writer = new StreamWriter(Environment.CurrentDirectory.ToString() + @"\Input\Server.sql");
            ArrayList list = new ArrayList();
            ArrayList list2 = new ArrayList();
            oraOperations operations = new oraOperations();
            list2 = operations.PSTInformations();
            string[] strArray = File.ReadAllLines(Environment.CurrentDirectory.ToString() + @"\Input\Individualisierung\duplex_individualisierung_serverschema.sql");
            foreach (string str in strArray)
            {
                if (str.Contains("REM *") || str.Contains("REM VAR"))
                {
                    list.Add(str);
                }
            }
            writer.WriteLine("Define PST_NR=" + list2[6].ToString());
            writer.WriteLine("Define PST_ONRP=" + list2[7].ToString());
            writer.WriteLine("Define PST_LANG=" + list2[4].ToString());
            writer.WriteLine("Define PST_LC=" + list2[5].ToString());
            writer.WriteLine("Define ECO_SCHAPO=" + list2[3].ToString());
            writer.WriteLine("Define internal_pwd=" + this.strInternal);
            writer.WriteLine("Define Database=" + this.strServerDB);
            writer.WriteLine("Define DSC=" + list2[2].ToString());
            writer.WriteLine("Define DSC_PWD=" + ConfigurationManager.AppSettings["DscPassword"]);
            foreach (object obj2 in list)
            {
                writer.WriteLine(obj2.ToString());
            }
            writer.WriteLine("Exit;");
            writer.Flush();
            writer.Close();
        }

        public void TNSEditAndRegistry()
        {
            input input = new input();
            oraOperations operations = new oraOperations();
            string str = input.NeuesSchema();
            string str2 = input.AltesSchema();
            string currentDirectory = Environment.CurrentDirectory;
            ArrayList list = new ArrayList();
            list = operations.allClients();
            RegistryKey key = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, str2).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
            key.SetValue("Name", str, RegistryValueKind.String);
            RegistryKey key2 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, str2).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
            key2.SetValue("NetDrive", @"\\" + str + @"\Bilder$", RegistryValueKind.String);
            RegistryKey key3 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, str2).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\IMAGE", true);
            key3.SetValue("ServerPath", @"\\" + str + @"\Bilder$", RegistryValueKind.String);
            RegistryKey key4 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, str2).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\FLOW\\SupervisorRPC", true);
            key4.SetValue("HostName", str, RegistryValueKind.String);
            for (int i = 0; i < list.Count; i++)
            {
                RegistryKey key5 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, list[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
                key5.SetValue("Name", str, RegistryValueKind.String);
                RegistryKey key6 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, list[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\COMMON\\Server", true);
                key6.SetValue("NetDrive", @"\\" + str + @"\Bilder$", RegistryValueKind.String);
                RegistryKey key7 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, list[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\IMAGE", true);
                key7.SetValue("ServerPath", @"\\" + str + @"\Bilder$", RegistryValueKind.String);
                RegistryKey key8 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, list[i].ToString()).OpenSubKey("SOFTWARE\\POST\\DUPLEX\\DUPLEX_APPL\\zv\\FLOW\\SupervisorRPC", true);
                key8.SetValue("HostName", str, RegistryValueKind.String);
            }
            for (int j = 0; j < list.Count; j++)
            {
                string str5 = @"\\" + list[j].ToString() + @" ""C:\Progra~1\Duplex\Install\edittns /new"" >C:\Temp\" + list[j].ToString() + @"_TNSEdit.log";
                Process.Start("xcmd.exe", str5);
            }
            string str6 = @"\\" + str2 + @" ""C:\Progra~1\Duplex\Install\edittns /new"" >C:\Temp\" + str2 + @"_TNSEdit.log";
            Process.Start("xcmd.exe", str6);
            Program.Waiting();
            for (int k = 0; k < list.Count; k++)
            {
                Process process = new Process();
                process.StartInfo.FileName = "Robocopy.exe";
                process.StartInfo.Arguments = " \\\\" + list[k].ToString() + @"\C$\Temp " + currentDirectory + @"\LogsServer *.log /LOG:" + currentDirectory + @"\Logs\TNSCopy.log";
                process.Start();
            }
        }
    }
}
