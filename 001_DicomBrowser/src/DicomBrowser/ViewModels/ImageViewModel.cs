/*
 * The shown bitmap and the image facts of the current DICOM image for the viewer's labels; a null
 * image clears them.
 */
using System.Windows.Media.Imaging;
using DicomLibrary;
using GalaSoft.MvvmLight;
using Lanviza.Core;

namespace DicomBrowser.ViewModels
{
  public class ImageViewModel : ViewModelBase
  {
    public BitmapSource Image
    {
      get { return _image; }
      private set { Set(ref _image, value); }
    }

    public string Size => _image == null ? null : $"{_image.PixelWidth} x {_image.PixelHeight}";

    public string View
    {
      get { return _view; }
      private set { Set(ref _view, value); }
    }

    public string BodyPart
    {
      get { return _bodyPart; }
      private set { Set(ref _bodyPart, value); }
    }

    public string Comments
    {
      get { return _comments; }
      private set { Set(ref _comments, value); }
    }

    public string SeriesDescription
    {
      get { return _seriesDescription; }
      private set { Set(ref _seriesDescription, value); }
    }

    public void SetDicomImage(DicomImageHost image)
    {
      View = image?.View;
      BodyPart = image == null ? null : GetBodyPart(image);
      Comments = image?.Comments;
      SeriesDescription = image?.SeriesDescription;
    }

    /// <summary>
    /// Receives frozen bitmaps, or null, from worker threads.
    /// </summary>
    public void SetBitmapImage(BitmapSource image)
    {
      Image = image;
      RaisePropertyChanged(nameof(Size));
    }

    /// <summary>
    /// A body part that is not a valid code string is shown as empty.
    /// </summary>
    private static string GetBodyPart(DicomImageHost image)
    {
      try
      {
        return image.BodyPart;
      }
      catch (DicomCompatibilityException)
      {
        return string.Empty;
      }
    }

    private BitmapSource _image;
    private string _view;
    private string _bodyPart;
    private string _comments;
    private string _seriesDescription;
  }
}
