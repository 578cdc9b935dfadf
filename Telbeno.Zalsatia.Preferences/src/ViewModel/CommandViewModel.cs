using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
  /// <summary>
  /// The control of command binding and UI.
  /// </summary>
  public class CommandViewModel : INotifyPropertyChanged
  {
    #region Private variables

    /// <summary>
    /// The default value of Visibility is Visible, since that is the first member of the enum.
    /// </summary>
    private Visibility m_isVisbility;
    private bool m_isEnabled;
    private bool m_isActive;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets control's command.
    /// </summary>
    public ICommand Command { get; private set; }

    /// <summary>
    /// Gets the control name.
    /// </summary>
    public String DisplayName { get; protected set; }

    /// <summary>
    /// Gets and sets the control active status. true when Selected.
    /// </summary>
    public bool IsActive
    {
      get
      {
        return m_isActive;
      }
      set
      {
        m_isActive = value;
        OnPropertyChanged("IsActive");
      }
    }

    /// <summary>
    /// Gets and sets the control visiable stauts. true when visible.
    /// </summary>
    public Visibility Visibility
    {
      get
      {
        return m_isVisbility;
      }
      set
      {
        m_isVisbility = value;
        OnPropertyChanged("Visibility");
      }
    }

    /// <summary>
    /// Gets and sets the control enable stauts. true when selectable/click-able.
    /// </summary>
    public bool IsEnabled
    {
      get
      {
        return m_isEnabled;
      }
      set
      {
        m_isEnabled = value;
        OnPropertyChanged("IsEnabled");
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Creates a new command.
    /// </summary>
    /// <param name="displayName">
    /// Name of the control.
    /// </param>
    /// <param name="command">
    /// The command bound to the control.
    /// </param>
    public CommandViewModel(string displayName, ICommand command)
    {
      try
      {
        // The exception thrown here is caught below and only logged, so a null command still
        // creates an instance with a null Command.
        if (command == null)
        {
          throw new ArgumentNullException("command");
        }

        DisplayName = displayName;
        Command = command;
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
      }

    }
    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    ///  This is to update the new status of the properties revealed by teh control.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      try
      {
        PropertyChangedEventHandler handler = PropertyChanged;

        if (handler != null)
        {
          var e = new PropertyChangedEventArgs(propertyName);
          handler(this, e);
        }
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
      }
    }

    #endregion
  }
}
