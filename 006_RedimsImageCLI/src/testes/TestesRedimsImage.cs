/*
 * Debug-only scenarios that split a command string on spaces into an argument array and pass it to
 * RedimsImageMain.Init; the constructor runs only TestesEntradaDeComandos.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using RedimsImageCLI.main;
using System;

namespace RedimsImageCLI.testes
{
    public class TestesRedimsImage
    {
        public TestesRedimsImage()
        {
            TestesEntradaDeComandos();
        }

        void TesteFalha()
        {
            // The double space makes Split(' ') put an empty element between -all and -fPNG.
            string strCommands = $"-all  -fPNG";
            RedimsImageMain main = new RedimsImageMain();
            main.Init(strCommands.Split(' '));
        }
        void TesteTodasImagens()
        {
            string strCommands = $"-w50 -h50 -all  -fPNG";
            RedimsImageMain main = new RedimsImageMain();
            main.Init(strCommands.Split(' '));
        }
        void TesteHelp()
        {
            string strCommands = $"-h";
            RedimsImageMain main = new RedimsImageMain();
            main.Init(strCommands.Split(' '));
        }
        void TestesEntradaDeComandos()
        {
            // image1.png has to exist in the current directory, or the in handler exits with code
            // 1.
            string strCommands = $"-w50 -h50 -inimage1.png -outredimsImage.png -fPNG";
            RedimsImageMain main = new RedimsImageMain();
            main.Init(strCommands.Split(' '));
        }
    }//end class
}//end namespace
