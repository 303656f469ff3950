/*
 * Provides the shared base for database directory entries. It holds link resolver arrays for the
 * SIF create, read, write and update calls, the directory flag word, and the tree node the
 * directory currently sits under. The SIF getters pass those arrays to the database's current
 * function table, which turns them into tree item lists, and the dependency lookup scans the same
 * arrays for links fed by a given source column. Flag setters refuse changes when the database
 * reports isVersion42OrNewer. Otherwise they update m_flags and raise directoryFlagsChangedEvent
 * only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic {
  /// <summary>
  /// Subclasses must supply name and may override the SIF names, the pre and post hooks and the
  /// cyclic defaults; most single-parameter ITreeItem members throw NotSupportedException.
  /// </summary>
  public abstract class CBaseDirectory : CFunctionEnabled, IBaseDirectory, ITreeItem {

    /// <summary>
    /// Resolvers for the SIF create call; any of these arrays may stay null, and the dependency
    /// scan skips null arrays.
    /// </summary>
    protected IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver[] m_SIFCreateParams;

    protected IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver[] m_SIFUpdateFromSIFParams;

    protected IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver[] m_SIFUpdateToSIFParams;

    protected IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver[] m_SIFReadParams;

    protected IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver[] m_SIFWriteParams;

    /// <summary>
    /// Tree node this directory is currently attached to; treeItemFlags reads and writes through
    /// it, so it must be set before that property is used.
    /// </summary>
    private IBaseTreeNode m_currentTreeNode;

    /// <summary>
    /// Flag word that loadDefaultFlags copies into m_flags.
    /// </summary>
    protected TDirectoryFlags m_defaultFlags;

    /// <summary>
    /// Live flag bits tested and changed by directoryFlags and the individual flag properties.
    /// </summary>
    protected TDirectoryFlags m_flags;

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public CBaseDirectory(CBaseDatabase a_database)
      : base() {
      // Keeps the database whose current function table builds the SIF parameter lists and whose
      // isVersion42OrNewer setting blocks flag changes.
      this.m_database = a_database;
    }

    public event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;

    /// <summary>
    /// Raised only by the flag setters after m_flags has really changed, with this directory as
    /// sender and EventArgs.Empty; subclasses can override it to react before or instead of the
    /// event.
    /// </summary>
    protected virtual void onDirectoryFlagsChanged() {
      if (this.directoryFlagsChangedEvent != null) {
        this.directoryFlagsChangedEvent(this, EventArgs.Empty);
      }
    }

    #region Methods

    #region IBaseDirectory Members

    public abstract string name {
      get;
    }

    /// <summary>
    /// Each default pre and post hook does no work, leaves the delayed operation list untouched and
    /// returns the result converted from true; subclasses override the ones they need.
    /// </summary>
    public virtual IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual void view() {
    }

    /// <summary>
    /// Default cyclic action does nothing; cyclicTime supplies a default of 10 that subclasses may
    /// override.
    /// </summary>
    public virtual IActionResult cyclicAction(IList<IDelayedOperation> a_delayedOperations) {
      return (CSimpleActionResult)true;
    }

    public virtual int cyclicTime {
      get {
        return 10;
      }
    }

    /// <summary>
    /// Each SIF getter builds a new list on every call by passing its resolver array to
    /// buildParamList of the database's current function table. No function ID is passed, so no
    /// default parameters are substituted.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual IList<ITreeItem> getSIFCreateParams() {
      return this.m_database.currentFunctionTable.buildParamList(this.m_SIFCreateParams);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual IList<ITreeItem> getSIFUpdateFromSIFParams() {
      return this.m_database.currentFunctionTable.buildParamList(this.m_SIFUpdateFromSIFParams);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual IList<ITreeItem> getSIFUpdateToSIFParams() {
      return this.m_database.currentFunctionTable.buildParamList(this.m_SIFUpdateToSIFParams);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual IList<ITreeItem> getSIFReadParams() {
      return this.m_database.currentFunctionTable.buildParamList(this.m_SIFReadParams);
    }

    public virtual IList<ITreeItem> getSIFWriteParams() {
      return this.m_database.currentFunctionTable.buildParamList(this.m_SIFWriteParams);
    }

    /// <summary>
    /// True only when SIFAssemblyName differs from the empty string; since the base getter returns
    /// an empty name, this stays false unless a subclass overrides SIFAssemblyName.
    /// </summary>
    public virtual bool hasSIF {
      get {
        return (SIFAssemblyName != "");
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual string SIFAssemblyName {
      get {
        return "";
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual string SIFClassName {
      get {
        return "";
      }
    }

    #endregion
    #region ILinkable Members

    /// <summary>
    /// Passes -1 as the ID, so each resolver's hasSource is asked about the column with that ID
    /// value.
    /// </summary>
    public IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, TDependencyResolveFlags a_resolveFlags) {
      return this.getDependentParametersInternal(a_strSourceCol, -1, a_resolveFlags);
    }

    /// <summary>
    /// Collects the base class's dependents, then adds those of every SIF resolver whose hasSource
    /// matches the column and ID. The result is keyed by parameter id, so it comes back sorted by
    /// id.
    /// </summary>
    protected override IEnumerable<IBaseParameter> getDependentParametersInternal(string a_strSourceCol, int a_nID, TDependencyResolveFlags a_resolveFlags) {
      SortedDictionary<int, IBaseParameter> finalResult = new SortedDictionary<int, IBaseParameter>();
      // SortedDictionary.Add throws ArgumentException if the base result contains two parameters
      // with the same id.
      foreach (IBaseParameter baseParam in base.getDependentParametersInternal(a_strSourceCol, a_nID, a_resolveFlags)) { //!<<< base is CFunctionEnabled
        finalResult.Add(baseParam.id, baseParam);
      }
      // Arrays are scanned in a fixed order: create, read, write, update-from-SIF, update-to-SIF;
      // each matching resolver adds its own dependents to finalResult using this directory's
      // callerID.
      if (this.m_SIFCreateParams != null) {
        foreach (LinkResolver.CBaseLinkResolver o in this.m_SIFCreateParams) {
          if (o.hasSource(a_strSourceCol, a_nID)) {
            o.addDependentParametersToDict(finalResult, this.callerID, a_resolveFlags);
          }
        }
      }
      if (this.m_SIFReadParams != null) {
        foreach (LinkResolver.CBaseLinkResolver o in this.m_SIFReadParams) {
          if (o.hasSource(a_strSourceCol, a_nID)) {
            o.addDependentParametersToDict(finalResult, this.callerID, a_resolveFlags);
          }
        }
      }
      if (this.m_SIFWriteParams != null) {
        foreach (LinkResolver.CBaseLinkResolver o in this.m_SIFWriteParams) {
          if (o.hasSource(a_strSourceCol, a_nID)) {
            o.addDependentParametersToDict(finalResult, this.callerID, a_resolveFlags);
          }
        }
      }
      if (this.m_SIFUpdateFromSIFParams != null) {
        foreach (LinkResolver.CBaseLinkResolver o in this.m_SIFUpdateFromSIFParams) {
          if (o.hasSource(a_strSourceCol, a_nID)) {
            o.addDependentParametersToDict(finalResult, this.callerID, a_resolveFlags);
          }
        }
      }
      if (this.m_SIFUpdateToSIFParams != null) {
        foreach (LinkResolver.CBaseLinkResolver o in this.m_SIFUpdateToSIFParams) {
          if (o.hasSource(a_strSourceCol, a_nID)) {
            o.addDependentParametersToDict(finalResult, this.callerID, a_resolveFlags);
          }
        }
      }
      // Values enumerates in ascending key order, e.g. ids 7, 2, 5 come back as 2, 5, 7.
      return finalResult.Values;
    }
    #endregion

    #region ITreeItem Members

    /// <summary>
    /// For a directory the tree item's text is its name; assigning it is not supported.
    /// </summary>
    public string Value {
      set {
        throw new System.NotSupportedException();
      }

      get {
        return this.name;
      }
    }

    /// <summary>
    /// The remaining text, range and value members describe a single parameter and are not
    /// supported on a directory: every access throws NotSupportedException.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string shortName {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string comment {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string help {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string rangeString {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string defaultValue {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string unit {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string edit {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string communicationItem {
      get {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// Setter throws before comparing when isVersion42OrNewer is set, so even assigning the current
    /// value fails then; otherwise the event fires only if the new flags differ.
    /// </summary>
    public virtual TDirectoryFlags directoryFlags {
      get {
        return this.m_flags;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        if (this.m_flags != value) {
          this.m_flags = value;
          this.onDirectoryFlagsChanged();
        }
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public TParameterFlags parameterFlags {
      get {
        throw new System.NotSupportedException();
      }

      set {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public TSeparatorFlags separatorFlags {
      get {
        throw new System.NotSupportedException();
      }

      set {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual int iconIndex {
      get {
        throw new System.NotSupportedException();
      }

      set {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual string errorMessage {
      get {
        throw new System.NotSupportedException();
      }

      set {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual double minValue {
      get {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual double maxValue {
      get {
        throw new System.NotSupportedException();
      }
    }

    /// <summary>
    /// Plain stored reference with no checks; treeItemFlags depends on it being non-null.
    /// </summary>
    public IBaseTreeNode currentTreeNode {
      get {
        return this.m_currentTreeNode;
      }

      set {
        this.m_currentTreeNode = value;
      }
    }

    /// <summary>
    /// Reads and writes the flags of the current tree node rather than a field of this directory;
    /// the setter is blocked by isVersion42OrNewer like the other flag setters.
    /// </summary>
    public TTreeItemFlags treeItemFlags {
      get {
        return this.m_currentTreeNode.treeItemFlags;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        this.m_currentTreeNode.treeItemFlags = value;
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public double doubleValue {
      get {
        throw new System.NotSupportedException();
      }
      set {
        throw new System.NotSupportedException();
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public int intValue {
      get {
        throw new System.NotSupportedException();
      }

      set {
        throw new System.NotSupportedException();
      }
    }

    #endregion

    #region IReadWriteFlags Members

    /// <summary> 
    /// Sets the flags to the default values
    /// </summary> 
    public void loadDefaultFlags() {
      // Copies the defaults straight into m_flags, with no isVersion42OrNewer check and without
      // raising directoryFlagsChangedEvent even when the flags change.
      this.m_flags = this.m_defaultFlags;
    }

    /// <summary>
    /// Each flag property sets or clears one bit and compares the old and new words. For example,
    /// with m_flags = Locked|Read, setting lockedFlag to true leaves the word unchanged and raises
    /// no event, while setting it to false clears Locked and raises one.
    /// </summary>
    public bool lockedFlag {
      get {
        return (this.m_flags & TDirectoryFlags.Locked) == TDirectoryFlags.Locked;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        TDirectoryFlags oldFlags = this.m_flags;
        if (value) {
          this.m_flags = this.m_flags | TDirectoryFlags.Locked;
        } else {
          this.m_flags = this.m_flags & ~TDirectoryFlags.Locked;
        }
        if (oldFlags != this.m_flags) {
          this.onDirectoryFlagsChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern as lockedFlag for the Read bit; other bits are left as they are.
    /// </summary>
    public bool readFlag {
      get {
        return (this.m_flags & TDirectoryFlags.Read) == TDirectoryFlags.Read;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        TDirectoryFlags oldFlags = this.m_flags;
        if (value) {
          this.m_flags = this.m_flags | TDirectoryFlags.Read;
        } else {
          this.m_flags = this.m_flags & ~TDirectoryFlags.Read;
        }
        if (oldFlags != this.m_flags) {
          this.onDirectoryFlagsChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern for the Visible bit.
    /// </summary>
    public bool visibleFlag {
      get {
        return (this.m_flags & TDirectoryFlags.Visible) == TDirectoryFlags.Visible;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        TDirectoryFlags oldFlags = this.m_flags;
        if (value) {
          this.m_flags = this.m_flags | TDirectoryFlags.Visible;
        } else {
          this.m_flags = this.m_flags & ~TDirectoryFlags.Visible;
        }
        if (oldFlags != this.m_flags) {
          this.onDirectoryFlagsChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern for the Write bit.
    /// </summary>
    public bool writeFlag {
      get {
        return (this.m_flags & TDirectoryFlags.Write) == TDirectoryFlags.Write;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        TDirectoryFlags oldFlags = this.m_flags;
        if (value) {
          this.m_flags = this.m_flags | TDirectoryFlags.Write;
        } else {
          this.m_flags = this.m_flags & ~TDirectoryFlags.Write;
        }
        if (oldFlags != this.m_flags) {
          this.onDirectoryFlagsChanged();
        }
      }
    }

    /// <summary>
    /// Same pattern for the Individual bit.
    /// </summary>
    public bool individualFlag {
      get {
        return (this.m_flags & TDirectoryFlags.Individual) == TDirectoryFlags.Individual;
      }

      set {
        if (this.m_database.isVersion42OrNewer) {
          throw new System.NotSupportedException();
        }
        TDirectoryFlags oldFlags = this.m_flags;
        if (value) {
          this.m_flags = this.m_flags | TDirectoryFlags.Individual;
        } else {
          this.m_flags = this.m_flags & ~TDirectoryFlags.Individual;
        }
        if (oldFlags != this.m_flags) {
          this.onDirectoryFlagsChanged();
        }
      }
    }

    #endregion

    #endregion

  }
}
