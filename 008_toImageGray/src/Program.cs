/*
 * Entry point that either runs the in-code test harness or builds ToGrayScaleMain from the
 * process's command line. That constructor parses the options, converts the images and ends the
 * process itself.
 */
using System;
using toImageGray.testes;
using ProjetoFramewrorkCLI;
using ProjetoFramewrorkCLI.infraestrutura;
using toImageGray.main;

namespace toImageGray
{
    class Program
    {
        static void Main(string[] args)
        {
            bool debug = false;

            if (debug)
            {
                Console.WriteLine("this cli is in debug mode. to quit the debug mode, modify in this project the variable debug, in Program.cs"); 
                TestesCliGrayScale testesCliGrayScale = new TestesCliGrayScale();
            }
            else
            {
                // Unlike Main's args, GetCommandLineArgs starts with the program's own name; the
                // array goes through Utils.AdjustArguments before it is parsed.
                string[] argsCLI = Environment.GetCommandLineArgs();
                argsCLI = Utils.AdjustArguments(argsCLI);

                ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(argsCLI);
            }
        }
    }
}
