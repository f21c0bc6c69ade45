/*
 * Converts images on disk to gray, or keeps one colour channel and averages the other two, and
 * writes the result as JPEG. The constructor registers option handlers whose callbacks set the
 * private fields, hands the arguments to HandlersCLI, and then calls Processing. Processing reads
 * those fields to choose single-file or whole-directory mode and a filter. The four static filters
 * share one pattern: lock the pixels as 32-bit ARGB, copy them into a managed array, rewrite the
 * colour bytes, copy them back and unlock. The run ends through Environment.Exit, with code 0 on
 * success and 1 on each reported error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ProjetoFramewrorkCLI.infraestrutura;

namespace toImageGray.main
{

    public class ToGrayScaleMain
    {
        /// <summary>
        /// Option table handed to HandlersCLI; each entry pairs an option name with a callback that
        /// takes a string and returns bool.
        /// </summary>
        private List<HandlersCLI> handlers = new List<HandlersCLI>();

        /// <summary>
        /// Mode and file names set by the option callbacks; an empty name means the option was not
        /// given, which Processing checks in single-file mode.
        /// </summary>
        private bool isAllFiles = false;
        private string nameINPUTFile = "";
        private string nameOUTPUTFile = "";
        /// <summary>
        /// Prefix and running counter for the numbered output names of directory mode; the prefix
        /// also keeps those outputs from being read back as inputs.
        /// </summary>
        private string nameImageAnonimous = "imageGray";
        private int countImagesAnonimous = 0;

        /// <summary>
        /// Filter flags; if more than one is set, Processing honours red first, then green, then
        /// blue, and uses gray only when none is set.
        /// </summary>
        private bool isRedScale = false;
        private bool isGreenScale = false;
        private bool isBlueScale = false;

        public ToGrayScaleMain(string[] args)
        {
            // Each option's value arrives as the string argument of its callback. All nine options
            // are optional, so the checks for required names happen later, in Processing.
            handlers.Add(new HandlersCLI("in", new HandlersCLI.Handler(commandGetINPUTFile), HandlersCLI.relevant.optional, "input file to convert in gray scale", ""));
            handlers.Add(new HandlersCLI("out", new HandlersCLI.Handler(commandGetOUTPUTFile), HandlersCLI.relevant.optional, "output file, in gray scale", ""));
            handlers.Add(new HandlersCLI("all", new HandlersCLI.Handler(commandAllFiles), HandlersCLI.relevant.optional, "convert all images in current directory", ""));
            handlers.Add(new HandlersCLI("red", new HandlersCLI.Handler(commandRedScale), HandlersCLI.relevant.optional, "convert images to red scale", ""));
            handlers.Add(new HandlersCLI("green", new HandlersCLI.Handler(commandGreenScale), HandlersCLI.relevant.optional, "convert images to green scale", ""));
            handlers.Add(new HandlersCLI("blue", new HandlersCLI.Handler(commandBlueScale), HandlersCLI.relevant.optional, "convert images to blue scale", ""));
            handlers.Add(new HandlersCLI("help", new HandlersCLI.Handler(HandlersCLI.commandHelp), HandlersCLI.relevant.optional, "help how usage this cli", ""));
            handlers.Add(new HandlersCLI("register", new HandlersCLI.Handler(Utils.RegistryCLI), HandlersCLI.relevant.optional, "register this cli in OS Windows", ""));
            handlers.Add(new HandlersCLI("saveHelp", new HandlersCLI.Handler(HandlersCLI.commandSaveUsageInTextFile), HandlersCLI.relevant.optional, "save in file README.txt the usage this cli", ""));

            Utils.IncludeExampleUsage(@".\toImageGray.exe -inImage1.png -outImageGray1.png", @"convert a Image1.png to a gray image: ImageGray1.png (formats in  valids: png,jpeg,gif, bmp; format out: jpeg)");

            // The command callbacks are the only writers of the mode and name fields, so
            // Processing must run after the arguments are handed over here.
            HandlersCLI.GetPropertiesOfCommands(handlers, args);
            if (!HandlersCLI.AllComandsProcessingSucessly(handlers))
            {
                Console.WriteLine("error in to get commands of this cli");
                Environment.Exit(1);
            }
            else
            {
                Processing();
                Environment.Exit(0);
            }
        }

        private void Processing()
        {
            // Single-file mode needs both names. The output always holds JPEG data, whatever
            // extension its name carries, so -outimageGray.png still receives JPEG.
            if (!isAllFiles)
            {
                try
                {
                    if (nameINPUTFile == "")
                    {
                        Console.WriteLine("you must be to enter with a name of image INPUT to convert.");
                        Environment.Exit(1);
                    }
                    if (nameOUTPUTFile == "")
                    {
                        Console.WriteLine("you must be to enter with a name of image OUTPUT to convert.");
                        Environment.Exit(1);
                    }

                    System.IO.FileStream fsImageINPUT = new System.IO.FileStream(nameINPUTFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    Bitmap bitmap = new Bitmap(fsImageINPUT);
                    if (isRedScale)
                    {
                        ImageRedScale(ref bitmap);
                    }
                    else if (isGreenScale)
                    {
                        ImageGreenScale(ref bitmap);
                    }
                    else if (isBlueScale)
                    {
                        ImageBlueScale(ref bitmap);
                    }
                    else
                    {
                        ImageGrayScale(ref bitmap);
                    }


                    // The output file is created, or truncated, only once the image is converted, so
                    // a bad input leaves an existing output as it was.
                    System.IO.FileStream fsImageOUTPUT = new System.IO.FileStream(nameOUTPUTFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    bitmap.Save(fsImageOUTPUT, System.Drawing.Imaging.ImageFormat.Jpeg);

                    // The input stream stays open until after Save, since a Bitmap built from a
                    // stream may read from it during its lifetime.
                    fsImageINPUT.Close();
                    fsImageOUTPUT.Close();

                    Console.WriteLine("image: {0} converted to gray scale, to image: {1}.", nameINPUTFile, nameOUTPUTFile);
                    Environment.Exit(0);
                }
                catch (Exception e)
                {
                    // Any exception, such as a missing file or unreadable image data, prints its
                    // message and exits with code 1.
                    Console.WriteLine("Error processing " + e.Message);
                    Environment.Exit(1);
                }
            }
            else if (isAllFiles)
            {
                try
                {
                    // Directory mode scans the process's current directory, not the program's
                    // folder. GetFiles without a pattern lists only the top level, not subfolders.
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(System.IO.Directory.GetCurrentDirectory());
                    System.IO.FileInfo[] files = d.GetFiles();

                    if (files.Length > 0)
                    {
                        // The listing is filtered first, so the number of image files can be
                        // checked before anything is written.
                        List<System.IO.FileInfo> filesImagens = new List<System.IO.FileInfo>();
                        for (int i = 0; i < files.Length; i++)
                        {
                            // The match is on the lowercased extension, so ".PNG" and ".jpg" files
                            // are taken too. Numbered outputs of an earlier run are not, since this
                            // run writes over them.
                            if (isFormatImageFile(files[i].Extension.ToLower()) && !(files[i].Name.StartsWith(nameImageAnonimous) && files[i].Extension == ".jpeg"))
                            {
                                filesImagens.Add(files[i]);
                            }
                        }

                        if (filesImagens.Count > 0)
                        {
                            // Each input gets the next numbered name, so the first three images,
                            // in the order GetFiles returned them, become imageGray0.jpeg,
                            // imageGray1.jpeg and imageGray2.jpeg.
                            for (int i = 0; i < filesImagens.Count; i++)
                            {
                                String nameFileOUTPUT = getAnonimousImage();

                                System.IO.FileStream fsImageINPUT = new System.IO.FileStream(filesImagens[i].FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                                System.IO.FileStream fsImageOUTPUT = new System.IO.FileStream(nameFileOUTPUT, System.IO.FileMode.Create, System.IO.FileAccess.Write);

                                Bitmap bitmap = new Bitmap(fsImageINPUT);

                                if (isRedScale)
                                {
                                    ImageRedScale(ref bitmap);
                                }
                                else if (isGreenScale)
                                {
                                    ImageGreenScale(ref bitmap);
                                }
                                else if (isBlueScale)
                                {
                                    ImageBlueScale(ref bitmap);
                                }
                                else
                                {
                                    ImageGrayScale(ref bitmap);
                                }

                                bitmap.Save(fsImageOUTPUT, System.Drawing.Imaging.ImageFormat.Jpeg);
                                // Disposed per file, so each decoded image is released before the
                                // next one is loaded.
                                bitmap.Dispose();

                                fsImageINPUT.Close();
                                fsImageOUTPUT.Close();

                                Console.WriteLine("image: {0} converted in gray scale, image to {1}.", filesImagens[i].Name, nameFileOUTPUT);
                            }

                            Console.WriteLine("all images processed.");
                            Environment.Exit(0);
                        }
                        else
                        {
                            // Files exist, but none has an accepted extension; this exits with
                            // code 1, as an empty directory does.
                            Console.WriteLine("there is none images in directory: {0}", System.IO.Directory.GetCurrentDirectory());
                            Environment.Exit(1);
                        }
                    }
                    else
                    {
                        Console.WriteLine("there is none files in directory: {0}", System.IO.Directory.GetCurrentDirectory());
                        Environment.Exit(1);
                    }
                }
                catch (Exception e)
                {
                    // An exception on any file stops the loop; outputs already written stay on
                    // disk.
                    Console.WriteLine("Error processing " + e.Message);
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Expects a lowercased extension that includes the dot, as FileInfo.Extension gives it; a
        /// name with no extension yields an empty string and is rejected.
        /// </summary>
        private bool isFormatImageFile(string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpeg":
                case ".jpg":
                case ".bmp":
                case ".gif":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The post-increment uses the current counter and then advances it: with the counter at 0
        /// this returns imageGray0.jpeg and leaves 1. The counter belongs to the instance and
        /// starts at 0 on each run.
        /// </summary>
        private string getAnonimousImage()
        {
            return nameImageAnonimous + (countImagesAnonimous++) + ".jpeg"; 
        }

        /// <summary>
        /// Sets blue, green and red of each pixel to their plain mean and leaves alpha as read,
        /// changing the bitmap in place; the ref parameter is never reassigned. Integer division
        /// truncates, so 100, 100 and 101 give 301/3 = 100.
        /// </summary>
        public static void ImageGrayScale(ref Bitmap image)
        {
            // Locking as Format32bppArgb gives four bytes per pixel in blue, green, red, alpha
            // order, whatever the source format was.
            System.Drawing.Imaging.BitmapData bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr Scan0 = bmData.Scan0;
            // The whole buffer size: row stride times height; rows of four-byte pixels need no
            // padding.
            int bytes = Math.Abs(bmData.Stride) * image.Height;
            byte[] pixels = new byte[bytes];

            // Working on a managed copy lets the pixel bytes be indexed as an array rather than
            // through the raw pointer.
            Marshal.Copy(Scan0, pixels, 0, bytes);

            // Steps one pixel, four bytes, at a time from the start of the buffer.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                // The alpha byte of the last pixel is the final byte of the buffer, so every
                // pixel passes this check.
                if ((i + 3) < pixels.Length)
                {
                    // The byte sum is promoted to int, so it cannot wrap; for example 200+100+60 =
                    // 360, and 360/3 = 120.
                    byte average = (byte)((pixels[i] + pixels[i + 1] + pixels[i + 2]) / 3);

                    pixels[i] = average;
                    pixels[i + 1] = average;
                    pixels[i + 2] = average;
                }
            }

            // The copy back must come before UnlockBits; after unlocking, Scan0 no longer refers
            // to the image's pixels.
            Marshal.Copy(pixels, 0, Scan0, bytes);

            image.UnlockBits(bmData);
        }

        /// <summary>
        /// Follows the same lock, copy and unlock steps as ImageGrayScale. Colour remains only
        /// where red differs from the blue-green average, so R=200 with B=G=50 stays red.
        /// </summary>
        public static void ImageRedScale(ref Bitmap image)
        {
            System.Drawing.Imaging.BitmapData bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr Scan0 = bmData.Scan0;
            int bytes = Math.Abs(bmData.Stride) * image.Height;
            byte[] pixels = new byte[bytes];

            Marshal.Copy(Scan0, pixels, 0, bytes);

            for (int i = 0; i < pixels.Length; i += 4)
            {
                if ((i + 3) < pixels.Length)
                {
                    // In Format32bppArgb memory order is blue, green, red, so this averages blue
                    // and green and keeps red. For example, B=100 and G=60 become 80 each. The
                    // byte sum is promoted to int, so it cannot overflow.
                    byte average = (byte)((pixels[i] + pixels[i + 1]) / 2);
                    pixels[i] = average;
                    pixels[i + 1] = average;
                }
            }

            Marshal.Copy(pixels, 0, Scan0, bytes);

            image.UnlockBits(bmData);
        }

        /// <summary>
        /// Keeps green (i+1) and replaces blue (i) and red (i+2) with their average; for example,
        /// B=40 and R=90 both become 65. The sum is an int, so it cannot overflow.
        /// </summary>
        public static void ImageGreenScale(ref Bitmap image)
        {
            System.Drawing.Imaging.BitmapData bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr Scan0 = bmData.Scan0;
            int bytes = Math.Abs(bmData.Stride) * image.Height;
            byte[] pixels = new byte[bytes];

            Marshal.Copy(Scan0, pixels, 0, bytes);

            for (int i = 0; i < pixels.Length; i += 4)
            {
                if ((i + 3) < pixels.Length)
                {
                    byte average = (byte)((pixels[i] + pixels[i + 2]) / 2);
                    pixels[i] = average;
                    pixels[i + 2] = average;
                }
            }

            Marshal.Copy(pixels, 0, Scan0, bytes);

            image.UnlockBits(bmData);
        }

        /// <summary>
        /// Grays green and red the same way; for example, G=30 and R=255 give 285/2 = 142 after
        /// truncation.
        /// </summary>
        public static void ImageBlueScale(ref Bitmap image)
        {
            System.Drawing.Imaging.BitmapData bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr Scan0 = bmData.Scan0;
            int bytes = Math.Abs(bmData.Stride) * image.Height;
            byte[] pixels = new byte[bytes];

            Marshal.Copy(Scan0, pixels, 0, bytes);

            for (int i = 0; i < pixels.Length; i += 4)
            {
                if ((i + 3) < pixels.Length)
                {
                    // Averages green (i+1) and red (i+2) and leaves blue (i) untouched.
                    byte average = (byte)((pixels[i + 1] + pixels[i + 2]) / 2);
                    pixels[i + 1] = average;
                    pixels[i + 2] = average;
                }
            }

            Marshal.Copy(pixels, 0, Scan0, bytes);

            image.UnlockBits(bmData);
        }


        /// <summary>
        /// The ref call may rewrite command, and the stored name is the value left after it; a
        /// missing file prints a message and ends the process with code 1.
        /// </summary>
        private bool commandGetINPUTFile(string command)
        {
            if (Utils.VerifyIfExistsFile(System.IO.Directory.GetCurrentDirectory(), ref command))
            {
                nameINPUTFile = command;
                return true;
            }
            else
            {
                Console.WriteLine("file: {0} dont exists in current directory", command);
                Environment.Exit(1);
                return false;
            }
        }

        /// <summary>
        /// Each branch that returns accepts the name and returns true. Where a dot is present, the
        /// stored name is the value that the ref call leaves, and an existing file first goes
        /// through Utils.Procced with y and n.
        /// </summary>
        private bool commandGetOUTPUTFile(string command)
        {
            // A name with no dot gets ".jpeg" appended, since the data written is JPEG.
            if (command.IndexOf(".") == -1)
            {
                nameOUTPUTFile = command + ".jpeg";
                return true;
            }
            else if (!Utils.VerifyIfExistsFile(System.IO.Directory.GetCurrentDirectory(), ref command))
            {
                nameOUTPUTFile = command;
                return true;
            }
            else
            {
                Console.WriteLine("output file: {0} exists. do you want to override this file?", command);
                Utils.Procced("y", "n");
                nameOUTPUTFile = command;
                return true;
            }
        }

        /// <summary>
        /// These option callbacks ignore their value; the option's presence alone sets the flag,
        /// and nothing in this class clears it.
        /// </summary>
        private bool commandAllFiles(string command)
        {
            isAllFiles = true;
            return true;
        }

        private bool commandRedScale(string command)
        {
            isRedScale = true;
            return true;
        }

        private bool commandGreenScale(string command)
        {
            isGreenScale = true;
            return true;
        }

        private bool commandBlueScale(string command)
        {
            isBlueScale = true;
            return true;
        }
    }
}
