/*
 * Test scenarios that drive MaintToPalete the way the command line does. The constructor runs only
 * the single-image scenario, and Program builds this class only when its test flag is set.
 */
using changePalete.main;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace changePalete.testes
{
    public class TestessConversaoDePaleta
    {
        public TestessConversaoDePaleta()
        {
            TesteUmaImagemDeEntrada();
        }
        void TesteTodasImagensDoDiretorioCurrente()
        {
            // Each option is a dash, its name and its value with no space between them, split on
            // single spaces.
            string scenario = "-all -b8";
                
            MaintToPalete main = new MaintToPalete();
            main.MainChangePalete(scenario.Split(' '));
        }
        void TesteUmaImagemDeEntrada()
        {
            string scenario = "-inimage1.png -outimage16cores.png -b8";

            MaintToPalete main = new MaintToPalete();
            main.MainChangePalete(scenario.Split(' '));
        }

        void TesteGeradorDePaleta()
        {
            // With 8 bits this prints 256 colors with red outermost, then waits for ENTER and
            // exits.
            List<Color> result = MaintToPalete.GeneratePalete(8);

            for (int i = 0; i < result.Count; i++)
            {
                Console.WriteLine("cor: {0}, RGB: <{1},{2},{3}>",i,result[i].R, result[i].G, result[i].B);
            }
            Console.WriteLine("pressione ENTER para terminar o cenario.");
            Console.ReadLine();
            Environment.Exit(0);
        }
    }
}
