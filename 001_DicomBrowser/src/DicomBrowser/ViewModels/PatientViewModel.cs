/*
 * Patient facts of the current DICOM image for the viewer's labels; a null image clears them.
 */
using Dicom;
using DicomLibrary;
using GalaSoft.MvvmLight;

namespace DicomBrowser.ViewModels
{
  public class PatientViewModel : ViewModelBase
  {
    public string PatientName
    {
      get { return _patientName; }
      private set { Set(ref _patientName, value); }
    }

    public string PatientId
    {
      get { return _patientId; }
      private set { Set(ref _patientId, value); }
    }

    public string AccessionNumber
    {
      get { return _accessionNumber; }
      private set { Set(ref _accessionNumber, value); }
    }

    public string ReferringPhysician
    {
      get { return _referringPhysician; }
      private set { Set(ref _referringPhysician, value); }
    }

    /// <summary>
    /// Called from the loading task; the name parts, separated by ^ in DICOM, are shown with spaces.
    /// </summary>
    public void SetDicomImage(DicomImageHost image)
    {
      PatientName = image?.Dataset.GetSingleValueOrDefault(DicomTag.PatientName, string.Empty).Replace('^', ' ').Trim();
      PatientId = image?.PatientUid;
      AccessionNumber = image?.StudyAccessionNumber;
      ReferringPhysician = image?.ReferringPhysician.Replace('^', ' ').Trim();
    }

    private string _patientName;
    private string _patientId;
    private string _accessionNumber;
    private string _referringPhysician;
  }
}
