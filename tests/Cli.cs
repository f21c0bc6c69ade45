/*
 * Gives each CLI test its own temporary folder, draws PNG inputs in it, starts a built tool under
 * mono with that folder as the working directory, and reads the outputs back. Tests call Folder or
 * TwoImages, then Draw for any extra inputs, then Run, then Load. Pattern lets a test recompute
 * any expected pixel.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace ImageTools.Tests
{
    /// <summary>
    /// Runs a tool's exe under Mono as a user does, from a fresh folder of PNGs drawn here.
    /// </summary>
    static class Cli
    {
        public static string Folder()
        {
            // The GUID in N form is 32 hex digits, so every call gives a new empty folder.
            string folder = Path.Combine(Path.GetTempPath(), "imagetools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Pixel (x, y) of every drawn image that is not flat.</summary>
        public static Color Pattern(int x, int y)
        {
            // Channels wrap at 256 and alpha is 255; for example (5, 7) gives red 40, green 84 and
            // blue (35+40) = 75.
            return Color.FromArgb(255, x * 8 % 256, y * 12 % 256, (x * y + 40) % 256);
        }

        public static void Draw(string folder, string name, int width, int height, Color? flat = null)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                        bitmap.SetPixel(x, y, flat ?? Pattern(x, y));
                bitmap.Save(Path.Combine(folder, name), ImageFormat.Png);
            }
        }

        /// <summary>A folder with a.png (20x10) and b.png (12x12), for the -all runs.</summary>
        public static string TwoImages(Color? flat = null)
        {
            string folder = Folder();
            // The widths differ, 20 and 12, so a test can tell the outputs apart by width whatever
            // order a tool numbers them in.
            Draw(folder, "a.png", 20, 10, flat);
            Draw(folder, "b.png", 12, 12, flat);
            return folder;
        }

        public static Bitmap Load(string folder, string name)
        {
            // Decoding from a copy in memory leaves the file free, so a later run can overwrite
            // it.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(folder, name))));
        }

        /// <summary>Runs the tool, writes the answer to its standard input and closes it.</summary>
        public static (int Code, string Output) Run(string tool, string folder, string args, string answer = "")
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tool + ".exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                // Both streams are drained asynchronously before input is written, so a tool that
                // fills a pipe cannot stall.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(answer);
                process.StandardInput.Close();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.True(false, tool + " " + args + " did not end within a minute");
                }
                process.WaitForExit();
                // Standard error follows standard output, so text checks match a message in either
                // stream.
                return (process.ExitCode, output.Result + error.Result);
            }
        }
    }
}
