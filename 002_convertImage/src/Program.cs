/*
 * Takes the process's full command line from Environment.GetCommandLineArgs rather than the args
 * parameter, passes it through Utils.AdjustArguments, and hands it to ConvertImageMain, whose
 * constructor does the conversion and ends the process.
 */
using convertImage.main;
using ProjetoFramewrorkCLI.infraestrutura;
using System;

namespace convertImage
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            string[] arguments = Environment.GetCommandLineArgs();
            arguments = Utils.AdjustArguments(arguments);
            ConvertImageMain convertImageMain = new ConvertImageMain(arguments);
        }
    }
}
