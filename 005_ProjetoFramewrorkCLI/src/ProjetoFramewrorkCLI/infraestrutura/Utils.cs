/*
 * Static helpers for a console command-line tool: they drop the command word from the argument
 * array, resolve directory arguments, ask for confirmation, parse numbers, add the working
 * directory to the user Path variable and look up files by exact or partial name. Many helpers
 * print a message and end the process with Environment.Exit rather than return an error, so a
 * caller that gets control back can assume success. IncludeExampleUsage adds entries to
 * HandlersCLI.examplesUsage, a list shared with HandlersCLI.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Globalization;

namespace ProjetoFramewrorkCLI.infraestrutura
{
    public class Utils
    {
        /// <summary>
        /// Returns the arguments without the first one, so {"cmd","a","b"} becomes {"a","b"}. Null
        /// or empty input gives null, and a one-element array gives an empty array.
        /// </summary>
        public static string[] AdjustArguments(string[] args)
        {
            if (args == null || args.Length == 0)
                return null;

            List<String> lstArgs = args.ToList();
            lstArgs.RemoveAt(0);

            return lstArgs.ToArray();
        }
        /// <summary>
        /// Resolves a directory argument in one of three ways. A leading backslash joins the
        /// current directory with fullPathDirectory. An argument without "..\" must exist as
        /// written. Otherwise each "..\" removes one trailing segment of fullPathDirectory through
        /// getSubDir. Each failure prints a message and returns an empty string.
        /// </summary>
        public static string ExactDirectory(string arg, string fullPathDirectory)
        {
            if (arg == null)
            {
                Console.WriteLine("directory argument not defined, or is null");
                return string.Empty;
            }
            if (arg.Length == 0)
            {
                Console.WriteLine("argument directory is empty text.");
                return string.Empty;
            }
            // In this branch the result is built from fullPathDirectory alone, and the text of arg
            // after the backslash is not read.
            if (arg[0] == '\\')
            {
                if (!Directory.Exists(Environment.CurrentDirectory + fullPathDirectory))
                {
                    Console.WriteLine("directory: {0} dont exist.", fullPathDirectory); return string.Empty;  
                }

                return Environment.CurrentDirectory + fullPathDirectory;
            }

            if (!arg.Contains("..\\")) 
            {
               if(Directory.Exists(arg))
                {
                    return arg;
                }
               else
                {
                    Console.WriteLine("directory: : {0}   dont exits!",arg); 
                    return string.Empty;
                } 
            }
            // Counts the "..\" occurrences. The search restarts one character past each match, so
            // "..\..\x" finds matches at 0 and 3 and gives a count of 2.
            int index = 0;
            int  identify = arg.IndexOf("..\\", index);
            int countSubs = 0;

            while (identify != -1)
            {
                index = identify+1;
                countSubs++;
                identify = arg.IndexOf("..\\", index);
            }

            return getSubDir(countSubs, fullPathDirectory);
        }

        /// <summary>
        /// A count of zero, or a path with fewer backslashes than requested segments, leaves index
        /// at -1, so the path comes back unchanged. For example, "C:\a" with a count of 2 returns
        /// "C:\a".
        /// </summary>
        private static string getSubDir(int countSubDirs, string fullPathDirectoryTarget)
        {
            int start = fullPathDirectoryTarget.Length - 1;
            int index = -1;

            // Drops the last countSubs path segments, counted from the end. For "C:\a\b\c"
            // with one "..\" the loop stops on the last backslash, at index 6, and returns
            // "C:\a\b\".
            for (int count = 0; count < countSubDirs && start > -1; count++)
            {
                index = fullPathDirectoryTarget.LastIndexOf(@"\", start);
                start = index - 1;

            }

            if (index > -1)
            {
                // The result always ends in a backslash.
                return fullPathDirectoryTarget.Substring(0, index) + "\\";
            }
            return fullPathDirectoryTarget;
        }


        public static void IncludeExampleUsage(string codeExample, string descriptionCode)
        {
            HandlersCLI.examplesUsage.Add(new string[] { codeExample, descriptionCode });
        }

        /// <summary>
        /// Sets the thread's current culture to invariant, so "1.5" parses as 1.5 on any system
        /// locale. Later culture-dependent formatting on the thread also uses invariant rules. Text
        /// that cannot be parsed waits for Enter and then exits with code 1, so the trailing return
        /// is never reached at run time.
        /// </summary>
        public static double FormatDoubleEntry(string strNumberDouble)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            double number = 0;
            bool isFloat = double.TryParse(strNumberDouble, out number);

            if (isFloat)
            {
                return number;
            }
            else
            {
                Console.WriteLine("FLOAT NUMBER invalid!");
                Console.WriteLine("PRESS ENTER to quit"); Console.ReadLine();
                Environment.Exit(1);
            }
            return 0;
        }

        /// <summary>
        /// Returns to the caller only when the yes option is entered.
        /// </summary>
        public static void Procced(string opcaoSim, string opcaoNao)
        {
            Console.Write("Procced this action? ({0}/{1})  ", opcaoSim, opcaoNao);


            string opt = Console.ReadLine();

            // The comparison is exact and case-sensitive, so the prompt repeats until one option
            // is typed exactly. Choosing the "no" option, or the end of the input, ends the process
            // with code 0.
            while (opt != null && opt != opcaoSim && opt != opcaoNao)
            {
                Console.WriteLine("Invalid option. Enter with: {0} or {1}", opcaoSim, opcaoNao);
                opt = Console.ReadLine();
            }

            if (opt == opcaoNao || opt == null)
                Environment.Exit(0);
        }

        /// <summary>
        /// Reads the user-level Path, appends the current directory if it is not already listed,
        /// and writes the value back. For example, "C:\x" becomes "C:\x;D:\cli;". Both outcomes end
        /// the process, with code 1 when the directory is already present and code 0 after
        /// registering, so neither return runs.
        /// </summary>
        public static bool RegistryCLI(string command)
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            string path = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.User);
            if (path == null)
                path = string.Empty;
            // Spaces are removed from both sides before the entries are compared, so entries that
            // differ only in spacing count as already registered.
            if (path.Replace(" ", "").Split(';').Contains(currentDirectory.Replace(" ", "")))
            {
                Console.WriteLine("cli already registred. operation cancel.");
                Console.WriteLine("press ENTER to quit.");
                Console.ReadLine();
                Environment.Exit(1);
                return true;
            }

            // Adds a separator so that the new entry is not joined onto the last existing one.
            if (path.Length > 0 && !path.EndsWith(";"))
                path += ";";
            path += currentDirectory + ";";
            Environment.SetEnvironmentVariable("Path", path, EnvironmentVariableTarget.User);

            Console.WriteLine("cli registred. to call, do this form: cliName [commands], in anywhere folder in your computer (without .exe).Dont forget to restart the OS Windows to call this cli!");
            Environment.Exit(0);
            return true;
        }

        /// <summary>
        /// Rewrites the caller's string through ref and returns true in every case.
        /// </summary>
        public static bool ReplaceInvalidChars(ref string command )
        {
            if (command == null || command.Length == 0)
                return true;

            command = ReplaceStars(command);

            return true;
        }

        /// <summary>
        /// Turns every star into a space, so "my*file" becomes "my file".
        /// </summary>
        public static string ReplaceStars(string source)
        {
            if (source == null || source.Length == 0)
                return "";

            return source.Replace("*", " ");
        }

        /// <summary>
        /// A name containing a dot is checked as an exact file under path, and nameFile is left
        /// unchanged. Without a dot, the first file whose name contains nameFile replaces nameFile
        /// with its full path. No match in a non-empty directory exits with code 1, and an empty
        /// directory returns false.
        /// </summary>
        public static bool VerifyIfExistsFile(string path, ref string nameFile)
        {
            if (nameFile.IndexOf(".") != -1)
            {
                return File.Exists(path + @"\" + nameFile);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (directoryInfo.GetFiles().Length > 0)
            {
                for (int index = 0; index < directoryInfo.GetFiles().Length; index++)
                    if (directoryInfo.GetFiles()[index].Name.Contains(nameFile))
                    {
                        nameFile = directoryInfo.GetFiles()[index].FullName;
                        return true;
                    }

                Console.WriteLine("file: {0} not found.", nameFile);
                Environment.Exit(1);
                return false;
            }

            return false;
        }

        /// <summary>
        /// A name containing a dot is joined to the current directory without checking that the
        /// file exists. Otherwise the first file whose name contains nameFile is returned. An empty
        /// directory exits with code 1, and no match returns null.
        /// </summary>
        public static string GetFileInDirectoryCurrent(string nameFile)
        {
            if (nameFile.IndexOf(".") != -1)
            {
                return Directory.GetCurrentDirectory() + @"\" + nameFile;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(Directory.GetCurrentDirectory());
            if (directoryInfo.GetFiles().Length == 0)
            {
                Console.WriteLine("nao há nenhum arquivo no diretorio:  {0}", directoryInfo.FullName);
                Environment.Exit(1);
                return null;
            }

            FileInfo[] files = directoryInfo.GetFiles();
            for (int index = 0; index < files.Length; index++)
                if (files[index].Name.Contains(nameFile))
                {
                    return files[index].FullName;
                }

            return null;
        }
    }

   

}
