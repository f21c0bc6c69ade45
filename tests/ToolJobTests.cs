/*
 * Runs each image tool end to end. Each test draws inputs with Cli, starts the tool's exe on them,
 * then loads the written files to check their size, format, pixels or names. The tools are driven
 * in two modes: a single -in/-out image, and -all over every image in the folder, which writes
 * numbered or size-named outputs. GenerateIcoImageJobs.AssertIco checks the ICO layout for both
 * generateIcoImage and convertImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace ImageTools.Tests
{
    public class ChangePaleteJobs
    {
        [Fact]
        public void One_image_takes_only_colours_of_the_palette()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("changePalete", folder, "-inimage1.png -outp.png -b8");

            Assert.Equal(0, run.Code);
            // The expected set is the 8-bit palette from GeneratePalete, 256 colours as ARGB ints,
            // and every output pixel must be one of them.
            var palette = new HashSet<int>(changePalete.main.MaintToPalete.GeneratePalete(8).Select(c => c.ToArgb()));
            var result = Cli.Load(folder, "p.png");
            Assert.Equal(new Size(64, 40), result.Size);
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 40; y++)
                    Assert.Contains(result.GetPixel(x, y).ToArgb(), palette);
        }

        [Fact]
        public void All_images_get_numbered_names_indexed_ones_too()
        {
            string folder = Cli.TwoImages();
            // An 8-bit indexed BMP joins the two PNGs, so -all must also take a paletted input of
            // another format.
            new Bitmap(8, 8, PixelFormat.Format8bppIndexed).Save(Path.Combine(folder, "c.bmp"), ImageFormat.Bmp);

            var run = Cli.Run("changePalete", folder, "-all -b4");

            Assert.Equal(0, run.Code);
            // The numbering order is not fixed, so the outputs are told apart by width: c.bmp 8,
            // b.png 12 and a.png 20.
            var widths = new[] { "image0palete4bits.png", "image1palete4bits.png", "image2palete4bits.png" }.Select(n => Cli.Load(folder, n).Width);
            Assert.Equal(new[] { 8, 12, 20 }, widths.OrderBy(w => w));

            var again = Cli.Run("changePalete", folder, "-all -b4");

            Assert.Equal(0, again.Code);
            // A second run must not create a fourth numbered file, so the first run's outputs are
            // not taken up again as new inputs.
            Assert.False(File.Exists(Path.Combine(folder, "image3palete4bits.png")));
        }
    }

    public class ConvertImageJobs
    {
        [Fact]
        public void One_image_found_without_its_extension_takes_the_format_of_the_out_name()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            // The -in name has no extension; the tool finds image1.png and prints its full path,
            // while the .bmp in -out picks the format.
            var run = Cli.Run("convertImage", folder, "-inimage1 -outx.bmp");

            Assert.Equal(0, run.Code);
            Assert.Contains(Path.Combine(folder, "image1.png"), run.Output);
            var result = Cli.Load(folder, "x.bmp");
            Assert.Equal(ImageFormat.Bmp.Guid, result.RawFormat.Guid);
            Assert.Equal(new Size(64, 40), result.Size);
            // Pattern(5, 7) is (40, 84, 75), and BMP is lossless, so the pixel must match exactly.
            Assert.Equal(Cli.Pattern(5, 7).ToArgb(), result.GetPixel(5, 7).ToArgb());
        }

        [Fact]
        public void An_image_converted_over_itself_keeps_its_pixels()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            // Input and output are the same file, so the pixels must survive being read and
            // written back in place.
            var run = Cli.Run("convertImage", folder, "-inimage1.png -outimage1.png");

            Assert.Equal(0, run.Code);
            Assert.Equal(Cli.Pattern(5, 7).ToArgb(), Cli.Load(folder, "image1.png").GetPixel(5, 7).ToArgb());
        }

        [Fact]
        public void The_icon_format_writes_an_ico_holding_the_image()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 32, 32);

            // The .icon extension selects ICO output, which is checked with the same layout test
            // as generateIcoImage.
            var run = Cli.Run("convertImage", folder, "-inimage1.png -outx.icon");

            Assert.Equal(0, run.Code);
            GenerateIcoImageJobs.AssertIco(folder, "x.icon", 32);
        }

        [Fact]
        public void All_images_are_converted_to_the_f_format()
        {
            string folder = Cli.TwoImages();

            // -f sets the format for every image, and the outputs are numbered imageConverted0 and
            // imageConverted1 with that extension.
            var run = Cli.Run("convertImage", folder, "-all -fgif");

            Assert.Equal(0, run.Code);
            foreach (string name in new[] { "imageConverted0.gif", "imageConverted1.gif" })
                Assert.Equal(ImageFormat.Gif.Guid, Cli.Load(folder, name).RawFormat.Guid);
        }
    }

    public class CropImageJobs
    {
        [Fact]
        public void Crop_copies_the_rectangle_at_x_y()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            // The corners map back to the source: result (0, 0) is source (20, 10), and (29, 14)
            // is (20+29, 10+14) = (49, 24).
            var run = Cli.Run("cropImage", folder, "-inimage1.png -outc.png -x20 -y10 -w30 -h15");

            Assert.Equal(0, run.Code);
            var result = Cli.Load(folder, "c.png");
            Assert.Equal(new Size(30, 15), result.Size);
            Assert.Equal(Cli.Pattern(20, 10).ToArgb(), result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Cli.Pattern(49, 24).ToArgb(), result.GetPixel(29, 14).ToArgb());
        }

        [Fact]
        public void The_out_extension_gives_the_format()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("cropImage", folder, "-inimage1.png -outc.jpeg -x20 -y10 -w30 -h15");

            Assert.Equal(0, run.Code);
            // The format is checked by the decoded format GUID, not by the file name.
            Assert.Equal(ImageFormat.Jpeg.Guid, Cli.Load(folder, "c.jpeg").RawFormat.Guid);
        }

        [Fact]
        public void An_existing_output_is_kept_on_n_and_overwritten_on_y()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);
            // A 5x5 c.png already sits where the crop will write, so the tool asks before
            // overwriting, and the answer comes on standard input.
            Cli.Draw(folder, "c.png", 5, 5);
            string args = "-inimage1.png -outc.png -x0 -y0 -w30 -h15";

            var no = Cli.Run("cropImage", folder, args, "n\n");
            Assert.Equal(0, no.Code);
            // After n, the old 5x5 file is untouched and the exit code is still 0.
            Assert.Equal(new Size(5, 5), Cli.Load(folder, "c.png").Size);

            var yes = Cli.Run("cropImage", folder, args, "y\n");
            Assert.Equal(0, yes.Code);
            Assert.Equal(new Size(30, 15), Cli.Load(folder, "c.png").Size);
        }
    }

    public class GenerateIcoImageJobs
    {
        /// <summary>Header, one entry of the size asked for, then a PNG of that size at offset 22.</summary>
        internal static void AssertIco(string folder, string name, int size)
        {
            byte[] ico = File.ReadAllBytes(Path.Combine(folder, name));
            // ICO header: reserved 0, type 1 for an icon and an image count of 1, read as 16-bit
            // values at offsets 0, 2 and 4.
            Assert.Equal(new short[] { 0, 1, 1 }, new[] { 0, 2, 4 }.Select(i => BitConverter.ToInt16(ico, i)));
            // The single 16-byte directory entry starts at offset 6 with its width and height
            // bytes.
            Assert.Equal(new[] { (byte)size, (byte)size }, ico.Skip(6).Take(2));
            // Entry bytes 8 and 12 hold the image size and offset: 6 header bytes plus 16 entry
            // bytes put the image at 22, and it runs to the end of the file.
            Assert.Equal(22, BitConverter.ToInt32(ico, 18));
            Assert.Equal(ico.Length - 22, BitConverter.ToInt32(ico, 14));
            // The embedded image must itself decode as a PNG of the requested size.
            var png = new Bitmap(new MemoryStream(ico, 22, ico.Length - 22));
            Assert.Equal(ImageFormat.Png.Guid, png.RawFormat.Guid);
            Assert.Equal(new Size(size, size), png.Size);
        }

        [Fact]
        public void One_image_becomes_a_new_ico_of_the_w_size()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("generateIcoImage", folder, "-inimage1.png -outicon1.ico -w32");

            Assert.Equal(0, run.Code);
            AssertIco(folder, "icon1.ico", 32);
        }

        [Fact]
        public void All_images_become_numbered_icos_jpg_ones_too()
        {
            string folder = Cli.TwoImages();
            // A JPEG copy of a.png is added, so -all must pick up .jpg files as a third input.
            Cli.Load(folder, "a.png").Save(Path.Combine(folder, "c.jpg"), ImageFormat.Jpeg);

            var run = Cli.Run("generateIcoImage", folder, "-all -w16");

            Assert.Equal(0, run.Code);
            AssertIco(folder, "imgOutPut0.ico", 16);
            AssertIco(folder, "imgOutPut1.ico", 16);
            AssertIco(folder, "imgOutPut2.ico", 16);
        }
    }

    public class RedimsImageJobs
    {
        [Fact]
        public void W_and_h_give_the_exact_size_under_a_new_out_name()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("RedimsImageCLI", folder, "-w50 -h30 -inimage1.png -outredimsImage.png -fPNG");

            Assert.Equal(0, run.Code);
            // Absolute -w and -h ignore the 64x40 aspect ratio, and -f names the format in
            // capitals.
            Assert.Equal(new Size(50, 30), Cli.Load(folder, "redimsImage.png").Size);
        }

        [Fact]
        public void Pw_and_ph_resize_by_percentage_into_the_out_name()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("RedimsImageCLI", folder, "-pw50 -ph25 -inimage1.png -outr");

            Assert.Equal(0, run.Code);
            // The percentages apply per axis: 64·50% = 32 and 40·25% = 10. An out name without an
            // extension gets .png, and no second extension is added.
            Assert.Equal(new Size(32, 10), Cli.Load(folder, "r.png").Size);
            Assert.False(File.Exists(Path.Combine(folder, "r.png.Png")));
        }

        [Fact]
        public void All_images_are_named_after_their_own_new_size_jpg_ones_too()
        {
            string folder = Cli.TwoImages();
            Cli.Load(folder, "b.png").Save(Path.Combine(folder, "c.jpg"), ImageFormat.Jpeg);

            var run = Cli.Run("RedimsImageCLI", folder, "-all -pw50 -ph50");

            Assert.Equal(0, run.Code);
            // Each output is named after its input plus _<width>xx<height>: a.png at 20x10 and 50%
            // becomes a_10xx5.png, and c.jpg keeps its jpg extension.
            Assert.Equal(new Size(10, 5), Cli.Load(folder, "a_10xx5.png").Size);
            Assert.Equal(new Size(6, 6), Cli.Load(folder, "b_6xx6.png").Size);
            Assert.Equal(new Size(6, 6), Cli.Load(folder, "c_6xx6.jpg").Size);
        }
    }

    public class RotateImageJobs
    {
        [Fact]
        public void A_turns_the_image_into_its_bounding_box()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("rotateImage", folder, "-inimage1.png -outrot.png -a45");

            Assert.Equal(0, run.Code);
            // A 64x40 image at 45 degrees fits in (64+40)·0.7071 = 73.5 each way, truncated to
            // 73x73. The angle prints with two decimals.
            Assert.Contains("rotate 45.00 degrees", run.Output);
            Assert.Equal(new Size(73, 73), Cli.Load(folder, "rot.png").Size);
        }

        [Fact]
        public void N_makes_n_copies_and_reports_the_angle_of_each()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "image1.png", 64, 40);

            var run = Cli.Run("rotateImage", folder, "-inimage1.png -outrot.png -fpng -n4");

            Assert.Equal(0, run.Code);
            // The angle is the fourth space-separated word of each output line that mentions
            // rotate.
            var angles = run.Output.Split('\n').Where(l => l.Contains("rotate")).Select(l => l.Split(' ')[3]);
            // With -n4 and no -a, four copies are written, and the k-th one reports k times 90.10
            // degrees.
            Assert.Equal(new[] { "90.10", "180.20", "270.30", "360.40" }, angles);
            // At 90.10 degrees the box is about 40.1 by 64.07, which truncates to 40x64, so the
            // first copy swaps the sides.
            Assert.Equal(new Size(40, 64), Cli.Load(folder, "imagemRotate0.png").Size);
            Assert.True(File.Exists(Path.Combine(folder, "imagemRotate3.png")));
        }

        [Fact]
        public void All_images_are_turned_into_numbered_names()
        {
            string folder = Cli.TwoImages();

            var run = Cli.Run("rotateImage", folder, "-all -a45");

            Assert.Equal(0, run.Code);
            var widths = new[] { "imagemRotate0.png", "imagemRotate1.png" }.Select(n => Cli.Load(folder, n).Width);
            // 20x10 at 45 degrees gives 30·0.7071 = 21.2 and 12x12 gives 24·0.7071 = 16.97,
            // truncated to 21 and 16.
            Assert.Equal(new[] { 16, 21 }, widths.OrderBy(w => w));
        }
    }

    public class ToImageGrayJobs
    {
        static void AssertEveryPixelNear(Bitmap image, Color expected)
        {
            for (int x = 0; x < image.Width; x++)
                for (int y = 0; y < image.Height; y++)
                {
                    Color pixel = image.GetPixel(x, y);
                    // JPEG output is lossy, so each channel may differ from the expected value by
                    // up to 4.
                    Assert.True(Math.Abs(pixel.R - expected.R) <= 4 && Math.Abs(pixel.G - expected.G) <= 4 && Math.Abs(pixel.B - expected.B) <= 4,
                        "pixel (" + x + "," + y + ") " + pixel + " is not near " + expected);
                }
        }

        [Fact]
        public void Gray_and_each_colour_scale_of_a_flat_image()
        {
            string folder = Cli.Folder();
            Cli.Draw(folder, "flat.png", 30, 20, Color.FromArgb(200, 100, 40));
            // For the flat (200, 100, 40), grey is 340/3 = 113. Red keeps 200 and averages the
            // others to 70. Green keeps 100 with (200+40)/2 = 120. Blue keeps 40 with (200+100)/2
            // = 150.
            var expected = new Dictionary<string, Color>
            {
                { "", Color.FromArgb(113, 113, 113) },
                { "-red", Color.FromArgb(200, 70, 70) },
                { "-green", Color.FromArgb(120, 100, 120) },
                { "-blue", Color.FromArgb(150, 150, 40) },
            };

            foreach (var scale in expected)
            {
                // The empty key gives scale.jpeg and the plain grey run; the others give
                // scalered.jpeg, scalegreen.jpeg and scaleblue.jpeg.
                string name = "scale" + scale.Key.TrimStart('-') + ".jpeg";
                var run = Cli.Run("toImageGray", folder, "-inflat.png -out" + name + " " + scale.Key);

                Assert.Equal(0, run.Code);
                var result = Cli.Load(folder, name);
                Assert.Equal(ImageFormat.Jpeg.Guid, result.RawFormat.Guid);
                AssertEveryPixelNear(result, scale.Value);
            }
        }

        [Fact]
        public void All_images_become_numbered_gray_jpegs()
        {
            // Both inputs are flat, so every pixel of both outputs must be grey 113.
            string folder = Cli.TwoImages(Color.FromArgb(200, 100, 40));

            var run = Cli.Run("toImageGray", folder, "-all");

            Assert.Equal(0, run.Code);
            AssertEveryPixelNear(Cli.Load(folder, "imageGray0.jpeg"), Color.FromArgb(113, 113, 113));
            AssertEveryPixelNear(Cli.Load(folder, "imageGray1.jpeg"), Color.FromArgb(113, 113, 113));

            var again = Cli.Run("toImageGray", folder, "-all");

            Assert.Equal(0, again.Code);
            // After the second run the folder holds exactly these four files, so the earlier
            // outputs did not become new numbered files.
            Assert.Equal(new[] { "a.png", "b.png", "imageGray0.jpeg", "imageGray1.jpeg" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
