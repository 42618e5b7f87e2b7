using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using evranex.com.magic.commands;

namespace evranex.com.magic.vm
{
  /// <summary>
  /// Represents the view model of a filter button (checkbox implemented as a toggle button)
  /// </summary>
  public class FilterButtonViewModel : ObservableObject, IDisposable
  {
    protected ICommand _objFilterSelect;
    protected ICommand _objFilterDeselect;
    protected ICommand _objPersistentFilterSelect;
    List<string> _lstRangeValues;
    bool _bSelected;
    // events
    public event EventHandler FilterSelectionChanged;
    // this event catches toggle button "dispatcher events" it has no filter logic or complexity
    public event EventHandler FilterPersistentSelectionChanged;

    /// <summary>
    /// Standard Constructor
    /// </summary>
    public FilterButtonViewModel()
    {
      // From, To and NamePart stay null with this constructor.
      ID = string.Empty;
      Name = string.Empty;
      Range = string.Empty;
      _lstRangeValues = new List<string>();
    }

    /// <summary>
    /// Create a FilterButtonViewModel using the id property of an object defined using JSON
    /// </summary>
    /// <param name="objDynamic"></param>
    public FilterButtonViewModel(dynamic objDynamic)
    {
      ID = objDynamic.id.ToString();
      // name of filter in the toggle button list
      Name = objDynamic.name.ToString();
      // show selecitons if using a dynamic range from / to display
      NamePart = Name + "    ";
      // range is a list of descrete values such as facility types, or question po
      Range = objDynamic.range.ToString();
      _lstRangeValues = new List<string>();
		  // Split does not trim, so "a, b" yields "a" and " b". An empty range yields one empty
		  // string, never an empty list.
		  _lstRangeValues = Range.Split(',').ToList();
      // If the json object has from and to defined, this is a freeform timestamp filter
	    From =(objDynamic.from==null)?null:objDynamic.from.ToString();
	    To = (objDynamic.to==null) ? null : objDynamic.to.ToString();
    }

    #region .   Properties    .
    /// <summary>
    /// Public property, get only, string: ID to distinquish button in a list of buttons
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// Public property, get only, string: name of filter
    /// </summary>
    public string Name { get; private set; }
	public string From { get; private set; }
	public string To { get; private set; }
	public string NamePart { get; private set; }
    /// <summary>
    /// Public property, get only, string: range courses or selected values
    /// </summary>
    public string Range { get; private set; }
    /// <summary>
    /// Public property, get only, list of string: display order of string objects should follow the string order
    /// </summary>
    public List<string> ListFilterRange { get { return _lstRangeValues; } private set { _lstRangeValues = value; } }
    /// <summary>
    /// Public property, get and set, bool: If the button is selected, true or false
    /// </summary>
    public bool Selected
    {
      get { return _bSelected; }
      set
      {
        // Raises PropertyChanged on every set, even when the value is unchanged, and never raises
        // FilterSelectionChanged by itself.
        _bSelected = value;
        RaisePropertyChanged("Selected");
      }
    }
    #endregion  .   Properties  .
    #region .   Commands      .
    /// <summary>
    /// Selects the filter. Button Toggle is a checkbox ui element.
    /// </summary>
    public ICommand FilterSelect
    {
      get
      {
        if (_objFilterSelect == null)
        {
          // Created once and cached, so every binding shares one instance. CanExecute is always
          // true.
          _objFilterSelect = new DelegateCommand(() => OnFilterSelected(), () => true);
        }

        return _objFilterSelect;
      }
    }
    /// <summary>
    /// Allows user to toggle a toggle button into an unselected mode, a reset control for lists and cascading search
    /// </summary>
    public ICommand DeselectFilter
    {
      get
      {
        if (_objFilterDeselect == null)
        {
          _objFilterDeselect = new DelegateCommand(() => OnFilterDeselected(), () => true);
        }

        return _objFilterDeselect;
      }
    }
    /// <summary>
    /// Allows the user to toggle a certain toggle button into the on state
    /// </summary>
    public ICommand PersistentFilterSelect
    {
      get
      {
        if (_objPersistentFilterSelect == null)
        {
          _objPersistentFilterSelect = new DelegateCommand(() => OnPersistentFilterSelected(), () => true);
        }

        return _objPersistentFilterSelect;
      }
    }
    #endregion  .   Commands    .
    #region .   Command Logic   .
    /// <summary>
    /// Command Logic: dispatch filter changed event
    /// </summary>
    protected void OnFilterSelected()
    {
      // Selected is not changed here; listeners read whatever value it holds.
      DispatchFilterChangedEvent();
    }

    /// <summary>
    /// Command Logic: Reset the filter button selection
    /// </summary>
    protected void OnFilterDeselected()
    {
      // Cleared before dispatching so that handlers already see the button as off.
      Selected = false;
      DispatchFilterChangedEvent();
    }

    /// <summary>
    /// Command Logic: Dispatch event to inform other implmentation items that the filter button changed
    /// </summary>
    protected void DispatchFilterChangedEvent()
    {
      // With no subscribers this does nothing, because the null check and the call act on one read
      // of the delegate.
      FilterSelectionChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Command Logic: Toggle the button into the on state
    /// </summary>
    protected void OnPersistentFilterSelected()
    {
      DispatchPersistentFilterChangedEvent();
    }

    /// <summary>
    /// Command Logic: Dispatch the toggle button event
    /// </summary>
    protected void DispatchPersistentFilterChangedEvent()
    {
      FilterPersistentSelectionChanged?.Invoke(this, new EventArgs());
    }
    #endregion  .   Command Logic  .
    #region .   Cleanup       .
    /// <summary>
    /// Nothing to release here; derived classes override this to free their own resources.
    /// </summary>
    protected virtual void Dispose(bool disposing) { }
    /// <summary>
    /// Cleanup
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion  .   Cleanup     .
  }
}
