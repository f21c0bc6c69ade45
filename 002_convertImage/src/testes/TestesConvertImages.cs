/*
 * Drives ConvertImageMain with fixed argument strings split on spaces. Only the all-images run is
 * started, from the constructor. Each ConvertImageMain constructor ends the process, so at most
 * one of these scenarios runs per process.
 */
using convertImage.main;
using System;
using System.Drawing.Imaging;

namespace convertImage.testes
{
    public class TestesConvertImages
    {
        public TestesConvertImages()
        {
            TestAllImages();
        }

        public void TesteHelpComando()
        {
            string command = @"-h";
            ConvertImageMain convertImageMain = new ConvertImageMain(command.Split(' '));
        }

        public void TestOneImage()
        {
            // Converts image1.png from the current directory to image1.jpeg; both the extension
            // and -f select JPEG.
            string command = @"-inimage1.png -outimage1.jpeg -fjpeg";
            ConvertImageMain convertImageMain = new ConvertImageMain(command.Split(' '));
           
        }
        public void TestAllImages()
        {
            // Converts every matching image in the current directory to GIF, with numbered output
            // names.
            string command = @"-all -fgif";
            ConvertImageMain convertImageMain = new ConvertImageMain(command.Split(' '));
        }
    }
}
