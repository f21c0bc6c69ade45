/*
 * Reduces images to a fixed RGB palette and writes them as PNG: each pixel becomes the nearest
 * color of an even grid whose size is set by a bit count. MainChangePalete registers command
 * handlers whose callbacks fill the instance fields (input and output names, the all-files flag,
 * the bit count), and Processing reads those fields only when HandlersCLI reports that every
 * command succeeded. Processing converts one input file, or every accepted image in the current
 * directory under numbered names. GeneratePalete builds the palette, with
 * GetMasksBitsRGBformatImageFile sizing each channel, and CriaUmConversoDeCores maps each distinct
 * image color once before the pixels are rewritten through that map. Each branch of Processing
 * ends the process through Environment.Exit, with code 0 on success and 1 on error.
 */
using ProjetoFramewrorkCLI.infraestrutura;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace changePalete.main
{
    /// <summary>
    /// One instance holds one run's settings; the handler callbacks are its instance methods, so
    /// the same instance must do both the parsing and the processing.
    /// </summary>
    public class MaintToPalete
    {
        /// <summary>
        /// Filled in MainChangePalete; HandlersCLI receives this list along with the arguments and
        /// reports whether all commands succeeded.
        /// </summary>
        List<HandlersCLI> handlers = new List<HandlersCLI>();
        /// <summary>
        /// Both names stay empty unless the in and out handlers set them; in single-file mode an
        /// empty name makes the FileStream constructor throw, which ends in the catch with exit
        /// code 1.
        /// </summary>
        string fileNameINPUT = "";
        string fileNameOUTPUT = "";
        /// <summary>
        /// Set by the all handler; selects the current-directory mode, in which the output name is
        /// not used.
        /// </summary>
        bool isAllFiles = false;
        /// <summary>
        /// Target colors; Processing regenerates this from nBitsCoresPaleta before converting
        /// anything.
        /// </summary>
        List<Color> paleta = new List<Color>();
        /// <summary>
        /// Total bits shared among R, G and B, so 8 gives 2^8 = 256 palette colors.
        /// </summary>
        int nBitsCoresPaleta = 0;

        /// <summary>
        /// Prefix and counter for the numbered outputs of all-files mode; the counter starts at 0
        /// on every run.
        /// </summary>
        string nameFileImageAnonimous = "image";
        int contadorFilesAnonimous = 0;

        /// <summary>
        /// Registers the handlers, lets HandlersCLI process the arguments, and starts Processing
        /// only if every command succeeded.
        /// </summary>
        public void MainChangePalete(string[] args)
        {
            // Only b is marked obrigatory; in, out and all are optional, so single-file mode can
            // reach Processing with an empty input or output name.
            handlers.Add(new HandlersCLI("in", this.commandGetINPUTFile, HandlersCLI.relevant.optional, "input file to convert in gray scale", ""));
            handlers.Add(new HandlersCLI("out", this.commandGetOUTPUTFile, HandlersCLI.relevant.optional, "output file, in gray scale", ""));
            handlers.Add(new HandlersCLI("all", this.commandAllFiles, HandlersCLI.relevant.optional, "convert all images in current directory", ""));
            // commandGetBitsCorPalete reads this value as a count of bits: the test passes b8,
            // which GeneratePalete turns into 256 colors.
            handlers.Add(new HandlersCLI("b", this.commandGetBitsCorPalete, HandlersCLI.relevant.obrigatory, "bits color of palete output, such as 16 (4 bits),256 (8 bits), 65536 (16 bits), etc...", "number integer"));
            handlers.Add(new HandlersCLI("help", HandlersCLI.commandHelp, HandlersCLI.relevant.optional, "help how usage this cli", ""));
            handlers.Add(new HandlersCLI("register", Utils.RegistryCLI, HandlersCLI.relevant.optional, "register this cli in OS Windows", ""));
            handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, HandlersCLI.relevant.optional, "save in file README.txt the usage this cli", ""));

            // Processing depends on the fields the callbacks set, so this call must come first.
            HandlersCLI.GetPropertiesOfCommands(handlers, args);

            if (HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
                this.Processing();
            }
        }
        /// <summary>
        /// Converts one file when isAllFiles is false, otherwise every accepted image in the
        /// current directory; both paths share the scan, map and rewrite steps.
        /// </summary>
        private void Processing()
        {
            if (!isAllFiles)
            {
                try
                {
                    // A Bitmap decoded from a stream needs that stream open while it is used,
                    // which is why input is closed only after Save.
                    FileStream input = new FileStream(fileNameINPUT, FileMode.Open, FileAccess.Read);

                    Bitmap bitmap = new Bitmap(input);
                    // SetPixel refuses indexed images, so those are converted on a 32 bit copy.
                    if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
                        bitmap = new Bitmap(bitmap);

                    List<Color> colorsImage = new List<Color>();
                    // Scans column by column; GetPixel returns full ARGB values, so colors that
                    // differ only in alpha are kept as separate entries.
                    for (int i = 0; i < bitmap.Width; i++)
                    {
                        for (int j = 0; j < bitmap.Height; j++)
                        {
                            Color pixel = bitmap.GetPixel(i, j);
                            if (!colorsImage.Contains(pixel))
                            {
                                colorsImage.Add(pixel);
                            }
                        }
                    }

                    paleta = MaintToPalete.GeneratePalete(nBitsCoresPaleta);

                    Dictionary<Color, Color> conversionsColors =
                        this.CriaUmConversoDeCores(colorsImage, paleta);

                    //faz a conversão do paleta para o destino.
                    for (int i = 0; i < bitmap.Width; i++)
                    {
                        for (int j = 0; j < bitmap.Height; j++)
                        {
                            // Every pixel color is a key, since the map was built from this same
                            // bitmap; each pixel is read before it is written, so no converted
                            // color is looked up.
                            bitmap.SetPixel(i,j,conversionsColors[bitmap.GetPixel(i, j)]);
                        }
                    }
                    // The output is created only once the image is converted, so a bad input
                    // leaves an existing output as it was.
                    FileStream output = new FileStream(fileNameOUTPUT, FileMode.Create, FileAccess.Write);
                    // PNG data is written whatever extension the output name has.
                    bitmap.Save(output, ImageFormat.Png);

                    input.Close();
                    output.Close();

                    Console.WriteLine("image: {0} convert to image: {1}, in a palete of {2} bits of depth",fileNameINPUT, fileNameOUTPUT,nBitsCoresPaleta);
                    Environment.Exit(0);//terminou sem erro e feliz;
                }
                catch (Exception ex)
                {
                    // Any failure, including an empty input or output name or an undecodable
                    // image, ends here with exit code 1.
                    Console.WriteLine("error in processing image: {0}, message error: {1}",fileNameINPUT , ex.Message);
                    Environment.Exit(1);//terminou com erro.
                }
            }
            else if (isAllFiles)
            {

                try
                {
                    //lê todos arquivos que encontra.
                    DirectoryInfo directoryInfo = new DirectoryInfo(Directory.GetCurrentDirectory());
                    // GetFiles returns an array filled before any output is written, so images
                    // created during this run are not picked up.
                    FileInfo[] allFilesCurrentDirectory = directoryInfo.GetFiles();
                    List<FileInfo> allImagesCurrentDirectory = new List<FileInfo>();

                    // Counts every file, not only images; the extension check comes below.
                    if(allFilesCurrentDirectory.Length > 0)
                    {
                        // One palette serves every image in the directory.
                        paleta = MaintToPalete.GeneratePalete(nBitsCoresPaleta);

                        for (int i = 0; i < allFilesCurrentDirectory.Length; i++)
                        {
                            // The extension is lowercased first, so ".PNG" matches too. Only
                            // ".png", ".jpeg", ".jpg" and ".bmp" are accepted. Numbered outputs of an
                            // earlier run with these bits are not, since this run writes over them.
                            if(ValidImageFile(allFilesCurrentDirectory[i].Extension.ToLower()) && !(allFilesCurrentDirectory[i].Name.StartsWith(nameFileImageAnonimous) && allFilesCurrentDirectory[i].Name.EndsWith("palete" + nBitsCoresPaleta + "bits.png")))
                            {
                                allImagesCurrentDirectory.Add(allFilesCurrentDirectory[i]);
                            }
                        }

                        if(allImagesCurrentDirectory.Count > 0)
                        {
                            for (int i = 0; i < allImagesCurrentDirectory.Count; i++)
                            {
                                //loop anonimos outputs of filenames.
                                string nameOutput = this.getAnonimousNameFile();
                                // The output file is created before the image is decoded, so a
                                // decode failure leaves that file behind and ends the whole run.
                                FileStream input = new FileStream(allImagesCurrentDirectory[i].FullName, FileMode.Open, FileAccess.Read);
                                FileStream output = new FileStream(nameOutput, FileMode.Create, FileAccess.Write);

                                Bitmap bitmap = new Bitmap(input);
                                if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
                                    bitmap = new Bitmap(bitmap);

                                // Distinct colors are gathered per image, so each image gets its
                                // own map to the shared palette.
                                List<Color> colorsImage = new List<Color>();
                                for (int k = 0; k < bitmap.Width; k++)
                                {
                                    for (int j = 0; j < bitmap.Height; j++)
                                    {
                                        Color pixel = bitmap.GetPixel(k, j);
                                        if (!colorsImage.Contains(pixel))
                                        {
                                            colorsImage.Add(pixel);
                                        }
                                    }
                                }

                                Dictionary<Color, Color> conversionsColors =
                                   this.CriaUmConversoDeCores(colorsImage, paleta);

                                //faz a conversão do paleta para o destino.
                                for (int k = 0; k < bitmap.Width; k++)
                                {
                                    for (int j = 0; j < bitmap.Height; j++)
                                    {
                                        bitmap.SetPixel(k, j, conversionsColors[bitmap.GetPixel(k, j)]);
                                    }
                                }
                                bitmap.Save(output, ImageFormat.Png);
                                // Disposed before input closes, because the bitmap may still read
                                // from that stream.
                                bitmap.Dispose();

                                input.Close();
                                output.Close();
                                Console.WriteLine("image: {0} convert to image: {1}, in a palete of {2} bits of depth", allImagesCurrentDirectory[i], nameOutput, nBitsCoresPaleta);
                            }

                            Console.WriteLine("all images with suport format (png,jpeg,bmp) processed. ");
                            Environment.Exit(0);
                        }
                        else
                        {
                            // Reached when files exist but none has an accepted extension, or the
                            // only images are earlier numbered outputs for this bit count.
                            Console.WriteLine("directory: {0} dont have none image file", Directory.GetCurrentDirectory());
                            Environment.Exit(1);
                        }
                    }
                    else
                    {
                        Console.WriteLine("directory: {0} dont have none file", Directory.GetCurrentDirectory());
                        Environment.Exit(1);
                    }

                    FileStream input_ = new FileStream(fileNameINPUT, FileMode.Open, FileAccess.Read);
                    FileStream output_ = new FileStream(fileNameINPUT, FileMode.Open, FileAccess.Read);

                    Bitmap bitmap_ = new Bitmap(input_);

                    List<Color> colorsImage_ = new List<Color>();
                    for (int i = 0; i < bitmap_.Width; i++)
                    {
                        for (int j = 0; j < bitmap_.Height; j++)
                        {
                            Color pixel = bitmap_.GetPixel(i, j);
                            if (!colorsImage_.Contains(pixel))
                            {
                                colorsImage_.Add(pixel);
                            }
                        }
                    }


                    Dictionary<Color, Color> conversionsColors_ =
                        this.CriaUmConversoDeCores(colorsImage_, paleta);

                    //faz a conversão do paleta para o destino.
                    for (int i = 0; i < bitmap_.Width; i++)
                    {
                        for (int j = 0; j < bitmap_.Height; j++)
                        {
                            bitmap_.SetPixel(i, j, conversionsColors_[bitmap_.GetPixel(i, j)]);
                        }
                    }
                    bitmap_.Save(output_, ImageFormat.Png);

                    input_.Close();
                    output_.Close();

                    Console.WriteLine("image: {0} convert to image: {1}, in a palete of {2} bits of depth", fileNameINPUT, fileNameOUTPUT, nBitsCoresPaleta);
                    Environment.Exit(0);//terminou sem erro e feliz;

                }
                catch (Exception ex)
                {
                    // An exception on any image stops the run with code 1; outputs already written
                    // stay on disk.
                    Console.WriteLine("error in processing image: {0}, message error: {1}", fileNameINPUT, ex.Message);
                    Environment.Exit(1);//terminou com erro.
                }
            }
        }
        /// <summary>
        /// Maps each original color to the palette color at the smallest Euclidean RGB distance;
        /// alpha is left out of the distance and every palette color is opaque, so transparent
        /// pixels come out opaque. The search compares every distinct color with every palette
        /// color.
        /// </summary>
        private Dictionary<Color, Color> CriaUmConversoDeCores(List<Color> colorsPaletaOriginal,List<Color> paleta)
        {
            Dictionary<Color, Color> conversions = new Dictionary<Color, Color>();
            //pegar a menor distancia de uma cor original para uma cor da paleta destino.
            
            List<Color> paletasInUse = new List<Color>();

            for (int i = 0; i < colorsPaletaOriginal.Count; i++)
            {
                // Larger than any possible RGB distance, sqrt(3 × 255²) ≈ 441.7, so the first
                // palette color always replaces it.
                double dist = 1000000;
                double d = dist;
                // Stays 0 if paleta is empty, and paleta[0] then throws
                // ArgumentOutOfRangeException.
                int indexMinDistance = 0;

                for (int j = 0; j < paleta.Count; j++)
                {
                    Color color1 = colorsPaletaOriginal[i];
                    Color color2 = paleta[j];

                    d = Math.Sqrt((color1.R - color2.R) * (color1.R - color2.R)
                        + (color1.G - color2.G) * (color1.G - color2.G)
                        + (color1.B - color2.B) * (color1.B - color2.B));

                    // Strict less-than keeps the earliest palette index on ties: with 8 bits,
                    // pixel (18,0,0) is 18 away from both (0,0,0) and (36,0,0) and maps to
                    // (0,0,0).
                    if (d < dist)
                    {
                        dist = d;
                        indexMinDistance = j;
                    }
                }

                // Add cannot meet a repeated key, because the caller passes colors already made
                // distinct.
                conversions.Add(colorsPaletaOriginal[i], paleta[indexMinDistance]);
                int index = paletasInUse.FindIndex((k) =>
                {
                    return k.R == paleta[indexMinDistance].R && k.G == paleta[indexMinDistance].G && k.B == paleta[indexMinDistance].B;
                });

                if (index == -1)
                {
                    paletasInUse.Add(paleta[indexMinDistance]);
                }
            }
            
            return conversions;
        }
        /// <summary>
        /// Builds a regular grid of maskRed × maskGreen × maskBlue colors with red outermost and
        /// blue innermost; with 8 bits the channels have 8, 8 and 4 levels, giving 256 colors at
        /// index (r × 8 + g) × 4 + b.
        /// </summary>
        public static List<Color> GeneratePalete(int bitsPalheta)
        {
            double maxByteColor = 255;
            List<Color> paleta = new List<Color>();
            int maskRed = 0;
            int maskGreen = 0;
            int maskBlue = 0;

            // The three values come back as level counts per channel, each a power of two.
            GetMasksBitsRGBformatImageFile(bitsPalheta, ref maskRed, ref maskGreen, ref maskBlue);

            for (int i = 0; i < maskRed; i++)
            {
                for (int j = 0; j < maskGreen; j++)
                {
                    for (int k = 0; k < maskBlue; k++)
                    {
                        Color original = Color.FromArgb(i, j, k);

                        //multiplico com o fator de desnormalizacao das escalas, o ultimo nivel e 255
                        int r = (int)(i * (maxByteColor / Math.Max(maskRed - 1, 1)));
                        // Levels are spread from 0 to 255 and truncated: 4 blue levels step by 85
                        // (0, 85, 170, 255); 8 red levels step by about 36.43, so level 1 is 36
                        // and level 2 is 72. Max(..., 1) avoids dividing by zero when a channel
                        // has one level, and that level stays 0.
                        int g = (int)(j * (maxByteColor / Math.Max(maskGreen - 1, 1)));
                        int b = (int)(k * (maxByteColor / Math.Max(maskBlue - 1, 1)));

                        Color novoRGB = Color.FromArgb(255, r, g, b);

                        paleta.Add(novoRGB);
                    }
                }
            }

            return paleta;
        }
        /// <summary>
        /// Starts each channel at bitsPalheta / 3 bits, then adds the bits still missing to red first
        /// and green second. With 8 bits: 2, 2, 2 makes 6, then red 3 makes 7, then green 3 makes 8;
        /// with 6 bits: 2, 2, 2.
        /// </summary>
        static void GetMasksBitsRGBformatImageFile(int bitsPalheta, ref int maskRed, ref int maskGreen, ref int maskBlue)
        {
            int countBitsPaletaInUse = bitsPalheta;
            // Integer division truncates: 8 / 3 = 2, which leaves 2 bits to hand out, and 16 / 3 =
            // 5, which leaves 1 bit, so red gets 6 and the channels have 64, 32 and 32 levels.
            int divisorPalhetaForBitRed = bitsPalheta / 3;
            int divisorPalhetaForBitGreen = bitsPalheta / 3;
            int divisorPalhetaForBitBlue = bitsPalheta / 3; ;

            // The remainder bitsPalheta − 3 × (bitsPalheta / 3) is at most 2, so the loop below
            // adds to red, or to red and green, and stops before blue; for zero or negative counts
            // it does not run.
            countBitsPaletaInUse = divisorPalhetaForBitRed + divisorPalhetaForBitGreen + divisorPalhetaForBitBlue;

            //a partir de uma quantidade de bits todados, forma uma paleta para todos os tonds possíveis.
            while (countBitsPaletaInUse < bitsPalheta)
            {
                divisorPalhetaForBitRed++;
                countBitsPaletaInUse++;

                if (countBitsPaletaInUse >= bitsPalheta)
                {
                    break;
                }

                divisorPalhetaForBitGreen++;
                countBitsPaletaInUse++;

                if (countBitsPaletaInUse >= bitsPalheta)
                {
                    break;
                }

                divisorPalhetaForBitBlue++;
                countBitsPaletaInUse++;

                if (countBitsPaletaInUse >= countBitsPaletaInUse)
                {
                    break;
                }
            }

            // With 0 bits every channel gets 2^0 = 1 level, so the palette is black alone.
            maskRed = (int)Math.Pow(2, divisorPalhetaForBitRed);
            maskGreen = (int)Math.Pow(2, divisorPalhetaForBitGreen);
            maskBlue = (int)Math.Pow(2, divisorPalhetaForBitBlue);
        }
        bool ValidImageFile(string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpeg":
                case ".jpg":
                case ".bmp":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// The post-increment returns the current counter and then advances it: with 8 bits the
        /// first two calls give image0palete8bits.png and image1palete8bits.png, written in the
        /// current directory.
        /// </summary>
        string getAnonimousNameFile()
        {
            return (nameFileImageAnonimous + contadorFilesAnonimous++) + "palete" + nBitsCoresPaleta + "bits.png";
        }
        bool commandGetBitsCorPalete(string command)
        {
            // A non-integer ends the process with code 1; Exit does not return, so the return
            // after it is never reached.
            if (!int.TryParse(command, out this.nBitsCoresPaleta))
            {
                Console.WriteLine("quantity of bits: {0} is invalid, not a integer number!", command);

                Environment.Exit(1);
                return false;
            }
            else
            {
                // Only odd counts are rejected here, so 6, 8 and 0 pass and 7 exits.
                if(nBitsCoresPaleta % 2 != 0)
                {
                    Console.WriteLine("number of bits of colors must be with power of 2!");
                    Environment.Exit(1);
                    return false;
                }
                else
                {
                    // More than 16 bits means more than 65536 palette colors, and each one is
                    // compared with every distinct image color.
                    if(nBitsCoresPaleta > 16)
                    {
                        Console.WriteLine("number of bits is upper of 16 bits, quantity of colors> 65536! continue? (y,n)");
                        Utils.Procced("y", "n");
                        // Processing regenerates paleta from nBitsCoresPaleta, so the palette
                        // built here is not the one used for conversion.
                        this.paleta = MaintToPalete.GeneratePalete(nBitsCoresPaleta);

                        return true;
                    }
                    else
                    {
                        MaintToPalete.GeneratePalete(nBitsCoresPaleta);
                        return true;
                    }
                }
            }            
        }
        bool commandGetINPUTFile(string command)
        {
            // command is passed by ref, so fileNameINPUT gets whatever value the check leaves in
            // it; a missing file returns false without exiting.
            if(Utils.VerifyIfExistsFile(Directory.GetCurrentDirectory(), ref command))
            {
                fileNameINPUT = command;
                return true;
            }
            else
            {
                Console.WriteLine("file: {0} dont exists in directory: {1}", command,Directory.GetCurrentDirectory());
                return false;
            }
        }
        bool commandGetOUTPUTFile(string command)
        {
            // A name with no dot gets .png appended and is accepted with no existence check or
            // prompt, so out1 becomes out1.png and FileMode.Create later replaces any existing
            // out1.png.
            if(command.IndexOf(".") == -1)
            {
                command += ".png";
                fileNameOUTPUT = command;
                return true;
            }
            else if(Utils.VerifyIfExistsFile(Directory.GetCurrentDirectory(), ref command))
            {
                // Existing names that have an extension are announced, and Utils.Procced is called
                // with y and n before the name is accepted.
                Console.WriteLine("file: {0} exists in directory: {1}, override it?",command,Directory.GetCurrentDirectory());
                Utils.Procced("y", "n");
                fileNameOUTPUT = command;
                return true;
            }
            else
            {
                // Each branch returns true, so a bad output name surfaces only when Processing
                // opens the file.
                this.fileNameOUTPUT = Utils.GetFileInDirectoryCurrent(command);
                return true;
            }
        }
        /// <summary>
        /// The value is ignored; calling this is enough to select all-files mode.
        /// </summary>
        bool commandAllFiles(string command)
        {
            isAllFiles = true;
            return true;
        }
    }
}
