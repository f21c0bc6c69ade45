/*
 * Converts one image file, or every file in the current directory with a listed image extension,
 * into PNG, JPEG, GIF, BMP or an icon file. The constructor registers option handlers with
 * HandlersCLI, and their callbacks fill the shared fields: input path, output path, output format
 * and the all-images flag. If every handler reports success, Processing reads those fields,
 * converts, and ends the process with exit code 0, or 1 on a reported failure. Both the -out
 * extension and the -f value write formatOut and formatText, so whichever callback runs later
 * decides the format. SaveImage writes through the GDI+ encoder, except for icons, which it wraps
 * in an icon header itself.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Permissions;

namespace convertImage.main
{
    public class ConvertImageMain
    {
        #region attributes

        /// <summary>
        /// Option definitions passed to HandlersCLI; each one pairs an option name with the
        /// callback that receives its value.
        /// </summary>
        List<HandlersCLI> handlers = new List<HandlersCLI>();
        /// <summary>
        /// image a ser convertida
        /// </summary>
        string imageIN = "";
        /// <summary>
        /// imagem apos a conversao.
        /// </summary>
        string imageOut = "";
        /// <summary>
        /// txt quando a imagem for anonima (sem nome)
        /// </summary>
        string nameFileImageAnonimous = "imageConverted";
        /// <summary>
        /// contador das imagens anonimas, para numerar.
        /// </summary>
        int countImageAnonimous = 0;
        /// <summary>
        /// format da imagem que querer gerar apos a conversao.
        /// </summary>
        ImageFormat formatOut = ImageFormat.Png;
        /// <summary>
        /// formato da imagem, usado quando a imagem for anonima (sem nome)
        /// </summary>
        string formatText = "png";
        /// <summary>
        /// verifica se foi solicitado a conversao de todas imagens da pasta atual.
        /// </summary>
        bool isAllImaages = false;
        #endregion

        public ConvertImageMain(string[] args)
        {
            handlers.Add(new HandlersCLI("in", commandGetImageName, HandlersCLI.relevant.optional, 
                "image input to convert", ""));
            handlers.Add(new HandlersCLI("out", commandGetImageOut, HandlersCLI.relevant.optional,
                    "image output converted", ""));
            handlers.Add(new HandlersCLI("f", commandGetFormatImageConvert, HandlersCLI.relevant.optional,
                    "format of the image converted", ""));
            handlers.Add(new HandlersCLI("all", commandIsAll, HandlersCLI.relevant.optional,
                    "all images of the current directory will be converted", ""));
            handlers.Add(new HandlersCLI("register", Utils.RegistryCLI, HandlersCLI.relevant.optional,
                    "register the cli into OS Windows, to call anywhere", ""));
            handlers.Add(new HandlersCLI("h", HandlersCLI.commandHelp, HandlersCLI.relevant.optional,
                    "help, how to usage the cli", ""));
            handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, HandlersCLI.relevant.optional,
                    "save in file README.txt the usage this cli", ""));

            Utils.IncludeExampleUsage("convertImage -inImageInput.png -outImageOutput -fbmp",
                    "convert image ImageInput.png to ImageOutPut.gif, format: gif");

            // The handler callbacks are the only code that sets imageIN, imageOut, formatOut,
            // formatText and isAllImaages, so Processing has to run after the handlers have been
            // processed.
            HandlersCLI.GetPropertiesOfCommands(handlers, args);
            if (!HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
                Console.WriteLine(@"fail into processing commands entry");
                Environment.Exit(1);
            }
            else
            {
                Processing();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Every branch ends with Environment.Exit, so the constructor never returns normally.
        /// Single mode writes imageIN to imageOut, and directory mode writes each match to the next
        /// numbered name.
        /// </summary>
        private void Processing()
        {
            if (!isAllImaages)
            {
                // With no output name, a numbered one is generated from formatText. With the
                // defaults this gives imageConverted0.png.
                if (imageOut == "null" || imageOut == "")
                {
                    imageOut = GetNameFileAnonimous();
                }
                // The input is decoded once from the stream and copied before the stream closes,
                // so the output may even replace the input file.
                FileStream file2 = new FileStream(imageIN, FileMode.Open, FileAccess.Read);
                System.Drawing.Bitmap newImage = new Bitmap(file2);
                Bitmap copy = new Bitmap(newImage);
                file2.Close();
                // FileMode.Create truncates any existing file at imageOut rather than failing.
                file2 = new FileStream(imageOut, FileMode.Create, FileAccess.Write);
                SaveImage(copy, file2);
                file2.Close();
                Console.WriteLine(@"image: {0} convert to: {1}", imageIN, imageOut);
                Environment.Exit(0);
            }
            else
            {
                //obtaim all images from directory.
                string currentDr = Directory.GetCurrentDirectory();
                // GetFiles without a pattern lists only files directly in this folder, not
                // subfolders. The array is a snapshot, so files written by the loop below are not
                // converted again.
                FileInfo[] fileInfos = new DirectoryInfo(currentDr).GetFiles();
                // An empty folder and a folder with no matching images both end with exit code 1,
                // but with different messages.
                if (fileInfos.Length != 0)
                {
                    List<string> imagesExtension = new List<string>()
                    {
                        ".png", ".jpeg", ".jpg", ".gif", ".bmp", ".icon"
                    };
                    List<FileInfo> imagesDirAct = new List<FileInfo>();

                    for (int i = 0; i<fileInfos.Length;i++)
                    {
                        // The comparison is lowercased, and only these exact extensions match. For
                        // example, ".ico" files are not picked up.
                        if (imagesExtension.Contains(fileInfos[i].Extension.ToLower()))
                        {
                            imagesDirAct.Add(fileInfos[i]);
                        }
                    }
                    //check in the current directory if exists images
                    if (imagesDirAct.Count > 0)
                    {
                        // Output names ignore the input names and come from the counter. With
                        // -fgif, three inputs become imageConverted0.gif, imageConverted1.gif and
                        // imageConverted2.gif, overwriting files of those names.
                        foreach(FileInfo fileInfo in imagesDirAct)
                        {
                            FileStream file2 = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
                            Bitmap bitmap = new Bitmap(file2);
                            // The decoded bitmap is copied, so the input stream can be closed
                            // before saving.
                            Bitmap copy = new Bitmap(bitmap);
                            file2.Close();
                            string imageOut1 = GetNameFileAnonimous();
                            file2 = new FileStream(imageOut1, FileMode.Create, FileAccess.Write);
                            SaveImage(copy, file2);
                            file2.Close();
                            // Both bitmaps are disposed each iteration, so GDI+ resources are
                            // released one file at a time rather than held for the whole folder.
                            bitmap.Dispose();
                            copy.Dispose();
                            Console.WriteLine(@"image: {0} converted to: {1}",fileInfo.Name, imageOut1);
                        }
                        Console.WriteLine("all images processed");
                        Environment.Exit(0);
                    }
                    else
                    {
                        Console.WriteLine("none images found.");
                        Environment.Exit(1);
                    }


                }
                else
                {
                    Console.WriteLine(@"this directory: {0} is empty! none files found", currentDr);
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// GDI+ has no icon encoder, so an icon is written as an .ico whose one entry holds the
        /// image as PNG.
        /// </summary>
        private void SaveImage(Bitmap image, Stream output)
        {
            // Every format except Icon goes straight to the GDI+ encoder.
            if (!formatOut.Equals(ImageFormat.Icon))
            {
                image.Save(output, formatOut);
                return;
            }
            // The PNG is encoded into memory first because the directory entry must state its byte
            // length before the data is written.
            MemoryStream png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            BinaryWriter bw = new BinaryWriter(output);
            bw.Write((short)0); //reserved
            bw.Write((short)1); //image type, 1 = icon
            bw.Write((short)1); //number of images
            // For example, a 48×300 image writes 48 for width and 0 for height.
            bw.Write((byte)(image.Width < 256 ? image.Width : 0)); //width, 0 = 256 or more
            bw.Write((byte)(image.Height < 256 ? image.Height : 0)); //height, 0 = 256 or more
            bw.Write((short)0); //number of colors, reserved
            bw.Write((short)0); //color planes
            bw.Write((short)32); //bits per pixel
            bw.Write((int)png.Length); //size of image data
            // The three header shorts take 6 bytes. The entry takes 16 bytes: two size bytes, then
            // three shorts, then two ints. That gives 22.
            bw.Write(22); //offset of image data, after the header and the one entry
            bw.Write(png.ToArray());
            // The BinaryWriter is flushed but not disposed, so the output stream stays open for
            // the caller to close.
            bw.Flush();
        }

        /// <summary>
        /// The counter is post-incremented, so the first name uses 0. With formatText "icon", the
        /// name ends in ".icon", for example imageConverted0.icon.
        /// </summary>
        private string GetNameFileAnonimous()
        {
            return this.nameFileImageAnonimous + (this.countImageAnonimous++) + "." + this.formatText;
        }

        /// <summary>
        /// The option's value is ignored; its presence alone selects directory mode.
        /// </summary>
        private bool commandIsAll(string command)
        {
            this.isAllImaages = true;
            return true;
        }
        private bool commandGetImageName(string commandd)
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            // The name is passed by ref, so the value stored in imageIN and printed is whatever
            // VerifyIfExistsFile leaves in it. A missing file ends the process with code 1.
            if (!Utils.VerifyIfExistsFile(currentDirectory, ref commandd))
            {
                Console.WriteLine(@"file: {0} dont exists!", commandd);
                Environment.Exit(1);
                return false;
            }
            else
            {
                imageIN = commandd;
                return true;
            }
        }

        private bool commandGetImageOut(string command)
        {
            // A name without a dot gets ".png" appended and forces PNG. For example, "photo"
            // becomes photo.png.
            if (command.IndexOf(".") == -1)
            {
                command = command + ".png";
                this.imageOut = command;
                this.formatText = "png";
                formatOut = ImageFormat.Png;
                return true;
            }
            else
            {
                // The extension is everything after the last dot. For example, "a.b.png" yields
                // "png".
                string commandFormatText = command.Substring(command.LastIndexOf(".") + 1);
                // formatText keeps the extension's original case; only the switch comparison is
                // lowercased. For example, "out.GIF" stores "GIF" and selects GIF.
                this.formatText = commandFormatText;
                this.imageOut = command;
                // Only these spellings are accepted. For example, "out.jpg" falls to the default
                // and exits with code 1.
                switch (commandFormatText.ToLower())
                {
                    case "png":
                        formatOut = ImageFormat.Png;
                        return true;

                    case "jpeg":
                        formatOut = ImageFormat.Jpeg;
                        return true;

                    case "gif":
                        formatOut = ImageFormat.Gif;
                        return true;

                    case "bmp":
                        formatOut = ImageFormat.Bmp;
                        return true;

                    case "icon":
                        formatOut = ImageFormat.Icon;
                        return true;

                    default:
                        Console.WriteLine("image extension: {0} dont suport by this cli", commandFormatText);
                        Environment.Exit(1);
                        return false;
                }
            }
        }
        private bool commandGetFormatImageConvert(string commandd)
        {
            // The value is lowercased before matching, and both formatOut and formatText are set,
            // so later anonymous names use this extension. An unknown value, such as "jpg", prints
            // help and exits with code 1.
            switch (commandd.ToLower())
            {
                case "png":
                    formatOut = ImageFormat.Png;
                    formatText = "png";
                    return true;

                case "jpeg":
                    formatOut = ImageFormat.Jpeg;
                    formatText = "jpeg";
                    return true;

                case "gif":
                    formatOut = ImageFormat.Gif;
                    formatText = "gif";
                    return true;

                case "bmp":
                    formatOut = ImageFormat.Bmp;
                    formatText = "bmp";
                    return true;

                case "icon":
                    formatOut = ImageFormat.Icon;
                    formatText = "icon";
                    return true;

                default:
                    Console.WriteLine("image extension: {0} dont suport by this cli", commandd);
                    HandlersCLI.commandHelp("");
                    Environment.Exit(1);
                    return false;
            }
        }
    }
}
