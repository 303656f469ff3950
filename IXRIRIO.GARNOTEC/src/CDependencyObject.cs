/*
 * Keeps local values per property descriptor and resolves a property in a fixed order: the local
 * value first, then, for inheritable properties, the first local value found up the parent chain,
 * and finally the descriptor's default. setValue and clearValue compare the resolved value before
 * and after a write, and on a difference they notify the descriptor's callback, then
 * dependencyPropertyChanged listeners, then PropertyChanged. Assigning parent moves this object's
 * subscriptions to the new parent's relation and value events, so inherited changes cascade down
 * through children. The GUI factory is taken once, from an explicit provider or from the parent,
 * and is announced through guiFactoryAvailable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    public class CDependencyObject : INotifyPropertyChanged, IDependencyObjectParent, IGUIElementFactoryProvider
    {
       /// <summary>
       /// Start of the ancestor chain walked by getValue, getValueSource and
       /// getInheritedDependencyProperties.
       /// </summary>
       private IDependencyObjectParent m_parent;
       /// <summary>
       /// Snapshot taken in Parent_parentRelationChanging and consumed, then reset to null, in
       /// Parent_parentRelationChanged, so the old ancestry's inheritable properties are still
       /// known once the new ancestry is in place.
       /// </summary>
       private IEnumerable<CBaseDependencyProperty> m_savedchangedProperties;

       public event PropertyChangedEventHandler PropertyChanged;

       /// <summary>
       /// Raised for every effective value change. Children subscribe to this event on their
       /// parent, which is how inherited changes travel down the tree.
       /// </summary>
       public event EventHandler<CDependencyObjectPropertyChangedEventArgs> dependencyPropertyChanged;

       /// <summary>
       /// The old value is the resolved one, so it may be inherited or the default. For example,
       /// replacing an inherited 5 with a local 5 stores the local value but raises nothing.
       /// </summary>
       public void setValue<T>(CDependencyProperty<T> a_dependencyProperty, T a_value)
       {
            T oldValue = getValue<T>(a_dependencyProperty);

            // Storing null still counts as a local value, and it then hides both inherited and
            // default values.
            m_currentLocalDepPropValues[a_dependencyProperty] = a_value;

            // Read back through the virtual getValue, so the value that is compared and subscribed
            // is whatever getValue reports, not a_value itself.
            T newValue = getValue(a_dependencyProperty);

            // Change notifications go out before the nested-object subscription below is moved.
            onValueChangedIfDiff(a_dependencyProperty, oldValue, newValue);

            //Wenn der alte oder neue Wert ein DependencyObject ist, dann unseren Event da ran hängen
            if(oldValue is CDependencyObject)
            {
                CDependencyObject oldDepObj = oldValue as CDependencyObject;
                oldDepObj.dependencyPropertyChanged -= subDepPropertyChanged;
            }
            // When old and new are the same object, the removal above followed by this addition
            // leaves one handler attached instead of stacking a second one.
            if (newValue is CDependencyObject)
            {
                CDependencyObject newDepObj = newValue as CDependencyObject;
                newDepObj.dependencyPropertyChanged += subDepPropertyChanged;
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to react when a dependency object stored as a value
        /// changes one of its own properties.
        /// </summary>
        protected virtual void subDepPropertyChanged(object sender, CDependencyObjectPropertyChangedEventArgs e)
        {
        }

        protected virtual void onPropertyChanged(string a_strName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
        }

        /// <summary>
        /// A null old value is handled first because Equals cannot be called on it. Null to null
        /// raises nothing, null to anything raises a change, and otherwise Equals decides, so two
        /// boxed 3s count as equal.
        /// </summary>
        protected void onValueChangedIfDiff(CBaseDependencyProperty a_dependencyProperty, Object a_oldValue, Object a_newValue)
        {
            if(a_oldValue == null)
            {
                if(a_newValue == null)
                    return;

                onValueChanged(a_dependencyProperty, a_oldValue);
                return;
            }

            if(!a_oldValue.Equals(a_newValue))
                onValueChanged(a_dependencyProperty, a_oldValue);
        }

        /// <summary>
        /// The descriptor's callback runs first. Next, dependencyPropertyChanged lets children
        /// propagate the change, and last, PropertyChanged is raised under the property's name.
        /// </summary>
        private void onValueChanged(CBaseDependencyProperty a_dependencyProperty, Object a_oldValue)
        {
            a_dependencyProperty.onValueChanged(this, a_oldValue);
            dependencyPropertyChanged?.Invoke(this, new CDependencyObjectPropertyChangedEventArgs(a_dependencyProperty, a_oldValue));
            onPropertyChanged(a_dependencyProperty.name);
        }

        /// <summary>
        /// For example, take an inheritable property with no local value here or on the parent,
        /// while the grandparent holds 7: the walk returns 7. A non-inheritable property goes
        /// straight to the default. Ancestors are asked only for local values, never for their
        /// defaults.
        /// </summary>
        public virtual T getValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            // The cast matches because only setValue<T> with this same typed descriptor writes the
            // entry.
            if(m_currentLocalDepPropValues.ContainsKey(a_dependencyProperty))
                return (T)m_currentLocalDepPropValues[a_dependencyProperty];
            
            //Wir haben kein lokales DependecyPro mit selben namen.
            
            //Falls das inheritance gesetzt ist, dann gehen wir denn parent nach, falls wir einen haben
            if(a_dependencyProperty.isInheritanceSupported)
            {
                IDependencyObjectParent parent = this.parent;
                while(parent != null)
                {
                    if(parent.hasLocalValue(a_dependencyProperty))
                        return parent.getLocalValue(a_dependencyProperty);

                    parent = parent.parent;
                }
            }

            //Nix gefunden, bzw nicht erlaubt bzw kein parent d.h den default Wert zurückgeben
            return a_dependencyProperty.defaultValue;
        }

        /// <summary>
        /// Does nothing without a local value. Otherwise it removes the local value and notifies
        /// only if the resolved value differs; for example, removing a local 3 while the parent
        /// holds 3 raises nothing.
        /// </summary>
        public void clearValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            if(!m_currentLocalDepPropValues.ContainsKey(a_dependencyProperty))
                return;
            
            //Den Wert den wir gerade haben aufheben und den neu ermittelten Wert holen
            T oldValue = getValue<T>(a_dependencyProperty);

            //Den Wert löschen
            m_currentLocalDepPropValues.Remove(a_dependencyProperty);

            // After removal, getValue yields the inherited value or the default.
            onValueChangedIfDiff(a_dependencyProperty, oldValue, getValue<T>(a_dependencyProperty));
        }

        public bool hasLocalValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            return m_currentLocalDepPropValues.ContainsKey(a_dependencyProperty);
        }

        /// <summary>
        /// Has no existence check, so the dictionary indexer throws when there is no local value.
        /// getValue calls hasLocalValue before this.
        /// </summary>
        public T getLocalValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            return (T)m_currentLocalDepPropValues[a_dependencyProperty];
        }

        /// <summary>
        /// Returns the dictionary's key collection, which children filter to find the inheritable
        /// properties their ancestry carries.
        /// </summary>
        public IEnumerable<CBaseDependencyProperty> getLocalProperties()
        {
            return m_currentLocalDepPropValues.Keys;
        }

        public IDependencyObjectParent parent
        {
            get
            {
                return m_parent;
            }

            // Does nothing when the same reference is assigned. Otherwise the order is: detach
            // from the old parent, snapshot its inheritable properties, raise
            // parentRelationChanging so children snapshot too, swap, attach, then notify.
            set
            {
				if(m_parent != value)
				{
					if(m_parent != null)
					{
						parent.parentRelationChanged -= Parent_parentRelationChanged;
						parent.parentRelationChanging -= Parent_parentRelationChanging;
						parent.dependencyPropertyChanged -= Parent_dependencyPropertyChanged;
					}

					// Must be taken before m_parent is replaced, because afterwards the old
					// ancestry can no longer be reached.
					IEnumerable<CBaseDependencyProperty> savedchangedProperties = getInheritedDependencyProperties(m_parent);
					parentRelationChanging?.Invoke(this, EventArgs.Empty);
					
					m_parent = value;
					if (m_parent != null)
					{
						parent.parentRelationChanged += Parent_parentRelationChanged;
						parent.parentRelationChanging += Parent_parentRelationChanging;
						parent.dependencyPropertyChanged += Parent_dependencyPropertyChanged;
					}
					// Only fills a missing factory and never replaces one already obtained.
					updateFirstGUIFactory();
					onPropertyChanged("parent");
					// Raises PropertyChanged for the union of old and new inheritable properties,
					// so listeners also re-read properties that only the old ancestry supplied.
					onDepParentChanged(savedchangedProperties);
					// Descendants snapshotted their old ancestry on parentRelationChanging; this
					// event lets them refresh in turn.
					onParentRelationChanged();
				}
			}
        }

        /// <summary>
        /// A parent that holds a local value reports LocalValue, and this maps it to Inherited
        /// here. Only a chain that bottoms out in Default reports Default.
        /// </summary>
        public virtual ValueSource getValueSource(CBaseDependencyProperty a_depProperty)
        {
            if(m_currentLocalDepPropValues.ContainsKey(a_depProperty))
                return ValueSource.LocalValue;

            if(a_depProperty.isInheritanceSupported && parent != null)
            {
                if(parent.getValueSource(a_depProperty) == ValueSource.Default)
                    return ValueSource.Default;

                return ValueSource.Inherited;
            }

            return ValueSource.Default;
        }

        private void Parent_dependencyPropertyChanged(object sender, CDependencyObjectPropertyChangedEventArgs e)
        {
            if(!e.dependencyProperty.isInheritanceSupported)
                return;

            // The base getValueSource yields only LocalValue, Inherited or Default, but it is
            // virtual, so an override may report Animation.
            ValueSource source = getValueSource(e.dependencyProperty);
            //Falls diese Eigenschaft einen LocalValue hat bzw. wird, dann müssen wir nicht propagieren 
            if(source == ValueSource.LocalValue || source == ValueSource.Animation)
                return;

            // Reuses the parent's old value without an equality check. Raising this object's own
            // dependencyPropertyChanged carries the change on to grandchildren.
            onValueChanged(e.dependencyProperty, e.oldValue);
        }

        /// <summary>
        /// An ancestor's parent is about to change, so the currently inherited properties are
        /// snapshotted and the notice is forwarded to this object's own children.
        /// </summary>
        private void Parent_parentRelationChanging(object sender, EventArgs e)
        {
            m_savedchangedProperties = getInheritedDependencyProperties(m_parent);
            parentRelationChanging?.Invoke(this, EventArgs.Empty);
        }

        private void Parent_parentRelationChanged(object sender, EventArgs e)
        {
            updateFirstGUIFactory(); 
            onParentRelationChanged();
            // Null when no changing notice came first, in which case no per-property notifications
            // are raised.
            if(m_savedchangedProperties != null)
            {
                onDepParentChanged(m_savedchangedProperties);
                m_savedchangedProperties = null;
            }
        }

        protected virtual void onParentRelationChanged()
        {
            parentRelationChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler parentRelationChanging;
        public event EventHandler parentRelationChanged;

        /// <summary>
        /// For example, old {A,B} and new {B,C} give PropertyChanged for A, B and C, each raised
        /// once thanks to Distinct.
        /// </summary>
        private void onDepParentChanged(IEnumerable<CBaseDependencyProperty> a_oldChangedPro)
        {
            IEnumerable<CBaseDependencyProperty> inheritedPro = getInheritedDependencyProperties(m_parent);

            //Müssen IPropertieChanged für alle vorher, jetzt oder demnächst mal inheritance zanhen propertiey auslösen.
            foreach(CBaseDependencyProperty changedProperty in a_oldChangedPro.Concat(inheritedPro).Distinct())
                onPropertyChanged(changedProperty.name);
        }

        /// <summary>
        /// Walks the parent chain when called, but each Where is a deferred LINQ query over an
        /// ancestor's live key collection, evaluated only when the result is enumerated.
        /// </summary>
        private IEnumerable<CBaseDependencyProperty> getInheritedDependencyProperties(IDependencyObjectParent a_parent)
        {
            if(a_parent == null)
                return new CBaseDependencyProperty[] { };

            IEnumerable<CBaseDependencyProperty> returnValue = a_parent.getLocalProperties().Where(p => p.isInheritanceSupported);
            //Hier können wie rekursiv gehen, da mit jedem Sprung weiter nach oben mehr Geerbt wird
            if(a_parent.parent != null)
                returnValue = returnValue.Concat(getInheritedDependencyProperties(a_parent.parent)).Distinct();
        
            return returnValue;
        }

        /// <summary>
        /// Source and target share a type, so a pass-through converter is used. The target is this
        /// object's property wrapped in a CDepBindingPoint.
        /// </summary>
        public CBinding<PropertyType, PropertyType> createBinding<PropertyType>(CDependencyProperty<PropertyType> a_targetProperty, CBindingPoint<PropertyType> a_bindingSource, BindingDirection a_bindingDirection = BindingDirection.SourceToTarget)
        {
          return new CBinding<PropertyType, PropertyType>(a_bindingSource, new CDepBindingPoint<PropertyType>(this, a_targetProperty), a_bindingDirection, new CNullValueConverter<PropertyType>());
        }

        /// <summary>
        /// The converter turns source values into the target property's type.
        /// </summary>
        public CBinding<TargetPropertyType, SourcePropertyType> createBinding<TargetPropertyType, SourcePropertyType>(CDependencyProperty<TargetPropertyType> a_targetProperty, CBindingPoint<SourcePropertyType> a_bindingSource, BindingDirection a_bindingDirection, IValueConverter <SourcePropertyType, TargetPropertyType> a_valueConverter)
        {
          return new CBinding<TargetPropertyType, SourcePropertyType>(a_bindingSource, new CDepBindingPoint<TargetPropertyType>(this, a_targetProperty), a_bindingDirection, a_valueConverter);
        }

        public void unregisterBinding<TargetPropertyType, SourcePropertyType>(CBinding<TargetPropertyType, SourcePropertyType> a_binding)
        {
          a_binding.unregister();
        }

        private IGUIElementFactoryProvider m_guiFactoryProvider;
        /// <summary>
        /// Throws if a provider is already set. It subscribes to the provider so that a factory
        /// that becomes available later is still picked up.
        /// </summary>
        public IGUIElementFactoryProvider guiFactoryProvider
        {
            get
            {
                return m_guiFactoryProvider;
            }
            set
            {
                if(m_guiFactoryProvider != null)
                    throw new InvalidOperationException();

                m_guiFactoryProvider = value;
                m_guiFactoryProvider.guiFactoryAvailable += delegate (object s, EventArgs e)
                { //Falls keiner den Wert zwischendurch holt, dann das ganze mal
                    updateFirstGUIFactory();
                };
                updateFirstGUIFactory();
            }
        }

        /// <summary>
        /// The order of sources is: an explicit provider, then the parent as a factory provider,
        /// then the parent as a dependency object. Once found, the factory is kept, and the
        /// availability event and PropertyChanged fire.
        /// </summary>
        private void updateFirstGUIFactory()
        {
            if(m_guiFactory == null)
            {
                if(guiFactoryProvider != null)
                    m_guiFactory = guiFactoryProvider.guiFactory;
                else if(this.parent is IGUIElementFactoryProvider)
                    m_guiFactory = ((IGUIElementFactoryProvider)this.parent).guiFactory;
                else if(this.parent is CDependencyObject)
                    m_guiFactory = ((CDependencyObject)parent).guiFactory;

                if(m_guiFactory != null)
                {
                    onGuiFactoryAvailable();
                    onPropertyChanged("guiFactory");
                }
            }
        }

        private IGUIElementFactory m_guiFactory;
        public IGUIElementFactory guiFactory
        {
            get
            {
                return m_guiFactory;
            }
        }

        protected virtual void onGuiFactoryAvailable()
        {
            guiFactoryAvailable?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler guiFactoryAvailable;
        
        /// <summary>
        /// Keys are descriptor references. A key's presence marks a local value, even one that is
        /// null.
        /// </summary>
        private Dictionary<CBaseDependencyProperty, Object> m_currentLocalDepPropValues = new Dictionary<CBaseDependencyProperty, Object>();
    }

    /// <summary>
    /// Passed with dependencyPropertyChanged; it carries the previous effective value, while the
    /// new one is read from the sender through getValue.
    /// </summary>
    public class CDependencyObjectPropertyChangedEventArgs: EventArgs
    {
        public CDependencyObjectPropertyChangedEventArgs(CBaseDependencyProperty a_dependencyProperty, Object a_oldValue)
        {
            dependencyProperty = a_dependencyProperty;
            oldValue = a_oldValue;
        }

        public CBaseDependencyProperty dependencyProperty
        {
            get;
            private set;
        }

        public Object oldValue
        {
            get;
            private set;
        }
    }
}
