/*
 * Crops one rectangle out of an image file and writes it to another file, driven by command-line
 * options. The constructor registers a callback for each option with the HandlersCLI helper,
 * passes it the argument array, and calls Processing only if the helper reports that every command
 * succeeded. The callbacks are the only code that fills the shared fields with paths, offset and
 * size, so Processing depends on them having run first. Bad values and processing errors print a
 * message and exit with code 1, and a finished crop exits with code 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

using ProjetoFramewrorkCLI.infraestrutura;

namespace cropImage.main
{
    public class CropImageMain
    {
        /// <summary>
        /// Each entry ties an option name to a callback, marks it obligatory or optional, and
        /// carries a description and a type label.
        /// </summary>
        private List<HandlersCLI> handlers = new List<HandlersCLI>();
        /// <summary>
        /// Set by commandGetImageINPUT and commandGetImageOUTPUT, and empty until they run.
        /// </summary>
        private String fileNameIN = "";
        private String fileNameOUT = "";
        /// <summary>
        /// Crop origin and size in pixels, filled by the x, y, w and h callbacks; left and top must
        /// be zero or more and width and height above zero, or the process exits.
        /// </summary>
        private int top = 0;
        private int left = 0;
        private int width = 0;
        private int height = 0;


        /// <summary>
        /// Every handler is added before GetPropertiesOfCommands is called, since that list is what
        /// links the arguments to the callbacks. The test strings give each value glued to its
        /// option name, as in -x20 or -inimage1.png.
        /// </summary>
        public CropImageMain(string[] args)
        {
            handlers.Add(
                new HandlersCLI("in", commandGetImageINPUT,
                        HandlersCLI.relevant.obrigatory,
                    $"imagem INPUT para o crop", ""));

            handlers.Add(
                new HandlersCLI("out", commandGetImageOUTPUT,
                        HandlersCLI.relevant.obrigatory,
                    $"imagem OUTPUT para o crop", ""));

            handlers.Add(
                new HandlersCLI("x", commandGetCoordX,
                        HandlersCLI.relevant.obrigatory,
                    $"coordenada x (left) do crop", "integer"));

            handlers.Add(
                new HandlersCLI("y", commandGetCoordY,
                        HandlersCLI.relevant.obrigatory,
                    $"coordenada y (top) do crop", "integer"));

            handlers.Add(
                new HandlersCLI("w", commandGetWidth,
                        HandlersCLI.relevant.obrigatory,
                    $"dimensão x (width) do crop", "integer"));

            handlers.Add(
                new HandlersCLI("h", commandGetHeight,
                        HandlersCLI.relevant.obrigatory,
                    $"dimensão y (height) do crop", "integer"));

            // These three optional entries point to helper-class methods, not to methods of this
            // class, so they cannot set any of the crop fields.
            handlers.Add(
                new HandlersCLI("help", HandlersCLI.commandHelp,
                        HandlersCLI.relevant.optional,
                    $"help de uso deste cli", ""));

            handlers.Add(
                new HandlersCLI("register", Utils.RegistryCLI,
                            HandlersCLI.relevant.optional,
                    $"registra o cli no Sistema Operacional, para rodar em qualquer pasta deste computador, " +
                    $"e com notação simpplificada", ""));

            handlers.Add(
                new HandlersCLI("saveToFile", HandlersCLI.commandSaveUsageInTextFile,
                     HandlersCLI.relevant.optional, $"salva o help para um arquivo README.txt, para divulgação do cli", ""));


            HandlersCLI.GetPropertiesOfCommands(handlers, args);
            if (HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
              Processing();
            }
            else
            {
                Console.WriteLine("falha no processamento de variáveis parâmetro do cli");
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Both rectangles have the same size, so pixels are copied one to one without scaling.
        /// With -x20 -y20 -w30 -h30, the area from (20,20) to (49,49) becomes a new 30 by 30 image.
        /// </summary>
        void Processing()
        {
            try
            {
                var streamIN = new FileStream(fileNameIN, FileMode.Open, FileAccess.Read);
                var imageIn = new Bitmap(streamIN);
                var image = new Bitmap(width, height);
                var graphic = Graphics.FromImage(image);
                graphic.DrawImage(imageIn,
                    new Rectangle(0, 0, width, height),
                    new Rectangle(left, top, width, height),
                    GraphicsUnit.Pixel);
               
                // The format is taken from the output file's extension, compared in lowercase.
                // Anything other than the listed extensions is saved as PNG.
                ImageFormat format = ImageFormat.Png;
                // Extension keeps the leading dot and the original case, so out.JPG gives .JPG,
                // which is lowercased to .jpg and saved as JPEG.
                FileInfo fileNameInfo = new FileInfo(fileNameOUT);
                switch (fileNameInfo.Extension.ToLower())
                {
                    case ".png":
                        format = ImageFormat.Png;
                        break;
                    case ".jpeg":
                    case ".jpg":
                        format = ImageFormat.Jpeg;
                        break;
                    case ".gif":
                        format = ImageFormat.Gif;
                        break;
                    case ".bmp":
                        format = ImageFormat.Bmp;
                        break;
                    default:
                        format = ImageFormat.Png;
                        break;
                }
                // FileMode.Create truncates an existing output file, so it is opened only once the
                // crop is ready to be saved.
                var streamOUT = new FileStream(fileNameOUT, FileMode.Create, FileAccess.Write);
                // The streams are closed only after Save has written the output.
                image.Save(streamOUT, format);
                streamIN.Close();
                streamOUT.Close();
                streamIN.Dispose();
                streamOUT.Dispose();
                Console.WriteLine($"imagem: {fileNameIN} recortada e salva como {fileNameOUT}");
                // Environment.Exit does not return, so control never goes back to the constructor
                // after a successful crop.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Any failure while opening, decoding, drawing or saving ends up here. The message
                // is printed and the process ends with exit code 1.
                Console.WriteLine($"erro no processamento da imagem: {fileNameIN}, mensagem de erro: {ex.Message}");
                Environment.Exit(1);
            }

        }

        /// <summary>
        /// The path goes by ref to Utils.VerifyIfExistsFile along with the current directory, so
        /// any change that call makes to it is what ends up in fileNameIN. A missing file prints a
        /// message and exits with code 1.
        /// </summary>
        private bool commandGetImageINPUT(string command)
        {
           if(Utils.VerifyIfExistsFile(Directory.GetCurrentDirectory(), ref command))
            {
                fileNameIN = command;
                return true;
            } else
            {
                Console.WriteLine("tem que haver um arquivo de entrada para o crop.");
                Environment.Exit(1);
                return true;
            }
        }

        /// <summary>
        /// When the output file already exists, a message is printed and Utils.Procced is called
        /// with y and n before the name is kept. For a new file, a value with no dot at all gets
        /// .png appended, so -outresult becomes result.png; a dot anywhere in the value leaves it
        /// as given.
        /// </summary>
        private bool commandGetImageOUTPUT(string command)
        {
            if (Utils.VerifyIfExistsFile(Directory.GetCurrentDirectory(), ref command)){
                Console.WriteLine("arquivo de saida do crop já existe.");
                Utils.Procced("y", "n");
                fileNameOUT = command;
                return true;
            } else
            {
                if (command.IndexOf(".") == -1)
                {
                    fileNameOUT = command+".png";
                    return true;
                } else
                {
                    fileNameOUT = command;
                    return true;
                }
                   
            }
        }

        /// <summary>
        /// TryParse writes straight into left, and both a negative value and text that does not
        /// parse end the process with code 1 before Processing can read the field.
        /// </summary>
        private bool commandGetCoordX(string command)
        {
            if (int.TryParse(command, out left))
            {
                if (left < 0)
                {
                    Console.WriteLine("coordenada top do crop deve ser não negativa.");
                    Environment.Exit(1);
                    return false;
                }else
                    return true;
            }
            else
            {
                Console.WriteLine("coordenada x (left) do crop é inválido.");
                Environment.Exit(1);
                return false;
            }
        }

        /// <summary>
        /// Same rules as commandGetCoordX, applied to top: any integer of zero or more is accepted,
        /// so -y20 sets top to 20.
        /// </summary>
        private bool commandGetCoordY(string command)
        {
            if (int.TryParse(command, out top))
            {
                if (top < 0)
                {
                    Console.WriteLine("coordenada left (y) do crop deve ser  não negativa.");
                    Environment.Exit(1);
                    return false;
                }
                else
                    return true;
            }
            else
            {
                Console.WriteLine("coordenada y (top) do crop é inválido.");
                Environment.Exit(1);
                return false;
            }
        }

        /// <summary>
        /// Width must be strictly positive because it sets the new bitmap's width and both
        /// rectangles in Processing. Zero, a negative number or text that does not parse exits with
        /// code 1.
        /// </summary>
        private bool commandGetWidth(string command)
        {
            if (int.TryParse(command, out width))
            {
                if (width <= 0)
                {
                    Console.WriteLine("dimensão x (width) deve ser maior do que zero.");
                    Environment.Exit(1);
                    return false;
                }
                else
                    return true;
            }
            else
            {
                Console.WriteLine("dimensão x (width) do crop é inválido.");
                Environment.Exit(1);
                return false;
            }
        }

        /// <summary>
        /// Follows commandGetWidth for height, which sets the bitmap's height and the number of
        /// source rows copied.
        /// </summary>
        private bool commandGetHeight(string command)
        {
            if (int.TryParse(command, out height))
            {
                if (height <= 0)
                {
                    Console.WriteLine("dimensão y (height) deve ser maior do que zero.");
                    Environment.Exit(1);
                    return false;
                }
                else
                    return true;
            }
            else
            {
                Console.WriteLine("dimensão y (height) do crop é inválido.");
                Environment.Exit(1);
                return false;
            }
        }
    }
}
