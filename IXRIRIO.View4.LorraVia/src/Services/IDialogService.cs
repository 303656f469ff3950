/*
 * Dialog access: an owner window and a save-file dialog started from a given directory.
 */
using System.Windows;

namespace IXRIRIO.View4.LorraVia.Services {
  public interface IDialogService {

    #region Properties
    Window Owner { get; }

    #endregion

    #region Functions
    string GetFilePathViaSaveFileDialog(string a_lastDirectoryPath);

    #endregion

  }
}
