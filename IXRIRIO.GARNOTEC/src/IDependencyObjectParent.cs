namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A dependency object can have an owner (parent). 
	/// The parent must not be a CUIElement, is an object that must not be an visual element but when it is a visual element,
	/// the property inheritance and its parent's resources take place.
	/// The parent can be e.g. a UI element but then the inheritance take place and its resources are used (before the global ones).
	/// The parent's purpose is typically for DataTemplate, i.e. they need a place where the inheritance of DataContext takes place
	/// and the owner of the template needs to access it.
	/// </summary>
	public interface IDependencyObjectParent
	{
		/// <summary>
		/// Returns whether this dependency object itself holds a value for the property, without
		/// looking at the parents chain. This mirrors getLocalValue, which reads only that same
		/// value. A false result here does not imply the property has no value. getValueSource can
		/// still report Inherited when a parent supplies the value, or Default when nothing in the
		/// chain does. Listeners for inherited properties should be attached to the parent's
		/// dependencyPropertyChanged event and moved between parentRelationChanging and
		/// parentRelationChanged.
		/// </summary>
		System.Boolean hasLocalValue<T>(CDependencyProperty<T> a_dependencyProperty);

		/// <summary>
		/// Gets the local value for a property. Contrary to getValue, the parents chain is not looked at. Only the vlaue that is set directly at this dependency object is taken into account.
		/// </summary>
		/// <typeparam name="T">The type of the property's value.</typeparam>
		/// <param name="a_dependencyProperty">The property.</param>
		/// <returns></returns>
		T getLocalValue<T>(CDependencyProperty<T> a_dependencyProperty);

		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>The parent.</value>
		IDependencyObjectParent parent { get; set; }

		/// <summary>
		/// Occurs when the parent property relation is about to chang.
		/// Property change notification for inherited properties must remove listeners from the parent's DependencyPropertyChanged event.
		/// </summary>
		event System.EventHandler parentRelationChanging;

		/// <summary>
		/// Occurs after the parent property relation was changed.
		/// When potentially inherited properties are changed, removal and re-registering of handlers to the parent's DependencyPropertyChanged event takes place.
		/// </summary>
		event System.EventHandler parentRelationChanged;

		/// <summary>
		/// Gets all the properties that have local values.
		/// </summary>
		/// <returns></returns>
		System.Collections.Generic.IEnumerable<CBaseDependencyProperty> getLocalProperties();

		/// <summary>
		/// Occurs when the dependency property of this parent is changed.
		/// </summary>
		event System.EventHandler<CDependencyObjectPropertyChangedEventArgs> dependencyPropertyChanged;

		/// <summary>
		/// Gets the source of the inheritance. If it is not inherited, but set directly at this level, LocalValue is returned (even if a value is set for a parent's part).
		/// If nothing is found, Default is returned and the value of the property is the default property value.
		/// </summary>
		/// <param name="a_dependencyProperty">The property.</param>
		/// <returns></returns>
		ValueSource getValueSource(CBaseDependencyProperty a_dependencyProperty);
	}
}
