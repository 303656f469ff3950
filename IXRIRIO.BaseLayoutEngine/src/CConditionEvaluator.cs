using System.Windows;
using System.Windows.Media.Animation;
using System.ComponentModel;

using IXRIRIO.TermResolver;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.BaseLayoutEngine
{
  public class CConditionEvaluator : INotifyPropertyChanged
  {
    // link to the bool term
    private string m_strBoolTerm;

    // resolver
    private IValueResolver m_valueResolver;

    // to say if const
    public bool isConst { get; private set; }

    // get the else type
    public ElseType elseType { get; private set; }

    // current evaluated value
    private bool m_bCurrentValue;

    // invert evaluation
    private bool m_bInvers;

    /// <summary>
    /// Construct the evaluator
    /// </summary>
    public CConditionEvaluator( CCondition a_condition, IValueResolver a_valueResolver )
    {
      m_valueResolver = a_valueResolver;

      m_strBoolTerm = a_condition.condition;
      // A missing condition means the item is always shown, so it becomes the constant term
      // "True".
      if ( string.IsNullOrEmpty( m_strBoolTerm ) )
      {
        m_strBoolTerm = "True";
      }

      // Only the exact spellings "True" and "False" count as constant; any other text, such as
      // "true", is treated as a term to resolve.
      isConst = m_strBoolTerm == "True" || m_strBoolTerm == "False";
      m_bInvers = a_condition.isIfNot;
      elseType = a_condition.elseType;
    }

    /// <summary>
    /// gets the evaluator current value
    /// </summary>
    public bool currentValue 
    {
      get
      {
        return m_bCurrentValue;
      }

      private set 
      { 
        // Setting the same value raises no PropertyChanged event.
        if ( value != m_bCurrentValue )
        { 
          m_bCurrentValue = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("currentValue"));
        } 
      }
    }

    /// <summary>
    /// sets the current value
    /// </summary>
    /// <param name="a_bValue"></param>
    public void setCurrentValue( bool a_bValue )
    {
      // The value passed in is inverted the same way as a resolved one, so callers always pass the
      // raw result.
      if ( m_bInvers )
      {
        currentValue = !a_bValue;
      }
      else
      {
        currentValue = a_bValue;
      }
    }

    /// <summary>
    /// Update the evaluated value
    /// </summary>
    public void updateResult()
    {
      // The term is wrapped in braces before it is resolved. bool.Parse throws if the result is
      // not "True" or "False" (any case, surrounding spaces allowed).
      bool b = bool.Parse( m_valueResolver.parseText( "{" + m_strBoolTerm + "}" , true, null ) );  
      if ( m_bInvers )
      {
        currentValue = !b;
      }
      else
      {
        currentValue = b;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
