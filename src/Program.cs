/*
 * Runs a one-shot move of a site from an old Oracle server schema to a new one as a fixed sequence
 * of steps, each announced on the console. Main first creates the working folders. It then calls
 * oraOperations for database checks, updates and snapshot refreshes, and actions for copies,
 * scripts, registry values and reboots. The schema names and site code come from three text files
 * read through input, and the oraOperations methods read those files again themselves. ClientCheck
 * can end the whole process through Environment.Exit before the later steps run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DBSwitch_2
{
    class Program
    {
        static void Main(string[] args)
        {
            // Must run first: the log writers in oraOperations open files under Logs and would
            // throw if that folder were missing.
            FolderCreation();

            oraOperations ora = new oraOperations();
            actions action = new actions();
            input inp = new input();

            Console.WriteLine("Lese das Alte /Neue ServerSchema und den OrtsCode ein...");
            // A missing AltesSchema.txt, NeuesSchema.txt or OrtsCode.txt throws here, before any
            // database is touched; the returned names are not kept because each later step reads
            // the files again.
            inp.AltesSchema();
            inp.NeuesSchema();
            inp.OrtsCode();
            Console.WriteLine("Führe die Abfrage aller Clients auf dem alten ServerSchema aus...");
            ora.allClients();
            Console.WriteLine("Lese die Informationen aus der PST_INTERNAL_CODE vom alten Schema aus...");
            ora.PSTInformations();
            Console.WriteLine("Überprüfung Job Queue Process Status...");
            action.JobQueProcesses();
            Console.WriteLine("KEY_KL_SEQ Tabelle der Clients wird überprüft...");
            ora.ClientCheck();
            Console.Write("KEY_KR_SEQ, TA, File Status und Step Type Nr des Servers wird überprüft...");
            ora.ServerLoop();
            Console.WriteLine("Das neue ServerSchema wird in die SEDUPLEX eingetragen und auf ALIVE gesetzt...");
            ora.ServerSchemaMutation();
            Console.WriteLine("Bilder, Extrakts und Sql Individualisierungsscripts werden kopiert...");
            action.CopyActions();
            Console.WriteLine("TNSNAMES werden angepasst, sowie die Registry Werte gesetzt...");
            action.TNSEditAndRegistry();
            Console.WriteLine("Neues SQL Client Individualisierungs-Script wird erstellt...");
            action.SqlClientScriptErstellung();

            Console.WriteLine("Neues SQL Server Individualisierungs-Script wird erstellt...");
            action.SqlServerScriptErstellung();
            Console.WriteLine("Kopieren der Sql Individualisierungs-Scripts auf das neue ServerSchema in der Ordner C:\\Temp...");
            action.SqlScriptsCopy();
            Console.WriteLine("Die ServerSnapShots werden auf dem neuen ServerSchema ausgeführt...");
            ora.SnapShotRefreshsServer();
            Console.WriteLine("Die ClientSnapShots werden auf dem neuen ServerSchema ausgeführt...");
            ora.SnapShotRefreshsClient();
            Console.WriteLine("Die neu erstellten Indivudualisierungs-Scripts werden ausgeführt...");
            action.ClientServerScript();
            Console.WriteLine("Setze altes Serverschema inaktiv...");
            ora.oldSchemaDeaktivate();
            action.KRStepping();
            Console.WriteLine("Räume auf...");
            action.CleanUp();
            Console.WriteLine("Alle Clients werden neu gestartet");
            action.ClientsReboot();
            Console.WriteLine("Arbeit erledigt.");

            // Exit code 0 is returned on this path; ClientCheck also ends the process with code 0
            // after sending its alert mail.
            Environment.Exit(0);
        }
        //*********************************************************************************************
        static void FolderCreation() 
        {
            // CreateDirectory does nothing for a folder that already exists, so reruns do not fail
            // here; all paths are relative to the current directory, not to the executable's
            // folder.
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Logs");
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Input");
            // Creating this nested folder would also create Input if it were missing, so the order
            // of these calls does not matter.
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Input\\Individualisierung");
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Input\\KR_BACK");
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\LogsServer");
        }
        //*********************************************************************************************
        public static void Waiting()
        {
            // Five minutes (0 hours, 5 minutes, 0 seconds); ServerLoop blocks on this between its
            // second server check and the alert mail.
            TimeSpan interval = new TimeSpan(0, 5, 0);
            Thread.Sleep(interval);
        }
    }
}
