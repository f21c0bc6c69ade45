/*
 * Entry point: registers three command handlers, runs the command-line arguments through them, and
 * prints the elapsed milliseconds when every obligatory handler was matched. A local flag switches
 * to building the test-scenario class instead.
 */
using System;
using System.Collections.Generic;
using ProjetoFramewrorkCLI;
using ProjetoFramewrorkCLI.infraestrutura;
using parser;

namespace ProjectCLIFramework4_81
{
	class Program
	{
		static void Main(string[] args)
		{
			bool debug = false;

			if (debug)
			{
				new ProjetoFramewrorkCLI.CenariosDeTestes.ClasseDeTestes();
			}
			else
			{
				TemporizadorParaDesempenho temporizador = new TemporizadorParaDesempenho();
				temporizador.Begin();

				List<HandlersCLI> handlers = new List<HandlersCLI>();
				// Obligatory handler. The "-dir" prefix is stripped first, so "-dir/tmp" arrives
				// as "/tmp" and is passed to Utils.ExactDirectory together with the current
				// directory.
				handlers.Add(new HandlersCLI("dir", (command) => { Console.WriteLine(Utils.ExactDirectory(command, Environment.CurrentDirectory)); return true; }, HandlersCLI.relevant.obrigatory, "directory to show, exacted from the current directory", "path"));
				handlers.Add(new HandlersCLI("help", HandlersCLI.commandHelp, HandlersCLI.relevant.optional, "help how usage this cli", ""));
				handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, HandlersCLI.relevant.optional, "save in file README.txt the usage this cli", ""));
				Utils.IncludeExampleUsage("ProjetoFramewrorkCLI -dir/tmp", "show the directory /tmp and the time of the run");

				HandlersCLI.GetPropertiesOfCommands(handlers, args);
				// Not reached if help or saveHelp ran, because both of those handlers end the
				// process.
				if (HandlersCLI.AllComandsProcessingSucessly(handlers))
				{
					temporizador.End();
					Console.WriteLine("time: {0} ms", temporizador.GetTime());
				}
			}
		}
		
	}
}
