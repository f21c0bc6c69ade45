/*
 * Manual checks that drive the converter with fixed argument strings against image files in the
 * current directory. The constructor runs one single-image conversion; the other methods build
 * other argument sets, or call ImageGrayScale directly and save the result as PNG. ToGrayScaleMain
 * ends the process when it finishes, so one check runs per launch.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using toImageGray.main;

namespace toImageGray.testes
{

    public class TestesCliGrayScale
    {
        public TestesCliGrayScale() {
            TesteImagemIndividual();
        }

        private void TesteAlgoritmoGrayScale()
        {
            // Calls the filter directly, skipping option parsing, and saves PNG rather than the
            // CLI's JPEG.
            System.IO.FileStream fsImagem1 = new System.IO.FileStream("image1.png", System.IO.FileMode.Open, System.IO.FileAccess.Read);
            Bitmap bitmap = new Bitmap(fsImagem1);

            ToGrayScaleMain.ImageGrayScale(ref bitmap);

            System.IO.FileStream fsImagemGray = new System.IO.FileStream("imgGray.png", System.IO.FileMode.Create, System.IO.FileAccess.Write);
            bitmap.Save(fsImagemGray, System.Drawing.Imaging.ImageFormat.Png);

            fsImagem1.Close();
            fsImagemGray.Close();
        }

        private void TesteImagemIndividual()
        {
            // Each value is written straight after its option name with no space, so Split(' ')
            // yields one token per option.
            string args = "-inimage1.png -outimageGray.png";

            ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(args.Split(' '));
        }

        private void TesteImagemIndividualParaGreenScale()
        {
            string args = "-inimage5.png -outimageGreenScale.png -green";

            ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(args.Split(' '));
        }

        private void TesteAllImagens()
        {
            string args = "-all";

            ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(args.Split(' '));
        }

        private void TesteHelpComando()
        {
            string args = "-help";

            ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(args.Split(' '));
        }

        private void TesteSaveHelp()
        {
            string args = "-saveHelp";

            ToGrayScaleMain toGrayScaleCLi = new ToGrayScaleMain(args.Split(' '));
        }
    }

}
