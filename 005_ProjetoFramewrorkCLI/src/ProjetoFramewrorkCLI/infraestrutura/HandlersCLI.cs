/*
 * Registers command-line options as handler objects and dispatches the program arguments to them.
 * Each constructed instance is also recorded in static registries: a key-to-delegate dictionary,
 * and a list that the help and README writers enumerate in construction order.
 * GetPropertiesOfCommands sorts the caller's list by key length, clears the success flags, matches
 * each argument against "-key", stores the remainder and invokes the handler.
 * AllComandsProcessingSucessly is called afterwards to confirm every obligatory option was
 * matched; the help and save-help handlers end the process themselves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ProjetoFramewrorkCLI.infraestrutura
{
    public class HandlersCLI
    {
        /// <summary>
        /// Puts longer keys first so a short key contained in a longer one cannot capture its
        /// argument. With keys "d" and "dir", "-dir/tmp" also contains "-d". Equal lengths compare
        /// as 0, so List.Sort may leave such keys in any order.
        /// </summary>
        public class HandlersCommandSort : IComparer<HandlersCLI>
        {
            public int Compare(HandlersCLI x, HandlersCLI y)
            {
                if (x != null && y != null)
                {
                    if (x.shortKeyCommand.Length > y.shortKeyCommand.Length)
                        return -1;
                    else if (x.shortKeyCommand.Length < y.shortKeyCommand.Length)
                        return 1;
                    else
                        return 0;
                }
                else
                {
                    // A null on either side compares as equal.
                    return 0;
                }

            }
        }

        /// <summary>
        /// Receives the argument with its "-key" prefix removed. GetPropertiesOfCommands ignores
        /// the return value; Processing uses it.
        /// </summary>
        public delegate bool Handler(string aCommand);

        public enum relevant
        {
            obrigatory,
            optional
        }

        /// <summary>
        /// Taken from countIDs, which starts at 1 and grows by one per construction.
        /// </summary>
        public int id;
        public string shortKeyCommand = "";
        /// <summary>
        /// Empty until GetPropertiesOfCommands matches the key, then holds the argument with "-key"
        /// removed.
        /// </summary>
        public string command = "";
        public string helpDescripition { get; set; }
        public string variableDescribleOfCommand = "";

        public HandlersCLI.Handler handlerCommand;
        public relevant stateOfRelevant;

        /// <summary>
        /// In GetPropertiesOfCommands this means the key matched an argument, not that the handler
        /// returned true; in Processing it means some handler call returned true.
        /// </summary>
        public bool sucessInExecution { get; set; }


        public static int countIDs = 1;
        public static List<string[]> examplesUsage = new List<string[]>();
        public static Dictionary<string, HandlersCLI.Handler> handlers = new Dictionary<string, HandlersCLI.Handler>();
        /// <summary>
        /// Every instance ever constructed, in construction order, regardless of which list the
        /// caller later passes around.
        /// </summary>
        public static List<HandlersCLI> allHandlersProcessing = new List<HandlersCLI>();
        private static HandlersCLI.HandlersCommandSort comparerKeyCommand = new HandlersCLI.HandlersCommandSort();


        public HandlersCLI(string shortComand, HandlersCLI.Handler handlerCommand, relevant obrigatoryOrOptional, string descriptionHelp, string nameDescriptionVariableOfCommand)
        {
            id = HandlersCLI.countIDs++;
            shortKeyCommand = shortComand;
            command = "";
            helpDescripition = descriptionHelp;
            stateOfRelevant = obrigatoryOrOptional;
            this.handlerCommand = handlerCommand;
            variableDescribleOfCommand = nameDescriptionVariableOfCommand;

            // Dictionary.Add throws ArgumentException on a repeated key, so two handlers with the
            // same short key cannot be constructed.
            handlers.Add(shortComand, handlerCommand);
            allHandlersProcessing.Add(this);

        }


        /// <summary>
        /// Silent counterpart of AllComandsProcessingSucessly. It returns false whenever the static
        /// dictionary is empty, whatever list is passed.
        /// </summary>
        public static bool AllComandsObrigatoryPresents(List<HandlersCLI> handlersPresentsInSession)
        {
            if (handlers.Count == 0) return false;

            for (int x = 0; x < handlersPresentsInSession.Count; x++)
            {
                if (handlersPresentsInSession[x].stateOfRelevant == HandlersCLI.relevant.obrigatory)
                {
                    if (handlersPresentsInSession[x].sucessInExecution == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /***
		 * return true, all but all commands sucess processing in the production Code or returm false.
		 * 
		 **/
        public static bool AllComandsProcessingSucessly(List<HandlersCLI> handlersPresentsInSession)
        {
            // An empty list counts as failure, so the elapsed time is not printed.
            if (handlersPresentsInSession.Count == 0) return false;

            for (int x = 0; x < handlersPresentsInSession.Count; x++)
            {
                if (handlersPresentsInSession[x].stateOfRelevant == HandlersCLI.relevant.obrigatory)
                {
                    if (handlersPresentsInSession[x].sucessInExecution == false)
                    {
                        Console.WriteLine("command: {0} is obrigatory", handlersPresentsInSession[x].shortKeyCommand);
                        Console.WriteLine("exit to correct this command, please insert this command in the cli args.");
                        return false;
                    }
                }
            }

            return true;
        }
       
        /// <summary>
        /// Returns true when at least one argument contains none of the registered keys, printing
        /// each such argument. It returns false when all arguments match or there are none. The
        /// test is a plain substring check without the dash, so "xdirx" matches "dir".
        /// </summary>
        public bool ValidateCommands(string[] args)
        {
            if (args.Length == 0)
            {
                return false;
            }

            bool commandNotFound = false;

            for (int indiceArgsInput = 0; indiceArgsInput < args.Length; indiceArgsInput++)
            {
                try
                {
                    bool argInputFound = false;

                    foreach (KeyValuePair<string, HandlersCLI.Handler> entry in handlers)
                    {
                        if (args[indiceArgsInput].Contains(entry.Key))
                        {
                            argInputFound = true;
                            break;
                        }
                    }

                    if (!argInputFound)
                    {
                        Console.WriteLine("command {0}, not found between commands support this it.", args[indiceArgsInput]);
                        commandNotFound = true;
                    }
                }
                catch (Exception)
                {
                    commandNotFound = false;
                }
            }

            return commandNotFound;
        }

        public static void GetPropertiesOfCommands(List<HandlersCLI> commands, string[] args)
        {
            // sort between handlersCLI, by length descendent of shortKeyCommand
            commands.Sort(comparerKeyCommand);

            // clear state sucessInExecution previous for all commands.
            for (int j = 0; j < commands.Count; j++)
            {
                commands[j].sucessInExecution = false;
            }

            if (args.Length == 0)
                return;

            for (int x = 0; x < args.Length; x++)
            {
                for (int y = 0; y < commands.Count; y++)
                {
                    // The break means each argument feeds at most one handler, the longest key
                    // found first after sorting.
                    if (args[x].Contains("-" + commands[y].shortKeyCommand))
                    {
                        // Removes "-key" at its first occurrence and keeps the text around it:
                        // "-dir/tmp" gives "/tmp", "x-dir/a" gives "x/a".
                        commands[y].command = args[x].Remove(args[x].IndexOf("-" + commands[y].shortKeyCommand), commands[y].shortKeyCommand.Length + 1);
                        // Set before the handler runs, so a handler returning false still counts
                        // as success.
                        commands[y].sucessInExecution = true;

                        // The handler runs immediately, in argument order, so a help handler exits
                        // before later arguments are read.
                        commands[y].handlerCommand(commands[y].command);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Calls only this instance's handler with each raw argument, dash included. Success is
        /// true if any call returns true. With no arguments, help is printed and the process ends.
        /// </summary>
        public void Processing(string[] args)
        {
            if (args.Length == 0)
            {
                commandHelp("");
                Environment.Exit(0);
            }

            sucessInExecution = false;
            for (int x = 0; x < args.Length; x++)
            {
                if (handlerCommand(args[x]))
                {
                    sucessInExecution = true;
                }
            }
        }

        public override string ToString()
        {
            return "shortKey: " + shortKeyCommand + "   command property:  " + command;
        }

        /// <summary>
        /// Commands the help.
        /// </summary>
        /// <returns>
        /// The help.
        /// </returns>
        /// <param name='command'>
        /// Command.
        /// </param>
        public static bool commandHelp(string command)
        {
            // The running process name, shown in the usage line.
            string executeName = Process.GetCurrentProcess().ProcessName;

            Console.WriteLine("usage:  {0} [options]", executeName);
            for (int x = 0; x < allHandlersProcessing.Count; x++)
            {
                // The variable description is appended only when non-empty, as for "dir" with
                // "path".
                if (allHandlersProcessing[x].variableDescribleOfCommand != "")
                {
                    Console.WriteLine("-{0}:  {1}; type of Variable command:  {2}", allHandlersProcessing[x].shortKeyCommand, allHandlersProcessing[x].helpDescripition, allHandlersProcessing[x].variableDescribleOfCommand);
                }
                else
                {
                    Console.WriteLine("-{0}:  {1}", allHandlersProcessing[x].shortKeyCommand, allHandlersProcessing[x].helpDescripition);
                }
            }

            // Examples print after two blank lines; each entry is read as [0] the command line and
            // [1] its description.
            if (examplesUsage != null && examplesUsage.Count > 0)
            {
                Console.WriteLine();
                Console.WriteLine();
                for (int x = 0; x < examplesUsage.Count; x++)
                {
                    Console.WriteLine("example usage: {0},  description code: {1}", examplesUsage[x][0], examplesUsage[x][1]);
                }
            }

            // Ends with exit code 0, so the return below is never reached and no later arguments
            // are processed.
            Environment.Exit(0);

            return true;
        }


        /// <summary>
        /// Commands the help in text file.
        /// </summary>
        /// <returns>
        /// The help in text file.
        /// </returns>
        /// <param name='command'>
        /// Command.
        /// </param>
        public static bool commandSaveUsageInTextFile(string command)
        {
            System.IO.FileStream fs = null;
            System.IO.StreamWriter sw = null;

            string executeName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            // Built with a backslash separator in the current directory.
            string fullPathWriteTextFile = System.IO.Directory.GetCurrentDirectory() + @"\README.txt";

            // FileMode.Create overwrites any existing README.txt.
            fs = new System.IO.FileStream(fullPathWriteTextFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            sw = new System.IO.StreamWriter(fs);

            // The usage line assumes an ".exe" name, unlike the console help, which prints the
            // bare process name.
            sw.WriteLine("usage: .\\" + executeName + ".exe  [commands]");
            sw.WriteLine("commands: ");

            for (int x = 0; x < allHandlersProcessing.Count; x++)
            {
                if (allHandlersProcessing[x].variableDescribleOfCommand != "")
                {
                    string textLine = "-" + allHandlersProcessing[x].shortKeyCommand + ":    " + allHandlersProcessing[x].helpDescripition + "  command variable: " + allHandlersProcessing[x].variableDescribleOfCommand;
                    sw.WriteLine(textLine);
                }
                else
                {
                    string textLine = "-" + allHandlersProcessing[x].shortKeyCommand + ":    " + allHandlersProcessing[x].helpDescripition;
                    sw.WriteLine(textLine);
                }
            }

            if (examplesUsage != null && examplesUsage.Count > 0)
            {
                sw.WriteLine("");
                sw.WriteLine("");

                for (int x = 0; x < examplesUsage.Count; x++)
                {
                    sw.WriteLine("example usage:" + examplesUsage[x][0] + ",  description: " + examplesUsage[x][1]);
                }
            }

            // Closing the writer flushes buffered text before the stream is closed.
            sw.Close();
            fs.Close();

            Console.WriteLine("help usage save to: " + "README.txt" + ", current folder. ");
            // Exits like commandHelp, so the return and any remaining arguments are skipped.
            Environment.Exit(0);

            return true;
        }
    }
}
