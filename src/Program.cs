/*
 * Finds empty folders beneath a start folder and deletes them, unless report mode is on, in which
 * case it only lists them. Main reads the arguments, opens the report file in report mode, runs
 * the recursive DirSearch and prints totals. Every message goes through OutputLine, so the report
 * stream must be open before any report-mode output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace RemEmptyFolders
{
    class Program
    {
        static bool ReportMode = false;
        static string StartFolder = "";
        static string NameOfReportFile = "";
        /// <summary>
        /// Counts empty folders whether deleted or only reported; totFolders counts each subfolder
        /// visited, never the start folder itself.
        /// </summary>
        static int numFolders = 0;
        static long totFolders = 0;
        private static FileStream FileStream;


        static private void OutputLine(string st)
        {
            Console.WriteLine(st);
            if (ReportMode)
            {
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                // The report file gets UTF-16 text from UnicodeEncoding, and the byte count comes
                // from the same string.
                FileStream.Write(uniEncoding.GetBytes(st + Environment.NewLine), 0, uniEncoding.GetByteCount(st + Environment.NewLine));
            }   
        }

         
        
        static void DirSearch(string sDir)
        {
            int numDirs;
            int numFiles;
                      
            foreach (string d in Directory.GetDirectories(sDir))
            {
                totFolders++;
                try
                {
                    // A folder is empty only with no subfolders and no files, tested before
                    // recursing into it, so a parent holding one empty child survives this pass:
                    // for A containing only empty B, A has one subfolder and is kept, then B is
                    // deleted inside A.
                    numDirs = Directory.GetDirectories(d).Count();             
                    if (numDirs == 0) 
                    {
                        numFiles = Directory.GetFiles(d).Count();
                        if (numFiles == 0)
                        {
                            OutputLine("Empty folder: " + d);
                            numFolders++;
                            if (!ReportMode) 
                            {
                                try
                                {
                                    // Non-recursive delete throws if content appeared since the
                                    // check; the message is logged.
                                    Directory.Delete(d, false);
                                }
                                catch (Exception expt)
                                {
                                    OutputLine(expt.Message);
                                }
                       
                            }
                        }     
                    }
                    // A deleted folder is not descended into.
                    if (Directory.Exists(d)) DirSearch(d);    
                }
                catch (Exception expt)
                {
                    // A folder that cannot be listed is logged and skipped, and the scan continues.
                    OutputLine(expt.Message);
                }
            }
        }

        static void Main(string[] args)
        {
            // Only one argument (path) or three (path, flag, report file) are accepted.
            if (args.Length < 1 || args.Length > 3 || args.Length == 2)
            {
                OutputLine("Incorrect command line parameters");
                OutputLine("Command line takes up to 3 parameters: " + Environment.NewLine);
                OutputLine("First:   path to search");
                OutputLine("Second:  -r to operate in report mode");
                OutputLine("Third:   Name of file to log data to");
                Environment.Exit(-1);
            }
           
            StartFolder = args[0];
            if (args.Length > 1)
            {
                // Only -r or -R turns on report mode.
                if (args[1]=="-r" || args[1]=="-R") ReportMode = true;
                NameOfReportFile = args[2];
            }

            if (ReportMode)
            {
                try
                {
                    // FileMode.Create overwrites an existing report file.
                    FileStream = new FileStream(NameOfReportFile, FileMode.Create);
                }
                catch (Exception e)
                {
                    // The report file is not open, so the message goes to the console alone.
                    Console.WriteLine(e.Message);
                    Environment.Exit(-1);               
                }
            }

            OutputLine("Started: " + System.DateTime.Now);
            OutputLine("Processing: " + StartFolder);
            
            DirSearch(StartFolder);
            OutputLine(Environment.NewLine + "Number of folders processed: " + totFolders);
            OutputLine("Number of Empty folders: " + numFolders);
            
            OutputLine("Finished: " + System.DateTime.Now);
            if (ReportMode) FileStream.Close();
        }
    }
}
