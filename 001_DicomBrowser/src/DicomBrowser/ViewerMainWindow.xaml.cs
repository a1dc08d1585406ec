/*
 * Switches the main window between borderless maximized full screen and its previous state on a
 * double click, Enter or Alt+Enter; the window starts full screen, as its markup sets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DicomBrowser.ViewModels;

namespace DicomBrowser
{
  /// <summary>
  /// Interaction logic for ViewerMainWindow.xaml
  /// </summary>
  public partial class ViewerMainWindow : Window
  {
    WindowState _savedWindowState;
    /// <summary>
    /// Starts true to match the markup's maximized, borderless window, so the first toggle leaves
    /// full screen; _savedWindowState then still holds its default, Normal.
    /// </summary>
    private bool _isFullScreen = true;

    public ViewerMainWindow()
    {
      InitializeComponent();
    }

    void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Toggle the window between normal and full screen when double clicked
      DoToggleFullScreen();
    }

    void DoToggleFullScreen()
    {
      if (Application.Current.MainWindow == null) return;

      if (_isFullScreen)
      {
        // Return to previous state
        Application.Current.MainWindow.WindowState = _savedWindowState;
        Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
      }
      else
      {
        // Save current state to return later
        _savedWindowState = Application.Current.MainWindow.WindowState;

        // go to full screen state
        Application.Current.MainWindow.WindowState = WindowState.Maximized;
        Application.Current.MainWindow.WindowStyle = WindowStyle.None;
      }

      // Flipped after either branch, so each call reverses the one before it.
      _isFullScreen = !_isFullScreen;
    }

    void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Toogle full screen with alt+Enter and Enter
      if (e.Key == Key.Return || IsAltEnter(e))
      {
        DoToggleFullScreen();
      }
    }

    private static bool IsAltEnter(System.Windows.Input.KeyEventArgs e)
    {
      // Alt+Enter arrives as a system key, so Key reports System and the real key is in SystemKey.
      return e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Return;
    }
  }
}
