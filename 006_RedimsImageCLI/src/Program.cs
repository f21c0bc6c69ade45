/*
 * Entry point that either runs the built-in test scenario when debug is set, or passes the
 * process's command-line arguments to RedimsImageMain.Init.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using RedimsImageCLI.testes;
using RedimsImageCLI.main;
using System;
using System.Drawing.Imaging;

namespace RedimsImageCLI
{
    class Program
    {
        static void Main(string[] args)
        {
            //■■■■■ debug mode this cli ■■■■■
            bool debug = false;
            if (debug)
            {
                Console.WriteLine("this cli is in debug mode. to quit the debug mode, modify in this project the variable debug, in Program.cs");
                TestesRedimsImage testes = new TestesRedimsImage();
            }
            //■■■■■ debug mode this cli ■■■■■

            //■■■■■ normal mode this cli ■■■■■
            else
            {
                // Environment.GetCommandLineArgs also holds the executable path as its first
                // element, which the args parameter does not; the array goes through
                // Utils.AdjustArguments before Init sees it.
                string[] new_args = Environment.GetCommandLineArgs();
                new_args = Utils.AdjustArguments(new_args);
                RedimsImageMain main = new RedimsImageMain();
                main.Init(new_args);
            }
            //■■■■■ normal mode this cli ■■■■■
        }
    }
}
