using Microsoft.Win32;

using System.Windows;

namespace IXRIRIO.View4.LorraVia.Services {
  /// <summary>
  /// The dialogs of the add-on, owned by the window that shows the export view.
  /// </summary>
  public class DialogService : IDialogService {
    public Window Owner { get; set; }

    /// <summary>
    /// Null when the user cancels.
    /// </summary>
    public string GetFilePathViaSaveFileDialog(string a_lastDirectoryPath) {
      var saveFileDialog = new SaveFileDialog { InitialDirectory = a_lastDirectoryPath };
      return saveFileDialog.ShowDialog(Owner) == true ? saveFileDialog.FileName : null;
    }
  }
}
