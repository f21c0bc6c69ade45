/*
 * Tests the CLI framework's fixed commands, the tools' failure exits, and library methods called
 * in process. FrameworkJobs and ErrorPaths start the tools through Cli.Run and check the exit code
 * and printed text. Rules calls GeneratePalete, RotateImage, the colour scales, the Utils path
 * helpers and the timer directly. The GetFileInDirectoryCurrent test changes the process's current
 * directory and then restores it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using ProjetoFramewrorkCLI.infraestrutura;
using toImageGray.main;
using Xunit;

namespace ImageTools.Tests
{
    public class FrameworkJobs
    {
        [Fact]
        public void Help_lists_every_command_and_the_example_usage()
        {
            var run = Cli.Run("ProjetoFramewrorkCLI", Cli.Folder(), "-help");

            Assert.Equal(0, run.Code);
            foreach (string command in new[] { "-dir:", "-help:", "-saveHelp:", "example usage: ProjetoFramewrorkCLI -dir/tmp" })
                Assert.Contains(command, run.Output);
        }

        [Fact]
        public void SaveHelp_writes_the_usage_to_README_txt()
        {
            string folder = Cli.Folder();

            var run = Cli.Run("ProjetoFramewrorkCLI", folder, "-saveHelp");

            Assert.Equal(0, run.Code);
            // README.txt lands in the tool's working directory, which Run sets to the test folder.
            string readme = File.ReadAllText(Path.Combine(folder, "README.txt"));
            Assert.Contains("-dir:", readme);
            // The README example has no space after the colon, unlike the -help output; each is
            // checked as written.
            Assert.Contains("example usage:ProjetoFramewrorkCLI -dir/tmp", readme);
        }

        [Fact]
        public void Register_reports_the_registration()
        {
            var run = Cli.Run("toImageGray", Cli.Folder(), "-register");

            Assert.Equal(0, run.Code);
            Assert.Contains("cli registred.", run.Output);
        }

        [Fact]
        public void The_example_prints_the_dir_and_the_time_of_the_run()
        {
            string folder = Cli.Folder();

            // The folder path is joined to the flag with no separator, as every option value is in
            // these tests.
            var run = Cli.Run("ProjetoFramewrorkCLI", folder, "-dir" + folder);

            Assert.Equal(0, run.Code);
            Assert.StartsWith(folder + Environment.NewLine + "time: ", run.Output);
        }
    }

    public class ErrorPaths
    {
        [Fact]
        public void A_missing_obrigatory_option_stops_before_any_output()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            // Every crop option except -h is given, so the exit code and message come from the
            // missing -h check alone.
            var crop = Cli.Run("cropImage", folder, "-inimage1.png -outd.png -x2 -y3 -w10");
            Assert.Equal(1, crop.Code);
            Assert.Contains("command: h is obrigatory", crop.Output);

            var palete = Cli.Run("changePalete", folder, "-inimage1.png -outd.png");
            Assert.Contains("command: b is obrigatory", palete.Output);
            // Both runs left only the input behind, so the missing option stops them before any
            // output file is created.
            Assert.Equal(new[] { "image1.png" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName));
        }

        [Fact]
        public void Invalid_values_end_with_exit_code_1()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            // Each run carries one bad value: seven palette bits, a zero crop width, a non-numeric
            // percentage, an unknown format name and a .tga output. The newline is fed to the
            // percentage run's standard input.
            Assert.Equal(1, Cli.Run("changePalete", folder, "-inimage1.png -outp.png -b7").Code);
            Assert.Equal(1, Cli.Run("cropImage", folder, "-inimage1.png -outc.png -x0 -y0 -w0 -h5").Code);
            Assert.Equal(1, Cli.Run("RedimsImageCLI", folder, "-inimage1.png -outr.png -pwabc -ph50", "\n").Code);
            Assert.Equal(1, Cli.Run("rotateImage", folder, "-inimage1.png -outr.png -a45 -fxyz").Code);
            Assert.Equal(1, Cli.Run("convertImage", folder, "-inimage1.png -outx.tga").Code);
        }

        [Fact]
        public void A_missing_input_file_ends_with_exit_code_1()
        {
            var run = Cli.Run("rotateImage", Cli.Folder(), "-inmissing.png -outr.png -a45");

            Assert.Equal(1, run.Code);
            Assert.Contains("missing.png, not found!", run.Output);
        }

        [Fact]
        public void All_in_a_folder_without_images_ends_with_exit_code_1()
        {
            string folder = Cli.Folder();
            // A non-image file keeps the folder from being empty, yet -all still finds no images.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "no image here");

            var run = Cli.Run("toImageGray", folder, "-all");

            Assert.Equal(1, run.Code);
            Assert.Contains("there is none images", run.Output);
        }
    }

    public class Rules
    {
        [Fact]
        public void GeneratePalete_counts_its_colours_by_bits()
        {
            // Counts are 2 to the power of the bits: 4 gives 16, 6 gives 64 and 12 gives 4096.
            Assert.Equal(16, changePalete.main.MaintToPalete.GeneratePalete(4).Count);
            Assert.Equal(64, changePalete.main.MaintToPalete.GeneratePalete(6).Count);
            Assert.Equal(256, changePalete.main.MaintToPalete.GeneratePalete(8).Count);
            Assert.Equal(4096, changePalete.main.MaintToPalete.GeneratePalete(12).Count);
            Assert.Contains(Color.White.ToArgb(), changePalete.main.MaintToPalete.GeneratePalete(8).Select(c => c.ToArgb()));
        }

        [Fact]
        public void RotateImage_fits_the_bounding_box()
        {
            var source = new Bitmap(100, 50);
            source.SetResolution(96, 96);

            Bitmap rotated = rotateImage.rotateImageMain.RotateImage(source, 30);

            // 111x93 is the 100x50 box turned 30 degrees: 100·cos30 + 50·sin30 = 111.6 and
            // 100·sin30 + 50·cos30 = 93.3, with the fractions dropped.
            Assert.Equal(new Size(111, 93), rotated.Size);
        }

        /// <summary>
        /// Matches the scale methods, which take the bitmap by ref, so the check reads pixels from
        /// whatever image is left in the variable.
        /// </summary>
        delegate void Scale(ref Bitmap image);

        /// <summary>
        /// Fills a width x 20 image with Pattern, applies the scale, and compares every pixel with
        /// expected applied to the original colour.
        /// </summary>
        static void AssertScale(Scale scale, int width, Func<Color, Color> expected)
        {
            var image = new Bitmap(width, 20);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < 20; y++)
                    image.SetPixel(x, y, Cli.Pattern(x, y));

            scale(ref image);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < 20; y++)
                    Assert.Equal(expected(Cli.Pattern(x, y)).ToArgb(), image.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void Each_scale_converts_every_pixel_at_any_width()
        {
            foreach (int width in new[] { 30, 32 })
            {
                // Integer division truncates: Pattern(5, 7) = (40, 84, 75) turns grey 199/3 = 66,
                // and the red scale gives (40, 79, 79).
                AssertScale(ToGrayScaleMain.ImageGrayScale, width, c => Color.FromArgb((c.R + c.G + c.B) / 3, (c.R + c.G + c.B) / 3, (c.R + c.G + c.B) / 3));
                AssertScale(ToGrayScaleMain.ImageRedScale, width, c => Color.FromArgb(c.R, (c.G + c.B) / 2, (c.G + c.B) / 2));
                AssertScale(ToGrayScaleMain.ImageGreenScale, width, c => Color.FromArgb((c.R + c.B) / 2, c.G, (c.R + c.B) / 2));
                AssertScale(ToGrayScaleMain.ImageBlueScale, width, c => Color.FromArgb((c.R + c.G) / 2, (c.R + c.G) / 2, c.B));
            }
        }

        [Fact]
        public void ExactDirectory_handles_empty_existing_missing_and_parent_counts()
        {
            string existing = Path.GetTempPath();

            // An empty path gives an empty result. An existing directory comes back unchanged and
            // the second argument is not used. A missing absolute folder also gives an empty
            // result.
            Assert.Equal("", Utils.ExactDirectory("", existing));
            Assert.Equal(existing, Utils.ExactDirectory(existing, "ignored"));
            Assert.Equal("", Utils.ExactDirectory(Path.Combine(existing, Guid.NewGuid().ToString("N")), existing));
            // Each leading ..\ climbs one level from the base C:\a\b\c, and the result ends in a
            // backslash without the trailing name x.
            Assert.Equal(@"C:\a\b\", Utils.ExactDirectory(@"..\x", @"C:\a\b\c"));
            Assert.Equal(@"C:\a\", Utils.ExactDirectory(@"..\..\x", @"C:\a\b\c"));
        }

        [Fact]
        public void GetFileInDirectoryCurrent_matches_file_names_not_the_folder_path()
        {
            string folder = Cli.Folder();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            string current = Directory.GetCurrentDirectory();
            // The current directory is process-wide, so it is restored in finally even when an
            // assertion fails.
            Directory.SetCurrentDirectory(folder);
            try
            {
                // The folder's own path contains imagetools-, so null here shows that only the
                // names of files in the folder are matched.
                Assert.Null(Utils.GetFileInDirectoryCurrent("imagetools"));
                Assert.Equal(Path.Combine(folder, "notes.txt"), Utils.GetFileInDirectoryCurrent("notes"));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        [Fact]
        public void The_timer_measures_at_least_a_known_sleep()
        {
            var timer = new parser.TemporizadorParaDesempenho();

            timer.Begin();
            Thread.Sleep(1000);
            timer.End();

            // The 1000 ms sleep sets the lower bound, so GetTime counts milliseconds. The 5000
            // ceiling leaves room for a slow machine.
            Assert.InRange(timer.GetTime(), 1000, 5000);
        }
    }
}
