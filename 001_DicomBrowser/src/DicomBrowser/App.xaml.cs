/*
 * Starts the viewer on the first command-line argument, or else the first .dcm file in the current
 * folder or its subfolders, and shows it in a bound main window.
 */
using System.IO;
using System.Linq;
using System.Windows;

using DicomBrowser.ViewModels;

namespace DicomBrowser
{
  public partial class App : Application
  {
    protected override void OnStartup(StartupEventArgs e)
    {
      var viewModel = new ViewerViewModel(e.Args.FirstOrDefault() ?? ViewerViewModel.FindDicomFiles(Directory.GetCurrentDirectory()).FirstOrDefault());
      new ViewerMainWindow { DataContext = viewModel }.Show();
    }
  }
}
