/*
 * Entry point: with tests left false, it reads the full command line, whose first element is the
 * program path, passes it through Utils.AdjustArguments and hands the result to CropImageMain.
 */
using System;
using changePalete.testes;
using cropImage.main;
using ProjetoFramewrorkCLI.infraestrutura;

namespace cropImage
{
    internal class Program
    {
        static void Main(string[] args)
        {
            bool tests = false;
            if (tests)
            {
                new TestesImagemCrop();
            }
            else
            {
                string[] argsAdjusted = Environment.GetCommandLineArgs();
                argsAdjusted = Utils.AdjustArguments(argsAdjusted);
                new CropImageMain(argsAdjusted);
            }
        }
    }
}
