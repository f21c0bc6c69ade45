/*
 * Drives GenerateIcoMain with hand-written argument strings, split on spaces, in the -nameValue
 * form.
 */
using generateIcoImage.Main;

namespace generateIcoImage.testes
{
    public class TestesGeracaoImagemIco
    {
        public TestesGeracaoImagemIco()
        {
            // GenerateIcoMain ends the process, so only one scenario runs per process.
            TesteProcessOneImage();
        }

        private void TesteProcessOneImage()
        {
            string teste0 = "-inimage1.png -outicon1.ico -w32 -h32";
            GenerateIcoMain generateIcoMain = new GenerateIcoMain(teste0.Split(' '));
        }
        private void TesteAllImages() 
        {
            string teste1 = "-all -w32 -h32";

            GenerateIcoMain mainteste1 = new GenerateIcoMain(teste1.Split(' '));
        }
    }
}
