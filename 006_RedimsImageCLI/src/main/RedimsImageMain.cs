/*
 * Resizes one image, or every PNG, JPEG and BMP file in the current directory, either to a fixed
 * pixel size or to a percentage of each source's size. Init registers one handler per command-line
 * switch, and while HandlersCLI parses the arguments each handler stores its value in an instance
 * field such as width, prcHeight, nameNewImage or formatImages. If HandlersCLI then reports that
 * all commands succeeded, Processing reads those fields, scales with the Bitmap resizing
 * constructor and saves in the chosen format. Failures end the process through Environment.Exit
 * with code 1, and finished work ends it with code 0.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using static ProjetoFramewrorkCLI.infraestrutura.HandlersCLI;

namespace RedimsImageCLI.main
{
    public class RedimsImageMain
    {
        private static int countImagesGeneric;

        /// <summary>
        /// Parsing has to run before Processing, because Processing works only from the fields the
        /// handlers fill in; without it every field keeps its default and the size check in
        /// Processing exits.
        /// </summary>
        public void Init(string[] args)
        {
            //■■■■■ register comands ■■■■■
            handlers.Add(new HandlersCLI("w", commandWidth, relevant.optional, "dims width image redims", "number integer"));
            // Here "h" means height; help is reached through the longer "help" switch registered
            // below.
            handlers.Add(new HandlersCLI("h", commandHeight, relevant.optional, "dims height image redims", "number integer"));
            handlers.Add(new HandlersCLI("in", commandGetNameImageOriginal, relevant.optional, "input image original","" ));
            handlers.Add(new HandlersCLI("out", commandNameImageRedims, relevant.optional, "output image to redims", "text"));
            // pw and ph take a percentage, so 50 means half of the source dimension; when set,
            // they replace w and h for each image.
            handlers.Add(new HandlersCLI("pw", commandWidthPrctg, relevant.optional, "prtg (%) of width image redims, relative as original image", "number double"));
            handlers.Add(new HandlersCLI("ph", commandHeightPrctg, relevant.optional, "prtg (%) of height image redims, relative as original image", "number double"));
            // The all switch only sets a flag; its value is ignored.
            handlers.Add(new HandlersCLI("all", commandAllImageRedims, relevant.optional, "all images in directory current will be redims", "string"));
            handlers.Add(new HandlersCLI("r", commandRenameImageRedims, relevant.optional, "name of imagem redims", "text"));
            handlers.Add(new HandlersCLI("f", commandFormatImage, relevant.optional, "format to image redims", "PNG,JPEG, or BMP"));
            // help, register and saveHelp go to shared routines in HandlersCLI and Utils instead
            // of methods of this class.
            handlers.Add(new HandlersCLI("help", HandlersCLI.commandHelp, relevant.optional, "help usage cli", ""));
            handlers.Add(new HandlersCLI("register", Utils.RegistryCLI, relevant.optional, "register this cli to call anyWhere directory", ""));
            handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, relevant.optional, "save in file README.txt the usage this cli", ""));

            //■■■■■ process the commands ■■■■■
            HandlersCLI.GetPropertiesOfCommands(handlers, args);

            //■■■■■ processing ■■■■■
            if (HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
                Processing();
            }
        }
        /// <summary>
        /// Every branch that does work ends the process itself; only the case with neither -all nor
        /// an output name returns here without doing anything.
        /// </summary>
        private void Processing()
        {
            //■■■■■ imageOriginal + dims ■■■■■
            if ((width <= 0 || height <= 0) && (prcWidth == 0 || prcHeight == 0))
            {
                // The check passes only when both pixel sizes are positive or both percentages are
                // nonzero: -w50 -h50 and -pw50 -ph25 pass, but -w50 -ph25 stops here because
                // height is 0 and prcWidth is 0.
                Console.WriteLine($"width: {width} , height: {height}, prctg width: {prcWidth}%, prctg height: {prcHeight}%, is invalid to determinate dimensions os images outupt");
                Environment.Exit(1);
            }

            //■■■■■ only one image ■■■■■
            if (!allImages && nameNewImage != null)
            {
                try
                {
                    Bitmap imageOriginal = new Bitmap(nameImageOriginal);
                    // A percentage replaces the pixel size, and the int cast truncates: a
                    // 640-pixel-wide source with -pw50 gives 320, and 33.3% of 100 gives 33.
                    if (prcWidth != 0)
                        width = (int)(imageOriginal.Width * (prcWidth / 100));
                    if (prcHeight != 0)
                        height = (int)(imageOriginal.Height * (prcHeight / 100));
                    // This constructor stretches the whole source to exactly width by height, so
                    // the two values set the aspect ratio independently of the source.
                    Bitmap imagem = new Bitmap(imageOriginal, width, height);
                    // FileMode.Create replaces any existing file with that name, including the
                    // placeholder PNG that commandNameImageRedims may have written.
                    FileStream fileImage = new FileStream(nameNewImage, FileMode.Create, FileAccess.Write); ;
                    // The encoding comes from formatImages, PNG by default, whatever extension
                    // nameNewImage has.
                    imagem.Save(fileImage, formatImages);
                    fileImage.Close();
                    Console.WriteLine($"image redims to: {width}x{height}, name: {nameNewImage}");
                    Environment.Exit(0);
                }
                catch (Exception exp)
                {
                    Console.WriteLine($"error in processing image. msg error:  {exp.Message}");
                    Environment.Exit(1);
                }
            }

            //■■■■■ all images ■■■■■
            else if (allImages)
            {
                //■■■■■ get files in directory current ■■■■■
                string directoryCurrent = Directory.GetCurrentDirectory();
                // The listing is taken once, before any output is written, so resized files
                // created by the loop below are not picked up as inputs in the same run.
                DirectoryInfo dirInfo = new DirectoryInfo(directoryCurrent);
                FileInfo[] filesInDirectory = dirInfo.GetFiles();
                List<FileInfo> images = new List<FileInfo>();

                //■■■■■ images to process ■■■■■
                if (filesInDirectory.Length != 0)
                {
                    // Only .png, .jpeg, .jpg and .bmp are picked up; the comparison is
                    // case-insensitive.
                    for (int i = 0; i < filesInDirectory.Length; i++)
                        if (filesInDirectory[i].Extension.ToLower() == ".png" || filesInDirectory[i].Extension.ToLower() == ".jpeg" || filesInDirectory[i].Extension.ToLower() == ".jpg" || filesInDirectory[i].Extension.ToLower() == ".bmp")
                            images.Add(filesInDirectory[i]);

                    //■■■■■ processing ■■■■■
                    if (images != null && images.Count > 0)
                    {
                        for (int i = 0; i < images.Count; i++)
                        {
                            // Named once this image's own width and height are computed.
                            string nameGeneric = "";
                            try
                            {
                                // The source is read through its own stream so that both streams
                                // and both bitmaps can be closed before the next image is opened.
                                FileStream fileImageStream = new FileStream(images[i].FullName, FileMode.Open, FileAccess.Read);
                                Bitmap imageOrig = new Bitmap(fileImageStream);
                                // width and height are fields, so with percentages each image
                                // overwrites them with its own result, and the output name and log
                                // line use that result; without percentages every image gets the
                                // same -w/-h size.
                                if (prcWidth != 0)
                                    width = (int)(imageOrig.Width * (prcWidth / 100));
                                if (prcHeight != 0)
                                    height = (int)(imageOrig.Height * (prcHeight / 100));
                                nameGeneric = GetNameGenericImage(images[i]);
                                // Outputs are written to the current directory; FileMode.Create
                                // replaces an earlier output with the same name.
                                FileStream fileImgRedims = new FileStream(nameGeneric, FileMode.Create, FileAccess.Write);
                                Bitmap imgRedims = new Bitmap(imageOrig, width, height);
                                imgRedims.Save(fileImgRedims, formatImages);
                                fileImgRedims.Close();
                                fileImageStream.Close();
                                imgRedims.Dispose();
                                imageOrig.Dispose();
                            }
                            catch (Exception exp)
                            {
                                // A single failure ends the whole run with code 1: images after it
                                // are left unprocessed, while outputs already written stay on
                                // disk.
                                Console.WriteLine($"error in processing image: {images[i].Name}... msg error: {exp.Message}");
                                Environment.Exit(1);
                            }
                            Console.WriteLine($"image: {images[i].Name}, redims to: {nameGeneric}, {width}x{height}");
                        }
                        Console.WriteLine("all images redims.");
                        Environment.Exit(0);
                    }

                    //■■■■■ no images to process ■■■■■
                    else
                    {
                        // A directory with files but none of the four extensions ends the same way
                        // as an empty one, with code 1.
                        Console.WriteLine($"none images to redims, this directory: {directoryCurrent}");
                        Environment.Exit(1);
                    }
                }
                else
                {
                    Console.WriteLine($"none images to redims, this directory: {directoryCurrent}");
                    Environment.Exit(1);
                }
            }
        }//end execute
        /// <summary>
        /// Builds the output name from the source name and the current width and height: photo.png
        /// resized to 320x240 becomes photo_320xx240.png, and the source extension is kept with its
        /// original case while the encoding follows formatImages.
        /// </summary>
        private string GetNameGenericImage(FileInfo fileImageInfo)
        {
            string name = fileImageInfo.Name;
            // Only the trailing extension is removed from the name.
            name = Path.GetFileNameWithoutExtension(name);
            return name + "_" + width.ToString() + "xx" + height.ToString() + fileImageInfo.Extension;
        }

        #region handlersComands
        /// <summary>
        /// When TryParse fails, width is left at 0, the help text is printed and the process exits
        /// with code 1; zero or negative numbers parse and are left to the size check in
        /// Processing.
        /// </summary>
        private bool commandWidth(string command)
        {
            bool isIntWidth = Int32.TryParse(command, out width);
            if (!isIntWidth)
            {
                Console.WriteLine("new width to image is invalid");
                HandlersCLI.commandHelp("");
                Environment.Exit(1);
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Same as commandWidth, for height.
        /// </summary>
        private bool commandHeight(string command)
        {
            bool isIntHeight = Int32.TryParse(command, out height);
            if (!isIntHeight)
            {
                Console.WriteLine("new height to image is invalid");
                HandlersCLI.commandHelp("");
                Environment.Exit(1);
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// A name without a dot gets .png appended, and a 100x100 white PNG is written under that
        /// name at once, during argument parsing; a later single-image resize replaces it through
        /// FileMode.Create. A name with a dot is stored as given.
        /// </summary>
        private bool commandNameImageRedims(string command)
        {
            if (command.IndexOf(".") == -1)
            {
                command += ".png";
                Bitmap bitmap = new Bitmap(100, 100);
                Graphics graph = Graphics.FromImage(bitmap);
                graph.FillRectangle(Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
                FileStream fileStream = new FileStream(command, FileMode.Create, FileAccess.Write);
                bitmap.Save(fileStream, ImageFormat.Png);
                fileStream.Close();
                nameNewImage = command;
                return true;
            }
            else if (command != null && command != "")
            {
                nameNewImage = command;
                return true;
            }
            else
                return false;
        }
        private bool commandWidthPrctg(string command)
        {
            // Utils.FormatDoubleEntry turns the text into a number and this handler always reports
            // success, so a result of 0 leaves the percentage unset.
            prcWidth = Utils.FormatDoubleEntry(command);
            return true;
        }
        private bool commandHeightPrctg(string command)
        {
            prcHeight = Utils.FormatDoubleEntry(command);
            return true;
        }
        private bool commandAllImageRedims(string command)
        {
            allImages = true;
            return true;
        }
        private bool commandRenameImageRedims(string command)
        {
            // Sets the same field as -out, without writing the placeholder file, so the
            // single-image path uses whichever of the two handlers stored its value last.
            if (command.IndexOf(".") == -1)
            {
                command += ".png";
                nameNewImage = command;
                return true;
            }
            else
            {
                nameNewImage = command;
                return true;
            }
        }
        /// <summary>
        /// The format name is checked case-insensitively against PNG, JPEG and BMP; anything else
        /// ends the process with exit code 1.
        /// </summary>
        private bool commandFormatImage(string command)
        {
            List<string> formatsImages = new List<string> { "PNG", "JPEG", "BMP" };
            //■■■■■ verifying if format of image is okay ■■■■■
            if (formatsImages.FindIndex(k => k.Equals(command.ToUpper())) == -1)
            {
                Console.WriteLine("format invalid to image, must be: png, jpeg, bmp");
                Environment.Exit(1);
            }

            switch (command.ToUpper())
            {
                case "PNG":
                    // formatImages is the value passed to Bitmap.Save in both the single-image and
                    // the all-images path.
                    formatImages = ImageFormat.Png;
                    extensionFormatImagem = "PNG";
                    return true;
                case "JPEG":
                    formatImages = ImageFormat.Jpeg;
                    extensionFormatImagem = "JPEG";
                    return true;
                case "BMP":
                    formatImages = ImageFormat.Bmp;
                    extensionFormatImagem = "BMP";
                    return true;
                default:
                    formatImages = ImageFormat.Png;
                    extensionFormatImagem = "PNG";
                    return true;
            }
        }
        /// <summary>
        /// Utils.VerifyIfExistsFile receives the name by ref, so on success the name it may have
        /// rewritten is the one stored. Otherwise an empty name exits, and a non-empty one must
        /// equal a file name in the current directory exactly, with case-sensitive Equals, or the
        /// process exits with code 1; an empty directory makes the handler return false instead.
        /// </summary>
        private bool commandGetNameImageOriginal(string command)
        {
            //■■■■■ get name image without dir ■■■■■
            string diretorioAtual = Directory.GetCurrentDirectory();
            if (Utils.VerifyIfExistsFile(diretorioAtual, ref command))
            {
                nameImageOriginal = command;
                return true;
            }
            else
            {
                if (string.IsNullOrEmpty(command))
                {
                    Console.WriteLine($"image file: {nameImageOriginal} dont exists, in current directory. enter with a existent input image to redims");
                    Environment.Exit(1);
                }
                nameImageOriginal = command;
                DirectoryInfo directoryInfo = new DirectoryInfo(Directory.GetCurrentDirectory());
                FileInfo[] fileInfos = directoryInfo.GetFiles();
                if (fileInfos.Length != 0)
                {
                    List<FileInfo> inFiles = fileInfos.ToList();
                    if (inFiles.FindIndex(k => k.Name.Equals(nameImageOriginal)) == -1)
                    {
                        Console.WriteLine($"image file: {nameImageOriginal} dont exists, in current directory. enter with a existent input image to redims");
                        Environment.Exit(1);
                    }
                    return true;
                }
                else
                    return false;
            }
        }
        #endregion

        #region atributos
        List<Bitmap> imagensRedimensionar = new List<Bitmap>();
        /// <summary>
        /// Target size in pixels; 0 means not given, and Processing treats any value of 0 or below
        /// as missing.
        /// </summary>
        private int width = 0;
        private int height = 0;
        /// <summary>
        /// Percent of the source size; 0 means not given.
        /// </summary>
        private double prcWidth = 0;
        private double prcHeight = 0;
        private ImageFormat formatImages = ImageFormat.Png;
        private string extensionFormatImagem = "PNG";
        /// <summary>
        /// Output path for single-image mode; while it is null and -all is absent, Processing does
        /// nothing.
        /// </summary>
        private string nameNewImage = null;
        private string nameImageOriginal = null;
        private bool allImages = false;
        List<HandlersCLI> handlers = new List<HandlersCLI>();
        private string nameImageGeneric = "image";
        #endregion
    }//end class
}//end namespace
