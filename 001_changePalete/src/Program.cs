/*
 * Starts the program by building the test class, whose constructor runs a scenario, or by passing
 * the adjusted command line to MaintToPalete.MainChangePalete.
 */
using System;
using System.Drawing.Imaging;
using changePalete.main;

namespace changePalete
{
    class Program
    {
        static void Main(string[] args)
        {
            bool isTestes = false;

            if (isTestes)
            {
                testes.TestessConversaoDePaleta testes = new testes.TestessConversaoDePaleta();
            }
            else
            {
                // The args parameter is replaced, and GetCommandLineArgs puts the program's own
                // path first.
                args = Environment.GetCommandLineArgs();

                //vão ser eliminados todos espacos e salvo em nova lista.
                args = ProjetoFramewrorkCLI.infraestrutura.Utils.AdjustArguments(args);


                main.MaintToPalete main = new main.MaintToPalete();
                main.MainChangePalete(args);
            }
        }
    }
}
