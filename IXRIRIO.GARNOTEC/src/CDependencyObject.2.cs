/*
 * Keeps a fixed table of dependency properties and their values for each object. The constructor
 * finds the properties by reflection over the public static fields of the runtime type and stores
 * each CBaseDependencyProperty in the next slot, so slot i of _dependencyProperties,
 * _dependencyValues and _inheritedDependencyValues always refers to the same property. Every
 * listing and lookup member scans only the first _nDependencyValueCount slots. A property with
 * inheritance support counts as set through the inherited array, any other through the local
 * array.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    [Serializable]
    public class CDependencyObject : CUIItem
    {
        protected object[] _dependencyValues;
        protected CBaseDependencyProperty[] _dependencyProperties;
        private int _nDependencyValueCount;
        protected object[] _inheritedDependencyValues;

        public event EventHandler<CDependencyObjectPropertyChangedEventArgs> depPropertyChanged;
        public event EventHandler<CDependencyObjectPropertyChangedEventArgs> depPropertyChangedHandled;

        public CDependencyObject()
        {
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
            // Each array has 100 slots; a type exposing more than 100 property fields makes the
            // constructor throw IndexOutOfRangeException.
            _dependencyProperties = new CBaseDependencyProperty[100];
            _dependencyValues = new object[100];
            _inheritedDependencyValues = new object[100];
            foreach (var fieldInfo in fields)
            {
                // Fields of other types, and fields whose value is null, fail the pattern match
                // and are skipped.
                if (!(fieldInfo.GetValue(null) is CBaseDependencyProperty depProp)) continue;
                _dependencyProperties[_nDependencyValueCount] = depProp;
                _dependencyValues[_nDependencyValueCount] = null;
                _nDependencyValueCount++;
            }
        }

        /// <summary>
        /// Lists only properties that hold a value in their own array; a property with inheritance
        /// support that has a local value but no inherited value is left out.
        /// </summary>
        protected IList<CBaseDependencyProperty> localDependencyProperties
        {
            get
            {
                List<CBaseDependencyProperty> list = new List<CBaseDependencyProperty>();
                for (int i = 0; i < _nDependencyValueCount; i++)
                {
                    if (_dependencyProperties[i].isInheritanceSupported)
                    {
                        if (_inheritedDependencyValues[i] == null)
                            continue;
                    }
                    else if (_dependencyValues[i] == null)
                        continue;

                    list.Add(_dependencyProperties[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Hook for subclasses, called with a changed property; the base does nothing.
        /// </summary>
        protected virtual void subDepPropertyChanged(object sender, CDependencyObjectPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Wraps the property and this object into event args and hands them to the overload that
        /// takes those args.
        /// </summary>
        protected void onDepPropertyChanged(CBaseDependencyProperty a_property)
        {
            var args = new CDependencyObjectPropertyChangedEventArgs(a_property, this);
            this.onDepPropertyChanged(args);
        }

        public IList<CBaseDependencyProperty> dependencyProperties
        {
            get
            {
                List<CBaseDependencyProperty> list = new List<CBaseDependencyProperty>();
                for (int i = 0; i < _nDependencyValueCount; i++)
                {
                    list.Add(_dependencyProperties[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Splits the table by isOwnedByTALVATRA; customDependencyProperties returns exactly the
        /// other entries, so together the two lists make up dependencyProperties.
        /// </summary>
        public IList<CBaseDependencyProperty> talvatraDependencyProperties
        {
            get
            {
                List<CBaseDependencyProperty> list = new List<CBaseDependencyProperty>();
                for (int i = 0; i < _nDependencyValueCount; i++)
                {
                    if (_dependencyProperties[i].isOwnedByTALVATRA)
                        list.Add(_dependencyProperties[i]);
                }

                return list;
            }
        }

        public IList<CBaseDependencyProperty> customDependencyProperties
        {
            get
            {
                List<CBaseDependencyProperty> list = new List<CBaseDependencyProperty>();
                for (int i = 0; i < _nDependencyValueCount; i++)
                {
                    if (!_dependencyProperties[i].isOwnedByTALVATRA)
                        list.Add(_dependencyProperties[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Matches by name rather than by reference, stops at the first slot with that name, and
        /// returns false for a name not in the table.
        /// </summary>
        public bool isDependencyPropertySet(CBaseDependencyProperty a_property)
        {
            for (int i = 0; i < _nDependencyValueCount; i++)
            {
                if (_dependencyProperties[i].name == a_property.name)
                {
                    if (_dependencyProperties[i].isInheritanceSupported)
                    {
                        return _inheritedDependencyValues[i] != null;
                    }
                    return _dependencyValues[i] != null;
                }
            }
            return false;
        }

        public object getValueByPropertyName(string a_name)
        {
            if (a_name == null)
            {
                throw new ArgumentNullException();
            }
            for (int i = 0; i < _nDependencyValueCount; i++)
            {
                if (!(_dependencyProperties[i].name == a_name)) continue;
                // Lookup order is local value, then inherited value, then the property's own
                // getObjectValue for this object; an unknown name yields null.
                object obj = _dependencyValues[i] ?? _inheritedDependencyValues[i];
                if (obj != null) return obj;
                return _dependencyProperties[i].getObjectValue(this);
            }

            return null;
        }
    }
}
