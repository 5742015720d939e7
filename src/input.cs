/*
 * Reads the old schema name, the new schema name and the site code, each from the first line of
 * its own text file in the current directory. A missing file throws FileNotFoundException, and an
 * empty file yields null, which callers splice into connection strings or bind as parameters.
 */
using System;
using System.IO;


namespace DBSwitch_2
{
    class input
    {
        public string AltesSchema()
        {
            StreamReader  streamReaderOld = new StreamReader(Environment.CurrentDirectory + "\\AltesSchema.txt");
            String sAltesSchema = streamReaderOld.ReadLine();
            streamReaderOld.Close();
            return sAltesSchema;
        }
        public string NeuesSchema()
        {
            StreamReader streamReaderNew = new StreamReader(Environment.CurrentDirectory + "\\NeuesSchema.txt");
            String sNeuesSchema = streamReaderNew.ReadLine();
            streamReaderNew.Close();
            return sNeuesSchema;
        }
        public string OrtsCode()
        {
            StreamReader streamReaderOrtsCode = new StreamReader(Environment.CurrentDirectory + "\\OrtsCode.txt");
            String sOrtsCode = streamReaderOrtsCode.ReadLine();
            streamReaderOrtsCode.Close();
            return sOrtsCode;
        }
    }
}
