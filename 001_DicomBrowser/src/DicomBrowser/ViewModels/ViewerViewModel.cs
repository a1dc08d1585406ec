/*
 * Holds the state behind the viewer: the .dcm files under the opened file's folder, the current
 * file with its neighbours, the decoded image, and a window/level lookup table. Setting File loads
 * the image on a worker task, which sets Image and DicomImage and then LevelWindow from the
 * image's own parameters. Changes to the image, window/level or inversion all go through a
 * half-second throttle that applies the table, reapplies the current rotation and reflection, and
 * recomputes both histograms. Rotation and reflection build up in one matrix that is reset
 * whenever a new image arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DicomLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using System.Windows.Media;
using Dicom.Imaging;
using System.Windows.Controls;
using Lanviza.Common.Utils;
using Lanviza.Utils;
using Lanviza.Common;
using System.Windows;
using System.Windows.Media.Imaging;
using Lanviza.ImageProcessing;

namespace DicomBrowser.ViewModels
{
  public class ViewerViewModel : ViewModelBase
  {
    public const string DICOM_PATTERN = "*.dcm";

    public ViewerViewModel(string fileName)
    {
      // With no file name only the message is set; the commands, child view models and file list
      // stay null.
      if (String.IsNullOrWhiteSpace(fileName))
      {
        this.Message = "No file to display";
      }
      else
      {
        // Registers the WPF image backend before any DicomImageHost is created in the File setter.
        ImageManager.SetImplementation(WPFImageManager.Instance);
        // Previous and next are enabled only while a file is shown and it has a neighbour in the
        // file list.
        this.PrevImageCommand = new RelayCommand(() => this.File = _prevFile, () => _file != null && (_prevFile != null));
        this.NextImageCommand = new RelayCommand(() => this.File = _nextFile, () => _file != null && (_nextFile != null));
        this.CloseWindowCommand = new RelayCommand(() => Application.Current.MainWindow?.Close());
        this.ReflectHorizontallyCommand = new RelayCommand(ReflectHorizontally);
        this.ReflectVerticallyCommand = new RelayCommand(ReflectVertically);
        this.RotateLeftCommand = new RelayCommand(RotateLeft);
        this.RotateRightCommand = new RelayCommand(RotateRight);


        this.PatientViewModel = new PatientViewModel();
        this.ImageViewModel = new ImageViewModel();
        // The full-range table is set before the Folder and File setters start loading, so it
        // cannot overwrite the range a loaded image has already set.
        (_window, _level, LUT) = GenerateLut(1.0, 0.0, Invert);
        // A full path is needed because File looks the name up in _files, whose entries are built
        // from the full folder path.
        fileName = Path.GetFullPath(fileName);
        this.Folder = Path.GetDirectoryName(fileName);
        // Subfolders are included, so stepping moves through every scan below the folder, in the
        // order GetFiles returns them.
        this._files = FindDicomFiles(this.Folder);
        this.FilesCount = this._files.Count;
        this.File = fileName;
      }
    }

    /// <summary>
    /// Every .dcm path under the folder, subfolders included, in the order GetFiles with
    /// AllDirectories gives them; a subfolder that can't be read is skipped instead of failing the
    /// whole search.
    /// </summary>
    public static List<string> FindDicomFiles(string folder)
    {
      var files = new List<string>();
      try
      {
        files.AddRange(Directory.GetFiles(folder, DICOM_PATTERN));
        foreach (var subfolder in Directory.GetDirectories(folder))
          files.AddRange(FindDicomFiles(subfolder));
      }
      catch (UnauthorizedAccessException)
      {
      }
      return files;
    }

    public ImageViewModel ImageViewModel
    {
      get { return _imageViewModel; }
      set { Set(ref _imageViewModel, value); }
    }

    public PatientViewModel PatientViewModel
    {
      get { return _patientViewModel; }
      set { Set(ref _patientViewModel, value); }
    }

    public string Folder
    {
      get { return _folder; }
      set
      {
        Set(ref _folder, value);
        // Choosing a folder also selects its first scan, searched recursively; with none, File
        // receives null and clears the view.
        this.File = FindDicomFiles(value).FirstOrDefault();

      }
    }

    public string FileName
    {
      get { return _fileName; }
      set { Set(ref _fileName, value); }
    }

    public int FilesCount
    {
      get { return _filesCount; }
      set { Set(ref _filesCount, value); }
    }

    public int FileNumber
    {
      get { return _fileNumber; }
      set { Set(ref _fileNumber, value); }
    }

    public string File
    {
      get { return _file; }
      private set
      {
        // File.Exists is also false for null, so a missing file and a null both reach the clearing
        // branch with a message.
        if (!System.IO.File.Exists(value))
        {
          Message = "File doesn't exist: " + value;
          value = null;
        }

        // A load task whose file is no longer the latest one asked for shows nothing.
        _loadingFile = value;

        if (value != null)
        {
          try
          {
            // Example: with _files [a, b, c] and value b, ix is 1, so FileNumber is 2, next is c
            // and prev is a; at a prev is null, and at c next is null.
            var ix = _files.IndexOf(value);

            FileNumber = ix + 1;
            FileName = Path.GetFileName(value);

            Set(ref _nextFile, (ix >= (_files.Count - 1)) ? null : _files[ix + 1], nameof(NextFile));
            Set(ref _prevFile, (ix < 1) ? null : _files[ix - 1], nameof(PrevFile));


            // Decoding runs on a worker task, so the setter returns, and _file is stored, before
            // Image and DicomImage change.
            Task.Run(() =>
            {
              Message = "Loading ...";
              var image = new DicomImageHost(value);
              if (value != _loadingFile) return;

              this.Image = image.ToBitmapSource();
              this.DicomImage = image;
              // The image supplies its own range and inversion; a change of inversion rebuilds the
              // table through the Invert setter, since LevelWindow returns early when the range is
              // unchanged.
              var (high, low, invert) = Utils.GetLutParameters(image);
              this.Invert = invert;
              this.LevelWindow = (low, high);

              Message = null;
            }).ContinueWith(task =>
            {
              // A file that fails to decode is reported like the errors caught below.
              if (value != _loadingFile) return;
              Message = "Error loading image " + value + ": " + task.Exception.InnerException.Message;
              this.Image = null;
              this.DicomImage = null;
            }, TaskContinuationOptions.OnlyOnFaulted);

          }
          catch (Exception ex)
          {
            Message = "Error loading image " + value + ": " + ex.Message;
            this.Image = null;
            this.DicomImage = null;
          }
        }
        else
        {
          // The backing field is set directly because the Folder setter would search again and
          // call back into File.
          Set(ref _folder, null, nameof(Folder));
          Set(ref _nextFile, null, nameof(NextFile));
          Set(ref _prevFile, null, nameof(PrevFile));
          this.Image = null;
          this.DicomImage = null;
        }

        // Stored after either branch, so a missing or null file leaves File null.
        Set(ref _file, value);
      }
    }

    public DicomImageHost DicomImage
    {
      get { return _dicomImage; }
      set
      {
        // The child view models keep the same instances, so their names are raised to make
        // bindings read the new data again.
        Set(ref _dicomImage, value);
        this.PatientViewModel.SetDicomImage(value);
        this.ImageViewModel.SetDicomImage(value);
        RaisePropertyChanged(nameof(this.PatientViewModel));
        RaisePropertyChanged(nameof(this.ImageViewModel));
      }
    }
    private double[] _histogram;

    public System.Windows.Media.Imaging.BitmapSource Image
    {
      get 
      { 
        return _image; 
      }
      set 
      { 
        Set(ref _image, value);
        // A new source is shown unprocessed with the orientation reset; the throttled pass then
        // replaces it with the table applied.
        this.ProcessedImage = value;
        RaisePropertyChanged(nameof(this.IsImageLoaded));
        RaisePropertyChanged(nameof(this.ImageViewModel));
        this.RotationAndReflection = System.Windows.Media.Matrix.Identity;
        ScheduleProcessing();
        
      }
    }

    public System.Windows.Media.Imaging.BitmapSource ProcessedImage
    {
      get => _processedImage;
      set
      {
        Set(ref _processedImage, value);
        this.ImageViewModel.SetBitmapImage(value);
      }
    }

    public System.Windows.Media.Matrix RotationAndReflection
    {
      get => _rotationAndReflection;
      set => Set(ref _rotationAndReflection, value);
    }

    public bool IsImageLoaded { get { return _image != null; } }

    public string NextFile { get { return _nextFile; } }
    public string PrevFile { get { return _prevFile; } }

    public string Message
    {
      get { return _message; }
      set { Set(ref _message, value); }
    }

    public bool Invert
    {
      get => _invert;
      set
      {
        // Set returns true only on a change, so assigning the same value neither rebuilds the
        // table nor schedules processing.
        if (Set(ref _invert, value))
        {
          (_window, _level, LUT) = GenerateLut(_window, _level, value);
          ScheduleProcessing();
        }
      }
    }

    public double[] Histogram {
      get => _histogram;
      set => Set(ref _histogram, value);
    }

    public double[] OriginalHistogram {
      get => _originalHistogram;
      set => Set(ref _originalHistogram, value);
    }

    public ushort[] LUT
    {
      get => _lut;
      private set => Set(ref _lut, value);
    }

    public (double level, double window) LevelWindow
    {
      // The tuple is (level, window) while the fields and GenerateLut take window first; the File
      // setter passes the image's low as level and high as window.
      get => (_level, _window);
      set 
      {
        (double newLevel, double newWindow) = value;

        // An unchanged pair returns early, so no table is built and no processing is scheduled.
        if (newLevel == _level && newWindow == _window) return;

        (_window, _level, LUT) = GenerateLut(newWindow, newLevel, Invert);

        // Raised by hand, as no single field backs this property; listeners read the clamped
        // values GenerateLut stored.
        RaisePropertyChanged();
        ScheduleProcessing();
      }
    }

    public LutType LUTType { get; set; }

    public IEnumerable<LutType> AllLutTypes { get; } = Enum.GetValues(typeof(LutType)).Cast<LutType>().ToArray();


    public ICommand NextImageCommand { get; }
    public ICommand PrevImageCommand { get; }
    public ICommand CloseWindowCommand { get; }
    public ICommand ReflectHorizontallyCommand { get; }
    public ICommand ReflectVerticallyCommand { get; }
    public ICommand RotateLeftCommand { get; }
    public ICommand RotateRightCommand { get; }

    void ReflectHorizontally()
    {
      // Matrix is a struct, so it is copied, changed and assigned back; Scale appends the mirror
      // after the current transform, so it acts on the image as shown.
      var transform = this.RotationAndReflection;
      transform.Scale(-1.0, 1.0);
      this.RotationAndReflection = transform;
      TransformImage(transform);
    }
    void ReflectVertically()
    {
      var transform = this.RotationAndReflection;
      transform.Scale(1.0, -1.0);
      this.RotationAndReflection = transform;
      TransformImage(transform);
    }
    void RotateLeft()
    {
      var transform = this.RotationAndReflection;
      // Rotate appends the quarter turn after the existing transform, as the reflections do, so
      // it turns the image as shown even after a reflection.
      transform.Rotate(-90.0);
      this.RotationAndReflection = transform;
      TransformImage(transform);
    }
    void RotateRight()
    {
      var transform = this.RotationAndReflection;
      transform.Rotate(90.0);
      this.RotationAndReflection = transform;
      TransformImage(transform);
    }

    private void TransformImage(System.Windows.Media.Matrix matrix)
    {
      var image = this.ProcessedImage;
      if (image != null)
      {
        // An already transformed image is unwrapped to its source, since the matrix holds the
        // whole accumulated transform; wrapping again would apply earlier steps twice.
        var transformedImage = image as TransformedBitmap;

        // The field is written directly so the ProcessedImage setter is not run; freezing lets the
        // bitmap be passed between threads.
        _processedImage = new TransformedBitmap(transformedImage is null ? image : transformedImage.Source, new MatrixTransform(matrix));
        _processedImage.Freeze();

        this.ImageViewModel.SetBitmapImage(_processedImage);
        RaisePropertyChanged(nameof(this.ProcessedImage));
      }
    }

    /// <summary>
    /// Clamps both values to 0..1 and keeps window at least level; for example window 0.3 and level
    /// 0.7 both become 0.5, and window 1.4 becomes 1.0. Utils.GenerateLinearLut then builds the
    /// table from the pair.
    /// </summary>
    public static (double window, double level, ushort[] lut) GenerateLut(double window, double level, bool invert)
    {
      window = Math.Max(0.0, Math.Min(1.0, window));
      level = Math.Max(0.0, Math.Min(1.0, level));
      if (window < level)
      {
        window = level = (window + level) / 2.0;
      }
      if (window < level)
      {
        level = window;
      }
      if (level > window)
      {
        window = level;
      }
      var lut = Utils.GenerateLinearLut(window, level, invert);
      return (window, level, lut);
    }




    /// <summary>
    /// Replaced in the constructor, which sets window 1 and level 0 through GenerateLut.
    /// </summary>
    private double _level = 1.0;
    private readonly Lanviza.Utils.Throttle _windowLevelThrottle = new Lanviza.Utils.Throttle(TimeSpan.FromSeconds(0.5d));

    /// <summary>
    /// The lambda reads Image and LUT when the throttle invokes it, not when processing is
    /// scheduled, so it uses the latest values.
    /// </summary>
    private Task ScheduleProcessing()
    {
      return _windowLevelThrottle.Schedule(() =>
      {
        return UpdateHistograms(Image.ToFrozen(), LUT);
      }, IgnoreError);
    }

    private Task IgnoreError(Exception ex)
    {
      return Task.CompletedTask;
    }

    private Task UpdateHistograms(BitmapSource image, ushort[] lut)
    {
      return Task.Run(() =>
      {
        // Converted to 16-bit gray so each pixel can index the ushort lookup table.
        if (image.Format != PixelFormats.Gray16)
        {
          image = new FormatConvertedBitmap(image, PixelFormats.Gray16, null, 1.0);
        }

        var processedImage = ImageProcessor.ApplyLUT(Application.Current.Dispatcher, image, lut);
        processedImage.Freeze();
        // ProcessedImage arrives untransformed, so the current rotation and reflection are applied
        // again right after.
        this.ProcessedImage = processedImage;
        TransformImage(RotationAndReflection);

        // Both histograms use 8-bit gray copies: one of the unprocessed image, one after the
        // table.
        this.OriginalHistogram = ImageProcessor.CalculateHistogram(new FormatConvertedBitmap(image, PixelFormats.Gray8, null, 1.0));
        this.Histogram = ImageProcessor.CalculateHistogram(new FormatConvertedBitmap(processedImage, PixelFormats.Gray8, null, 1.0));
      });
    }

    private double _window;
    private bool _invert;
    private ushort[] _lut;

    private BitmapSource _processedImage;
    private Matrix _rotationAndReflection = Matrix.Identity;
    /// <summary>
    /// Filled once in the constructor with every .dcm path under Folder; File looks names up in it
    /// for numbering and neighbours.
    /// </summary>
    private readonly IList<string> _files;
    private string _nextFile;
    private string _prevFile;
    private double[] _originalHistogram;

    private DicomImageHost _dicomImage = null;
    private string _file;
    private volatile string _loadingFile;
    private string _fileName = null;
    /// <summary>
    /// One-based position of the current file in _files, zero before any file is shown.
    /// </summary>
    private int _fileNumber = 0;
    private int _filesCount = 0;
    private string _folder;
    private BitmapSource _image;
    private ImageViewModel _imageViewModel;
    private string _message;
    private PatientViewModel _patientViewModel;
  }
}
