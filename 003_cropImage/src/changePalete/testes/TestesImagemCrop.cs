/*
 * Builds CropImageMain from fixed argument strings split on spaces, each starting with the program
 * name as a real command line does. The constructor runs only the help case, and
 * TesteFalhaComandoObrigatorio leaves out the obligatory -h option.
 */
using cropImage.main;

namespace changePalete.testes
{
    public class TestesImagemCrop
    {
        public TestesImagemCrop()
        {

            TesteComandoHelp();
        }

        private void TesteImagemUnica()
        {
            string args = "cropImage -inimage1.png -outimageCrop1.png -x20 -y20 -w30 -h30";
            new CropImageMain(args.Split(' '));
        }

        private void TesteFalhaComandoObrigatorio()
        {
            string args = "cropImage -inimage1.png -outimageCrop1.png  -x20 -y20 -w30";
            new CropImageMain(args.Split(' '));
        }

        private void TesteComandoHelp()
        {
            string args = "cropImage -help";
            new CropImageMain(args.Split(' '));
        }
    }
}
