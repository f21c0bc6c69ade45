/*
 * Converts raster images into single-image ICO files, driven by command-line options. The
 * constructor registers one handler per option and passes the list and the arguments to
 * HandlersCLI; the option handlers then fill the fields below. Processing reads those fields and
 * either converts one named input to one named output, or converts every supported image in the
 * current directory to numbered names. SaveIco scales the image to a square bitmap, encodes it as
 * PNG and wraps it in a 22-byte ICO header. Every path that finishes, successful or not, ends the
 * process through Environment.Exit rather than returning.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace generateIcoImage.Main
{
    public class GenerateIcoMain
    {
        /// <summary>
        /// Option handlers in registration order; the same list is used first for parsing and then
        /// for the success check.
        /// </summary>
        private List<HandlersCLI> handlers = new List<HandlersCLI>(); 
        /// <summary>
        /// Stays empty unless the in option handler runs; Processing treats the empty string as a
        /// missing input name.
        /// </summary>
        private string nameFileIn = "";
        private string nameFileOut = "";
        /// <summary>
        /// Zero means no size was given, and SaveIco then keeps the input image's own width.
        /// </summary>
        private int width = 0;
        private int height = 0;
        /// <summary>
        /// Set only by the all option; it switches Processing to whole-directory mode, where in and
        /// out are not checked.
        /// </summary>
        private bool allImages = false;
        /// <summary>
        /// Base name and counter for generated output names in directory mode, combined by
        /// GetNameImageAnonimous.
        /// </summary>
        private string nameBaseImageAnonimous = "imgOutPut";
        private int countImagesAnonimous = 0;

        public GenerateIcoMain(string[] args)
        {
            // Every option is registered as optional, so required values such as in and out are
            // checked later in Processing.
            handlers.Add(new HandlersCLI("in", commandGetNameImageINPUT, HandlersCLI.relevant.optional, "name image input", ""));
            handlers.Add(new HandlersCLI("out", commandGetNameImageOUTPUT, HandlersCLI.relevant.optional, "naem image output", ""));
            handlers.Add(new HandlersCLI("w", commandGetWIDTH, HandlersCLI.relevant.optional, "width of output image", ""));
            handlers.Add(new HandlersCLI("h", commandGetHEIGHT, HandlersCLI.relevant.optional, "height output image", ""));
            handlers.Add(new HandlersCLI("all", commandAllImages, HandlersCLI.relevant.optional, "all images in current directory are be input images", ""));

            handlers.Add(new HandlersCLI("help", HandlersCLI.commandHelp, HandlersCLI.relevant.optional, "help to how to usage", ""));
            handlers.Add(new HandlersCLI("register", Utils.RegistryCLI, HandlersCLI.relevant.optional, "register this in OS", ""));
            handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, HandlersCLI.relevant.optional, "save in file README.txt the usage this cli", ""));

            // The handlers must all be registered before this call, because it receives the
            // finished list.
            HandlersCLI.GetPropertiesOfCommands(handlers, args);

            // On success Processing runs and the process exits with code 0; if any handler failed,
            // usage is printed and it exits with code 1, so construction ends the process on both
            // branches.
            if(HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
                Processing();
                System.Environment.Exit(0);
            }
            else
            {
                System.Console.WriteLine("there is errors in commands"); 
                HandlersCLI.commandHelp("");
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// The two branches are exclusive on allImages. In directory mode the emptiness test counts
        /// every file, not only images, so a directory holding just a .txt file prints no per-file
        /// line, still reports all images processing and exits with code 0.
        /// </summary>
        private void Processing()
        {
            if (!allImages)
            {
                if (nameFileIn == "")
                {
                    System.Console.WriteLine("must be a name of input file.");
                    HandlersCLI.commandHelp("");
                    System.Environment.Exit(1);
                }

                if (nameFileOut == "")
                {
                    System.Console.WriteLine("must be a name of output file.");
                    HandlersCLI.commandHelp("");
                    System.Environment.Exit(1);
                }

                SaveIco(nameFileIn, nameFileOut, width, height);

                System.Console.WriteLine("image: {0} save as:  {1}", nameFileIn, nameFileOut);

                System.Environment.Exit(0);
            }
            else if (allImages)
            {
                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(System.IO.Directory.GetCurrentDirectory());

                System.IO.FileInfo[] files = directory.GetFiles();

                if (files.Length != 0)
                {
                    for (int countFiles = 0; countFiles < files.Length; countFiles++)
                    {
                        // The extension is lowered first, so PHOTO.PNG is accepted as .png.
                        if (TypeImageInputValid(files[countFiles].Extension.ToLower()))
                        {
                            string nameOutImage = GetNameImageAnonimous();
                            SaveIco(files[countFiles].FullName, nameOutImage, width, height);

                            System.Console.WriteLine("image: {0} saved as: {1} size output image not changes, continue being size of input image",
                                files[countFiles].Name, nameOutImage);
                        }
                    }

                    System.Console.WriteLine("all images processing");
                    System.Environment.Exit(0);
                }
                else
                {
                    System.Console.WriteLine("none file in this current directory");
                    System.Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// The match is exact, so callers must pass a lowercase extension with its leading dot;
        /// anything else, including an empty extension, returns false.
        /// </summary>
        private bool TypeImageInputValid(string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpeg":
                case ".jpg":
                case ".gif":
                case ".bmp":
                    return true;

                default:
                     return false;
            }
        }

        /// <summary>
        /// Only size sets the output dimensions, and the icon is always size by size. Example: a
        /// 64-pixel-wide input with size 0 becomes 64x64; with size 32 it is scaled to 32x32
        /// whatever its height.
        /// </summary>
        private void SaveIco(string nameFileInput, string nameFileImageICO, int size, int hght)
        {
            System.IO.FileStream fs = new System.IO.FileStream(nameFileInput, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.Drawing.Bitmap image0 = new System.Drawing.Bitmap(fs);
            if (size <= 0)
            {
                size = image0.Width;
            }
            // This constructor scales image0 to the requested square size.
            System.Drawing.Bitmap image1 = new System.Drawing.Bitmap(image0, new System.Drawing.Size(size, size));
            // The stream stays open until the resized copy is built from the bitmap read from it.
            fs.Close();

            using (var msImg = new MemoryStream())
            using (var msIco = new MemoryStream())
            {
                // The PNG bytes must exist before the header, because their length is written into
                // the directory entry.
                image1.Save(msImg, System.Drawing.Imaging.ImageFormat.Png);

                using (var bw = new BinaryWriter(msIco))
                {
                    // The data offset written below is 22 because the file has a 6-byte header
                    // followed by one 16-byte directory entry.
                    bw.Write((short)0); //0-1 reserved
                    bw.Write((short)1); //2-3 image type, 1 = icon, 2 = cursor
                    bw.Write((short)1); //4-5 number of images
                    // Width and height are single bytes, so 256 and more are written as 0.
                    bw.Write((byte)(size < 256 ? size : 0)); //6 image width
                    bw.Write((byte)(size < 256 ? size : 0)); //7 image height
                    bw.Write((byte)0); //8 number of colors
                    bw.Write((byte)0); //9 reserved
                    bw.Write((short)0); //10-11 color planes
                    bw.Write((short)32); //12-13 bits per pixel
                    // The length is cast to int to fill the 4-byte size field.
                    bw.Write((int)msImg.Length); //14-17 size of image data
                    bw.Write(22); //18-21 offset of image data
                    bw.Write(msImg.ToArray()); // write image data
                    bw.Flush();

                    // The file is written only once the header and data are complete in memory; an
                    // existing file of that name is overwritten.
                    File.WriteAllBytes(nameFileImageICO, msIco.ToArray());
                }
            }
            image0.Dispose();
            image1.Dispose();
        }

        private string GetNameImageAnonimous()
        {
            // Post-increment: the first call returns imgOutPut0.ico and the next imgOutPut1.ico.
            // The counter starts at 0 on every run, so a later run writes the same names again.
            return nameBaseImageAnonimous + countImagesAnonimous++ + ".ico";
        }






        #region Handlers Commands

        private bool commandGetNameImageINPUT(string command)
        {
            // The name is passed by ref, so the stored name is whatever value the check leaves in
            // command.
            if (Utils.VerifyIfExistsFile(System.IO.Directory.GetCurrentDirectory(), ref command))
            {
                nameFileIn = command;
                return true;
            }
            else 
            {
                System.Console.WriteLine("file: {0} in directory: {1} dont exist.", command, System.IO.Directory.GetCurrentDirectory());
                // A missing input ends the process here with code 1; the return below is not
                // reached.
                System.Environment.Exit(1);
                return false;
            }
        }

        /// <summary>
        /// Example: icon1 becomes icon1.ico. With a dot, the name is cut at its first dot, so
        /// icon1.png becomes icon1.ico and my.icon.png becomes my.ico. The existence check uses the
        /// name as given, before this rewrite.
        /// </summary>
        private bool commandGetNameImageOUTPUT(string command)
        {
            if(command.IndexOf(".") == -1) 
            {
                nameFileOut = command + ".ico";
                return true;
            }
            else if (Utils.VerifyIfExistsFile(System.IO.Directory.GetCurrentDirectory(), ref command))
            {
                Utils.Procced("y","n");
                nameFileOut = command;
            } 
            else
            {
                nameFileOut = command;
            }
            int findIndex = nameFileOut.IndexOf('.');
            if (findIndex != -1)
            {
                nameFileOut = nameFileOut.Substring(0, findIndex);
                nameFileOut += ".ico";
            }
            return true;
        }

        private bool commandGetWIDTH(string command)
        {
            // Any integer parses, including zero or a negative value, which makes SaveIco fall
            // back to the input width; text that is not an integer exits with code 1.
            if (int.TryParse(command, out width))
            {
                return true;
            }
            else 
            {
                System.Console.WriteLine("width: {0} is invalide to operation", command);
                System.Environment.Exit(1);
                return false;
            }
        }

        private bool commandGetHEIGHT(string command)
        {
            // Parsed like the width; SaveIco receives it, but the icon is sized from width alone.
            if(int.TryParse(command, out height))
            {
                return true;
            }
            else 
            {
                System.Console.WriteLine("height: {0} is invalide to operation", command);
                System.Environment.Exit(1);
                return false;
            }
        }

        private bool commandAllImages(string command)
        {
            // The argument value is ignored; the option's presence alone selects directory mode.
            allImages = true;

            return true;
        }
        #endregion Commands
    }
}
