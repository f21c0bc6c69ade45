/*
 * Entry point that runs either the built-in test scenario or GenerateIcoMain with the real command
 * line after Utils.AdjustArguments.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using generateIcoImage.Main;
using generateIcoImage.testes;

namespace generateIcoImage
{
    class Program
    {
        static void Main(string[] args)
        {
            bool debug = false;
            
            if (debug)
            {
                System.Console.WriteLine("this cli is in debug mode. to quit the debug mode, modify in this project the variable debug, in Program.cs");
                new TestesGeracaoImagemIco();
            }
            else
            {
                // Unlike args, GetCommandLineArgs includes the program's own path as its first
                // element.
                string[] args1 = System.Environment.GetCommandLineArgs();
                args1 = Utils.AdjustArguments(args1);

                new GenerateIcoMain(args1);
            }
        }
    }
}
