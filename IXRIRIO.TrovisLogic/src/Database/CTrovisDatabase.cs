/*
 * Base database that installs a delayed-operation invoker pointing back at itself and keeps an
 * optional message box provider in the database's language. The provider gets the current language
 * when it is assigned and again on every language change. The invoker calls an action method
 * repeatedly, handling the delayed operations it reports between calls, until it returns something
 * other than Delayed.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisLogic.Database
{
  public abstract class CTrovisDatabase : CBaseDatabase
  {

    private IMessageBoxProvider m_messageBoxProvider = null;
    public IMessageBoxProvider messageBoxProvider
    {
      get { return m_messageBoxProvider; }
      set
      {
        m_messageBoxProvider = value;
        // A newly assigned provider is brought to the current language at once, so it does not
        // wait for the next change event.
        messageBoxProvider?.setLanguage(language);
      }
    }

    public CTrovisDatabase()
    {
      // The back reference gives the invoker access to messageBoxProvider when it handles message
      // box operations.
      delayMethodInvoker = new CTrovisDelayMethodInvoker() { database = this };
      languageChangedEvent += (sender, e) =>
      {
        messageBoxProvider?.setLanguage(language);
      };
    }
  }

  /// <summary>
  /// Repeats an action method until it stops returning Delayed, performing each pending delayed
  /// operation between calls.
  /// </summary>
  internal class CTrovisDelayMethodInvoker : IDelayMethodInvoker
  {

    public CTrovisDatabase database { get; set; }

    /// <summary>
    /// Any operation name other than a message box ends up here and throws unless a subclass
    /// overrides it.
    /// </summary>
    protected virtual void executeDelayedOperationAction(string a_delayedOperationName)
    {
      throw new System.NotSupportedException("The delayed operation '" + a_delayedOperationName + "' is not supported!");
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool invokeActionMethod(System.Func<System.Collections.Generic.IList<IDelayedOperation>, IActionResult> a_method)
    {
      return invokeDynamic(a_method).result == TResult.OK;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool invokeActionMethod(System.Func<int, System.Collections.Generic.IList<IDelayedOperation>, IActionResult> a_method, int a_nIndex)
    {
      return invokeDynamic(a_method, a_nIndex).result == TResult.OK;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool invokeActionMethod(System.Func<System.Collections.Generic.IList<IBaseParameter>, System.Collections.Generic.IList<IDelayedOperation>, IActionResult> a_method, System.Collections.Generic.IList<IBaseParameter> a_paramList)
    {
      return invokeDynamic(a_method, a_paramList).result == TResult.OK;
    }

    /// <summary>
    /// The first call gets an empty operation list; after a Delayed result the method is called
    /// again with the list it returned, now holding results for the operations handled here.
    /// </summary>
    private IActionResult invokeDynamic(System.Delegate a_method, params object[] a_args)
    {
      System.Collections.Generic.IList<IDelayedOperation> resultDelayedPropertyStore = new System.Collections.Generic.List<IDelayedOperation>();
      // Loops with no bound; it ends only when the method returns something other than Delayed.
      while (true)
      {
        // A fresh array each pass appends the latest operation list as the last argument after the
        // caller's own arguments.
        object[] combinedParams = new object[a_args.Length + 1];
        a_args.CopyTo(combinedParams, 0);
        combinedParams[a_args.Length] = resultDelayedPropertyStore;
        IActionResult result = (IActionResult)a_method.DynamicInvoke(combinedParams);

        // evaluate results of method
        if (result.result != TResult.Delayed)
        {
          return result;
        }
        else
        {
          resultDelayedPropertyStore = result.delayedPropertyStore;

          // handle delayed operations
          foreach (IDelayedOperation delayOperation in resultDelayedPropertyStore)
          {
            // Operations already marked completed are left alone, so each one is shown or executed
            // once.
            if (!delayOperation.isCompleted)
            {
              // Matched without regard to case. The message box case needs messageBoxProvider set
              // on the database and six arguments in the cast order: three strings, then button,
              // icon and default button.
              switch (delayOperation.operationName.ToLowerInvariant())
              {
                case "showmessagebox":
                  ProviderMessageBoxResultEx mbresult = database.messageBoxProvider.Show(
                                                                  (string)delayOperation.operationArguments[0],
                                                                  (string)delayOperation.operationArguments[1],
                                                                  (string)delayOperation.operationArguments[2],
                                                                  (ProviderMessageBoxButtons)delayOperation.operationArguments[3],
                                                                  (ProviderMessageBoxIcon)delayOperation.operationArguments[4],
                                                                  (ProviderMessageBoxDefaultButton)delayOperation.operationArguments[5]
                                                                  );
                  delayOperation.isCompleted = true;
                  // The pressed-button result is handed back as a one-element array for the method
                  // to read on its next call.
                  delayOperation.results = new object[] { mbresult };
                  break;
                default:
                  executeDelayedOperationAction(delayOperation.operationName);
                  break;
              }
            }
          }
        }
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public IEditActionResult invokeEditActionMethod(System.Func<IBaseTreeNode, System.Collections.Generic.IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_ParameterTreeNode)
    {
      // Returns the full final result, cast to the edit-result type, instead of reducing it to a
      // bool.
      return (IEditActionResult)invokeDynamic(a_method, a_ParameterTreeNode);
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool invokeVersionConversionMethod(System.Func<int, int, System.Collections.Generic.IList<IDelayedOperation>, IActionResult> a_method, int a_nFrom, int a_nTo)
    {
      return invokeDynamic(a_method, a_nFrom, a_nTo).result == TResult.OK;
    }
  }
}
