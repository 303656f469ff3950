/*
 * Runs a parameterless view method by reflection and keeps the element it leaves in the database's
 * guiElement as the presenter's content, which getContent returns. An exception from the call
 * replaces that content with a red TextBlock holding the error message. setDatabase must be called
 * first, because both other methods use the stored database.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.TrovisView4Logic
  {
  public class CBaseViewContentPresenter : UserControl
    {
    private CTV4BaseDatabase m_database = null;

    public void
      setDatabase(CTV4BaseDatabase a_database)
      {
      this.m_database = a_database;
      }

    public void
      executeViewFunction(MethodInfo a_methodInfo,
                          Object     a_object)
      {
      if (a_methodInfo.GetParameters().Length != 0)
        throw new InvalidOperationException();

      // Cleared before the call, so an element from an earlier run is not returned when the method
      // sets none or fails.
      this.m_database.guiElement = null;

      try
        {
        a_methodInfo.Invoke(a_object, null);
        }
      catch (Exception ex)
        {
        String strError = ex.Message;

        // Invoke wraps the method's own exception, so the inner message is shown instead of the
        // wrapper's generic text.
        if (ex is TargetInvocationException)
          strError = (ex as TargetInvocationException).InnerException.Message;

        this.m_database.guiElement = new TextBlock {Text = strError, Foreground = Brushes.Red};
        }
      }


    public FrameworkElement
      getContent()
      {
      return (FrameworkElement)this.m_database.guiElement;
      }
    }
  }
