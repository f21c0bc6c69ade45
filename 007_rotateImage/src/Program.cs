/*
 * Rotates image files from the command line with System.Drawing and writes the results. Main
 * passes the adjusted arguments to rotateImageMain, whose constructor registers one HandlersCLI
 * entry per option. The handlers fill the instance fields for input, output, format, angle, image
 * count and the all-images flag. Once every handler reports success, Processing reads each source
 * into memory, calls RotateImage once per requested image and saves each result. The angle field
 * is shared state: -n sets a start angle and a step, -a sets or divides the start, and each loop
 * pass adds the step.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ProjetoFramewrorkCLI.infraestrutura;
using System.Drawing;


namespace rotateImage 
{
  class Program
  {    
    static void Main(string[] args)
    {
      // With debug set to true, the test class runs on fixed arguments instead of the real command
      // line.
      bool debug = false;
      if(debug == true)
      {
        Console.WriteLine("this cli is in debug mode. to quit the debug mode, modify in this project the variable debug, in Program.cs");
        TestsRotateImage testsRotateImage = new TestsRotateImage();
      }
      else
      {
        // Environment.GetCommandLineArgs also holds the program path first. The adjusted result
        // replaces the args parameter, and the rotateImageMain constructor then ends the process.
        string[] args2 = Environment.GetCommandLineArgs();
        args = Utils.AdjustArguments(args2);
        rotateImageMain main = new rotateImageMain(args);
      }
    }
  }

  /// <summary>
  /// Holds the option values parsed from the command line and runs the rotation. One instance
  /// serves one run, since its constructor ends the process.
  /// </summary>
  public class rotateImageMain {
  private List<HandlersCLI> handlers = new List<HandlersCLI>();
  private string imageIn, imageOut;
  private bool allImagesToRotate = false;
  private double angleToRotate;
  /// <summary>
  /// In -n and -all mode, each output name is this prefix plus the static counter. The counter
  /// starts at 0 and is shared by every instance, so the first such file is imagemRotate0 plus the
  /// format's extension.
  /// </summary>
  private string nameImageAnonimous = "imagemRotate";
  private static int countNameImageAnonymous;
  System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;

  /// <summary>
  /// These are the image count per source and the step added after each image. The defaults 1 and 0
  /// give one image at one fixed angle unless -n is given.
  /// </summary>
  int nCountImages = 1;
  double incAngle = 0;

  public rotateImageMain(string[] args)
  {
    handlers.Add(new HandlersCLI("in", commandGetImageIN, HandlersCLI.relevant.optional, "file input image to rotate",""));
    handlers.Add(new HandlersCLI("out", commandGetImageOUT, HandlersCLI.relevant.optional, "file OUTPUT image result of rotation", ""));
    handlers.Add(new HandlersCLI("all", commandAllImagesToRotate, HandlersCLI.relevant.optional, "all images from currente directory will be rotate",""));
    handlers.Add(new HandlersCLI("a", commandGetRotateAngle, HandlersCLI.relevant.optional, "angle to rotate the image(s)", "double"));
    handlers.Add(new HandlersCLI("n", commandNumberImagensCount, HandlersCLI.relevant.optional, "number of images, divide 360/n angle to rotate, and create n images",""));
    handlers.Add(new HandlersCLI("f", commandGetFormatOutput, HandlersCLI.relevant.optional, "format to output image, to all images command",""));
    handlers.Add(new HandlersCLI("register", Utils.RegistryCLI, HandlersCLI.relevant.optional, "register in OS, to call anywhere folder", ""));
    handlers.Add(new HandlersCLI("h", HandlersCLI.commandHelp, HandlersCLI.relevant.optional, "help with usage", ""));
    handlers.Add(new HandlersCLI("saveHelp", HandlersCLI.commandSaveUsageInTextFile, HandlersCLI.relevant.optional, "save in file README.txt the usage this cli", ""));

    // Every handler runs on the arguments first. Processing starts only when all report success,
    // and the run then exits with 0 if Processing has not exited already.
    HandlersCLI.GetPropertiesOfCommands(handlers, args);
    if(HandlersCLI.AllComandsProcessingSucessly(handlers))Processing();

    Environment.Exit(0);
  }

  /// <summary>
  /// Single-image mode needs -in and -out. All-images mode ignores both and takes every image in
  /// the working directory.
  /// </summary>
  private void Processing()
  {
    if(!this.allImagesToRotate)
    {
      if(this.imageIn == null ||
        this.imageOut == null)
      {
        Console.WriteLine("must be a name to input imagem and output imagem");
        HandlersCLI.commandHelp("h");
        Environment.Exit(1);
      }

      try{
        // A name given without a dot takes the extension of the output format.
        if(!this.imageOut.Contains(".")) this.imageOut += "." + this.format.ToString().ToLower();
        FileStream f = new FileStream(this.imageIn, FileMode.Open, FileAccess.Read);
        // The file is read into memory, since GDI+ may read the bitmap's stream again after the
        // file is closed.
        MemoryStream m = new MemoryStream();
        f.CopyTo(m);
        Bitmap bitmap = new Bitmap(m);
        f.Close();
        // With more than one image, the given output name is set aside and every output gets a
        // counter name instead.
        if(this.nCountImages > 1)
        {
          this.imageOut = getImageAnonimous();
        }

        // Each pass rotates the same source bitmap, saves it in the chosen format, then adds
        // incAngle. For example, -n4 writes 90.1, 180.2, 270.3 and 360.4 degrees into
        // imagemRotate0.png to imagemRotate3.png. A name is also fetched after the last pass, so
        // the counter ends one past the last file written.
        for(int i = 0; i< nCountImages; i ++)
        {
          Bitmap rotatedImage = RotateImage(bitmap, (float)this.angleToRotate);
          FileStream fsOut = new FileStream(this.imageOut, FileMode.Create, FileAccess.Write);
          rotatedImage.Save(fsOut, this.format);
          fsOut.Close();
          rotatedImage.Dispose();

          Console.WriteLine("image: {0} rotate {1} degrees, into output image: {2}", 
            this.imageIn, 
            this.angleToRotate.ToString("N2"), 
            this.imageOut);
          this.angleToRotate += this.incAngle;

          this.imageOut = getImageAnonimous();
        }

        Environment.Exit(0);
      }
      catch(Exception ex){
        Console.WriteLine("error in processing image input: {0}, and/or image output: {1}... error message: {2}", 
            this.imageIn,
            this.imageOut,
            ex.Message);

        Environment.Exit(1);
      }
    }

    if(this.allImagesToRotate)
    {
      string currentDirectory = Directory.GetCurrentDirectory();
      DirectoryInfo currentDirectoryI = new DirectoryInfo(currentDirectory);

      // -----------> INTRODUCAO em VASCULHAMENTO/Filtering, se imagens existem <-----------
      FileInfo [] filesInDir = currentDirectoryI.GetFiles();
      // GetFiles returns a snapshot, so outputs written into the same directory during the loop
      // are never picked up as sources.
      if(filesInDir != null && filesInDir.Length > 0)
      {
        List<FileInfo> listImagesFiles = new List<FileInfo>();
        foreach(FileInfo fiTemp in filesInDir)
        {
          // Matching is on the lowercased extension, so ".PNG" and ".jpg" files are taken too.
          switch (fiTemp.Extension.ToLower())
          {
            case ".png": break;
            case ".jpeg": break;
            case ".jpg": break;
            case ".gif": break;
            case ".bmp": break;
            default:continue;
          }
          listImagesFiles.Add(fiTemp);
        }

        // -----------> FIM de VASCULHAMENTO/Filtering, se imagens existem <-----------
        if(listImagesFiles.Count > 0)
        {
          // Files are handled in the order GetFiles returned them. angleToRotate is not reset
          // between files, so with -n the second file continues from the angle the first reached.
          // The first failing file ends the run with 1, and outputs already written stay.
          foreach(FileInfo fiTemp in listImagesFiles)
          {
            try{
              FileStream f = new FileStream(fiTemp.FullName, FileMode.Open, FileAccess.Read);
              // The file is read into memory, since GDI+ may read the bitmap's stream again after
              // the file is closed; an output may then replace this very file.
              MemoryStream m = new MemoryStream();
              f.CopyTo(m);
              Bitmap bitmap = new Bitmap(m);

              f.Close();
              for(int i = 0; i< nCountImages; i ++)
              {
                Bitmap rotatedImage = RotateImage(bitmap, (float)this.angleToRotate);
                // Every output takes a counter name in the working directory, in the -f format
                // whatever the source format was.
                string imgNameOut = getImageAnonimous();
                FileStream fsOut = new FileStream(imgNameOut, FileMode.Create, FileAccess.Write);
                rotatedImage.Save(fsOut, this.format);
                fsOut.Close();
                rotatedImage.Dispose();

                Console.WriteLine("image: {0} rotate to image: {1}, in {2} degrees", 
                  fiTemp.Name, 
                  imgNameOut,
                  this.angleToRotate);
                this.angleToRotate += this.incAngle;
              }
              bitmap.Dispose();
            }catch(Exception ex){
              Console.WriteLine("error in processing image: {0}, error:  {1}", 
                fiTemp, 
                ex.Message);
              Environment.Exit(1);
            }
          }

          Console.WriteLine("all images rotate");
          Environment.Exit(0);
        }
        //sem imagens
        else
        {
          Console.WriteLine("none images in directory: {0} found!", currentDirectory);
          Environment.Exit(1);
        }
      }
      // sem arquivos em diretorio
      else
      {
        // An empty folder exits with 1, just like a folder with no matching images.
        Console.WriteLine("none files in directory: {0} found!", currentDirectory);
        Environment.Exit(1);
      }
    }
  }

  /// <summary>
  /// Maps the format field back to an extension and builds the next counter name, for example
  /// imagemRotate3.jpeg for Jpeg. The counter grows on each call, and a format outside the four
  /// listed ends the run with 1.
  /// </summary>
  private string getImageAnonimous()
  {
    string format = "";
    if(this.format == System.Drawing.Imaging.ImageFormat.Png) format = "png";
    else if(this.format == System.Drawing.Imaging.ImageFormat.Jpeg) format = "jpeg";
    else if(this.format == System.Drawing.Imaging.ImageFormat.Gif) format = "gif";
    else if(this.format == System.Drawing.Imaging.ImageFormat.Bmp) format = "bmp";
    else
    {
      Console.WriteLine("format: dont support for this cli");
      Environment.Exit(1);
    }

    return $"{this.nameImageAnonimous}{countNameImageAnonymous++}.{format}";
  }

  /// <summary>
  /// Handles -n. A non-number or a value of 0 or less ends the run with 1. Otherwise the start
  /// angle is 360/n, and when the integer quotient is a multiple of 90 it gets 0.1 added: n=7 gives
  /// about 51.43, while n=4 gives 90.1 and n=400 gives 0.9+0.1.
  /// </summary>
  private bool commandNumberImagensCount(string command)
  {
    if(!int.TryParse(command, out this.nCountImages) || this.nCountImages <= 0)
    {
      Console.WriteLine("count images: {0} is invalid", command);
      Environment.Exit(1);
      return false;
    }

    this.angleToRotate = 360d / this.nCountImages;

    // avoid fall in protection Anonimous
    if((360 / this.nCountImages)%90 == 0)
        this.angleToRotate += 0.1;

    // The step is fixed before -a is applied again, so -a changes only the start angle. For -a45
    // -n7, the angles are about 6.43, 57.86, 109.29 and so on, in steps of 51.43.
    this.incAngle = this.angleToRotate;

    // An angle given before -n is divided for the n images again, as when -a comes after -n.
    HandlersCLI angle = handlers.Find((h) => h.shortKeyCommand == "a");
    if(angle.sucessInExecution) commandGetRotateAngle(angle.command);
    return true;
  }

  /// <summary>
  /// Handles -f without regard to case, so PNG and png both work; any other value ends the run with
  /// 1. The format picks both the encoder and the extension of generated names.
  /// </summary>
  private bool commandGetFormatOutput(string command)
  {
    switch (command.ToLower())
    {
      case "png":
        this.format = System.Drawing.Imaging.ImageFormat.Png;
        return true;
      case "jpeg":
        this.format = System.Drawing.Imaging.ImageFormat.Jpeg;
        return true;
      case "gif":
        this.format = System.Drawing.Imaging.ImageFormat.Gif;
        return true;
      case "bmp":
        this.format = System.Drawing.Imaging.ImageFormat.Bmp;
        return true;
      default:
        Console.WriteLine("format: {0} dont suport by this cli", command);
        Environment.Exit(1);
        return false;
    }
  }

  /// <summary>
  /// Handles -in. command goes to Utils.VerifyIfExistsFile by ref along with the working directory,
  /// and the stored name is whatever value that call leaves in it. A file not found ends the run
  /// with 1.
  /// </summary>
  private bool commandGetImageIN(string command)
  {
    string currentDirectory = Directory.GetCurrentDirectory();
    if(Utils.VerifyIfExistsFile(currentDirectory, ref command))
    {
      this.imageIn = command;
      return true;
    }
    else
    {
      Console.WriteLine("image file:  {0}, not found!", command);
      Environment.Exit(1);
      return false;
    }
  }

  /// <summary>
  /// Handles -out. If a name with a dot already exists in the working directory, it goes through
  /// Utils.Procced and is then recreated empty with FileMode.Create. A name not found there is
  /// stored as given.
  /// </summary>
  private bool commandGetImageOUT(string command)
  {
    //valida default de extensao: Processing adds the extension of the output format
    if(!command.Contains("."))
    {
      this.imageOut = command;
      return true;
    }

    string currentDirectory = Directory.GetCurrentDirectory();
    if(Utils.VerifyIfExistsFile(currentDirectory, ref command))
    {
      Utils.Procced("y", "n");

      FileStream fDelete = new FileStream($"{currentDirectory}\\{command}", FileMode.Create, FileAccess.Write);
      fDelete.Close();
      this.imageOut = command;
      return true;

    }
    else
    {
      this.imageOut = command;
      return true;
    }
    
  }

  /// <summary>
  /// Handles -a: the parsed value becomes the start angle, divided by the count once -n has run.
  /// The (int) cast truncates, so 90.5 counts as 90 and becomes 90.6; 0, -90 and 180 likewise get
  /// 0.1 added, while 45 is kept.
  /// </summary>
  private bool commandGetRotateAngle(string command)
  {
    if(this.nCountImages == 1)
    {
      angleToRotate = Utils.FormatDoubleEntry(command);
    }
    else if (this.nCountImages > 1)
    {
      // Divides by the count once -n is handled; an -a given before -n is handled again by -n.
      this.angleToRotate = Utils.FormatDoubleEntry(command) / this.nCountImages; //fracionar angulo para n imagens
    }

    // avoid fall in protection Anonimous
    if(((int)this.angleToRotate)%90 == 0)
        this.angleToRotate += 0.1;

    return true;
  }

  /// <summary>
  /// Handles -all, which takes no value.
  /// </summary>
  private bool commandAllImagesToRotate(string command)
  {
    this.allImagesToRotate = true;
    return true;
  }

  /// <summary>
  /// Draws the bitmap, turned by angle degrees, onto a new canvas sized to the rotated bounding
  /// box; GDI+ turns positive angles clockwise. The caller owns the returned bitmap and disposes
  /// it.
  /// </summary>
  public static Bitmap RotateImage(Bitmap bitmap, float angle)
  {
      float radians = angle * (float)Math.PI / 180.0f;

      float cos = (float)Math.Cos(radians);
      float sin = (float)Math.Sin(radians);

      int width = bitmap.Width;
      int height = bitmap.Height;

      // This is the bounding box of the turned rectangle, truncated to whole pixels. For example,
      // 100×50 at 30° gives width 100·0.866+50·0.5 = 111.6 → 111 and height 100·0.5+50·0.866 =
      // 93.3 → 93.
      int rotatedWidth = (int)(width * Math.Abs(cos) + height * Math.Abs(sin));
      int rotatedHeight = (int)(width * Math.Abs(sin) + height * Math.Abs(cos));

      Bitmap rotatedImage = new Bitmap(rotatedWidth, rotatedHeight);
      rotatedImage.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

      using (Graphics g = Graphics.FromImage(rotatedImage))
      {
          // Canvas corners outside the turned image stay transparent.
          g.Clear(Color.Transparent);
          // Configurar a interpolação para alta qualidade
          g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
          g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
          g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
          // GDI+ prepends each transform, so points pass through them in reverse order. The source
          // centre is first moved to the origin, then turned, then moved to the canvas centre.
          // Integer halves drop half a pixel on odd sizes.
          g.TranslateTransform(rotatedWidth / 2, rotatedHeight / 2);
          g.RotateTransform(angle);
          g.TranslateTransform(-bitmap.Width / 2, -bitmap.Height / 2);
          g.DrawImage(bitmap, new Point(0, 0));
      }

      return rotatedImage;
  }
}


/// <summary>
/// Runs fixed scenarios on image1.png in the working directory. The constructor runs only
/// TesteOneImage, and any scenario that builds rotateImageMain ends the process.
/// </summary>
public class TestsRotateImage {
public TestsRotateImage()
{
  TesteOneImage();
}
/// <summary>
/// Rotates image1.png by 90.1 degrees in memory and keeps no output.
/// </summary>
public void TesteFalha90GrausDeRotacao()
{
  FileStream f = new FileStream("image1.png", FileMode.Open, FileAccess.Read);

  if(f != null)
  {
    Bitmap bitmap = new Bitmap(f);
    f.Close();
    Bitmap rotatedImage = rotateImageMain.RotateImage(bitmap, (float)90.1);
  }
  else
  {
    f.Close();
    Console.WriteLine("file not found!");
  }
}

public void TesteNImages()
{
  // Each argument joins a dash, the key and its value, with no space.
  string [] a = "-inimage1.png -outimageRotated.png -fpng -a45 -n7".Split(' ');
  rotateImageMain main = new rotateImageMain(a);
}
public void TesteAllImages()
{
  string [] a = "-all -fpng -a45".Split(' ');
  rotateImageMain main = new rotateImageMain(a);
}
public void TesteOneImage()
{
  string [] a = "-inimage1.png -outimageRotated.png -fpng -a45".Split(' ');
  rotateImageMain main = new rotateImageMain(a);
}

}

}
