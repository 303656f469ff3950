/*
 * Base for change-notifying objects: setProperty writes a backing field only when the new value
 * differs, then raises PropertyChanged named after the calling member; verifyPropertyName checks
 * names against TypeDescriptor in debug builds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace IXRIRIO.Common
{
  public abstract class CNotifyPropertyChangedObject : INotifyPropertyChanged
  {
    #region INotifyPropertyChanged Interface Implementation

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Methods

    protected virtual void raisePropertyChangedEvent([CallerMemberName]string a_propertyName = null)
    {
      // Local copy keeps a concurrent unsubscribe from nulling the handler between check and call.
      var vPropertyChanged = PropertyChanged;
      if (vPropertyChanged != null)
        vPropertyChanged(this, new PropertyChangedEventArgs(a_propertyName));
    }

    protected virtual bool setProperty<T>(ref T a_storage, T a_value, [CallerMemberName]string a_propertyName = null)
    {
      // Null is tested first because a_value.Equals would throw; null over null returns false.
      if (a_value == null)
      {
        // set to value and raise
        if (a_storage != null)
        {
          a_storage = a_value;
          raisePropertyChangedEvent(a_propertyName);

          return true;
        }
      }
      // replace if different and raise
      else if (!a_value.Equals(a_storage))
      {
        a_storage = a_value;
        raisePropertyChangedEvent(a_propertyName);

        return true;
      }

      return false;
    }

    #region Debug Interface

    /// <summary>
    /// Calls to this method are dropped unless DEBUG is defined.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void verifyPropertyName(string a_propertyName)
    {
      if (TypeDescriptor.GetProperties(this)[a_propertyName] == null)
        throw new Exception("Invalid property name: " + a_propertyName);
    }

    #endregion

    #endregion

  }

}
