/*
 * A WPF control lets the user pick a folder through the Windows Forms folder browser and exposes
 * the chosen path as a bindable string. A click opens the dialog starting at the current Folder
 * value, owned by the hosting WPF window when there is one. The result is written back only on OK,
 * and the two-way default binding carries it to the bound source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;

namespace Lanviza.Controls
{
    /// <summary>
    /// Interaction logic for FolderSelectionButton.xaml
    /// </summary>
    public partial class FolderSelectionButton : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Starts as null; a binding with no explicit Mode also pushes new values back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty FolderProperty = DependencyProperty.Register(nameof(Folder), typeof(string), typeof(FolderSelectionButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion

        #region Wrapper for setting the owner on the dialog

        /// <summary>
        /// Provides Win32 window handle <see cref="WinForms.IWin32Window"/> from the specified WPF <see cref="Window"/>.
        /// </summary>
        private class NativeWindowWrapper : WinForms.IWin32Window
        {
            public NativeWindowWrapper(Window window)
            {
                // The handle is read once, when the wrapper is created.
                Handle = new WindowInteropHelper(window).Handle;
            }

            public IntPtr Handle { get; }
        }
        #endregion

        #region Properties
        public string Folder
        {
            get { return (string)GetValue(FolderProperty); }
            set { SetValue(FolderProperty, value); }
        }
        #endregion

        #region Constructor
        public FolderSelectionButton()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        private void SelectFolderClick(object sender, RoutedEventArgs e)
        {
            using var dialog = new WinForms.FolderBrowserDialog
            {
                Description = "Select output folder",
                ShowNewFolderButton = true,
                RootFolder = System.Environment.SpecialFolder.Desktop,
                SelectedPath = Folder
            };

            // Get the window hosting this control to own the dialog
            var window = Window.GetWindow(this);
            // An owner keeps the dialog modal to its window; without a hosting window the unowned
            // overload is used.
            var result = window != null ?
                  dialog.ShowDialog(new NativeWindowWrapper(window)) :
                  dialog.ShowDialog();

            // Cancelling or closing the dialog leaves Folder unchanged.
            if (result == WinForms.DialogResult.OK)
                Folder = dialog.SelectedPath;
        }
        #endregion
    }
}
