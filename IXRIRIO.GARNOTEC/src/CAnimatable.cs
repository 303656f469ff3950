/*
 * Layers animated values over a dependency object's ordinary property values. beginAnimation turns
 * a timeline into a clock and hands it to applyAnimationClock. That method moves the property off
 * any earlier clock, records it under the new clock with its current value as base value, writes
 * the first animated value and starts the clock on a dispatcher timer. Time events from the clock
 * recompute every property on that clock, and its Stopped state event unregisters the clock. Three
 * dictionaries hold the shared state, and getValue and getValueSource consult them before falling
 * back to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    public class CAnimatable : CDependencyObject
    {
        public void beginAnimation<T>(CDependencyProperty<T> a_dependencyProperty, CAnimationTimeline<T> a_timeline)
        {
            applyAnimationClock(a_dependencyProperty, a_timeline.createClock());
        }
        
        public void applyAnimationClock<T>(CDependencyProperty<T> a_dependencyProperty, CAnimationClock<T> a_clock)
        {
            {
                // Stop old animation for this dependency property
                if (m_animationDepDict.ContainsKey(a_dependencyProperty) && m_animationDict.ContainsKey(m_animationDepDict[a_dependencyProperty]))
                {
                    // The cast holds because a property of type T is only ever mapped to a clock
                    // of the same T.
                    CAnimationClock<T> clock = (CAnimationClock<T>)m_animationDepDict[a_dependencyProperty];
                    // Only this property's entry leaves the old clock, which keeps running for any
                    // other properties it animates.
                    m_animationDict[clock].Remove(m_animationDict[clock].Find(a => a.depProperty == a_dependencyProperty));
                }

                // Associate animation info with new clock
                if (!m_animationDict.ContainsKey(a_clock))
                {
                    // Handlers are attached only while the clock is not registered (new, or detached
                    // when it stopped), so applying the same clock to several properties does not
                    // add duplicate handlers.
                    m_animationDict.Add(a_clock, new List<CAnimationInfo>());
                    a_clock.currentTimeInvalidated += animationClock_currentTimeInvalidated;
                    a_clock.currentStateInvalidated += animationClock_currentStateInvalidated;
                }

                // getValue still returns any animated value left by the replaced clock. A new
                // animation without a from value therefore starts where the old one stopped, not
                // from the underlying property value.
                m_animationDict[a_clock].Add(new CAnimationInfo(a_dependencyProperty, getValue(a_dependencyProperty)));
                // Overwrites any earlier mapping, so each property is driven by at most one clock.
                m_animationDepDict[a_dependencyProperty] = a_clock;

                // Set current animation values
                setAnimationValues(a_clock);

                // Start the clock
                a_clock.start(guiFactory.createDispatcherTimer());
            }
        }
        
        /// <summary>
        /// Pairs an animated property with the value captured when the animation was applied. That
        /// value is passed to the timeline as base value on every update.
        /// </summary>
        private class CAnimationInfo
        {
            public CAnimationInfo(CBaseDependencyProperty a_depProperty, object a_baseValue)
            {
                depProperty = a_depProperty;
                baseValue = a_baseValue;
            }
            public CBaseDependencyProperty depProperty { get; private set; }
            public object baseValue { get; private set; }
        }

        /// <summary>
        /// On Stopped the clock's entries are always dropped and its handlers detached; animated
        /// values are cleared only under FillBehavior.Stop, otherwise the last value stays in place.
        /// </summary>
        private void animationClock_currentStateInvalidated<T>(CAnimationClock<T> a_clock, EventArgs e)
        {
            switch (a_clock.currentState)
            {
                case ClockState.Stopped:
                    // If timeline is not fill behavior, stop animation
                    if (a_clock.timeline.fillBehavior == FillBehavior.Stop)
                    {
                        // The cast holds because every entry in this clock's list was added for a
                        // property of the clock's T.
                        foreach (CDependencyProperty<T> p in m_animationDict[a_clock].Select(a => a.depProperty))
                        {
                            clearAnimationValue(p);
                            // Once the mapping is gone, getValueSource falls back to the base
                            // class for this property.
                            m_animationDepDict.Remove(p);
                        }
                    }
                    // Runs for every fill behavior, so a held clock is no longer updated, while
                    // its animated values stay in m_animationValues.
                    m_animationDict.Remove(a_clock);
                    a_clock.currentTimeInvalidated -= animationClock_currentTimeInvalidated;
                    a_clock.currentStateInvalidated -= animationClock_currentStateInvalidated;
                    break;
                case ClockState.Active:
                case ClockState.Filling:
                    break;
                default:
                    // Any state other than Stopped, Active or Filling is rejected.
                    throw new NotImplementedException();
            }
        }

        private void animationClock_currentTimeInvalidated<T>(CAnimationClock<T> a_clock, EventArgs e)
        {
            setAnimationValues(a_clock);
        }

        private void setAnimationValues<T>(CAnimationClock<T> a_clock)
        {
            foreach (CAnimationInfo info in m_animationDict[a_clock])
            {
                // When the clock is stopped, progress is null, and the timeline returns its start
                // value.
                T fValue = a_clock.timeline.getValue(a_clock.currentProgress, (T)info.baseValue);
                setAnimationValue((CDependencyProperty<T>)info.depProperty, fValue);
            }
        }

        private void setAnimationValue<T>(CDependencyProperty<T> a_dependencyProperty, T a_aniValue)
        {
            // Reading the value before and after the write lets onValueChangedIfDiff compare the
            // two; the first write compares the base value with the animated one.
            T nOldValue = getValue(a_dependencyProperty);
            m_animationValues[a_dependencyProperty] = a_aniValue;
            T nNewValue = getValue(a_dependencyProperty);
            onValueChangedIfDiff(a_dependencyProperty, nOldValue, nNewValue);
        }

        private void clearAnimationValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            // A property with no animated value is left alone, so clearing it twice raises no
            // second change.
            if (!m_animationValues.ContainsKey(a_dependencyProperty))
                return;
            T nOldValue = getValue(a_dependencyProperty);
            m_animationValues.Remove(a_dependencyProperty);
            T nNewValue = getValue(a_dependencyProperty);
            onValueChangedIfDiff(a_dependencyProperty, nOldValue, nNewValue);
        }

        public override T getValue<T>(CDependencyProperty<T> a_dependencyProperty)
        {
            {
                // Return animation value if property is being animated
                if (m_animationValues.ContainsKey(a_dependencyProperty))
                    return (T)m_animationValues[a_dependencyProperty];
            }
            return base.getValue(a_dependencyProperty);
        }

        public override ValueSource getValueSource(CBaseDependencyProperty a_depProperty)
        {
            {
                // Decided by the property-to-clock map, so a property whose animated value was
                // cleared while the mapping remains still reports Animation.
                if (m_animationDepDict.ContainsKey(a_depProperty))
                    return ValueSource.Animation;
            }
            return base.getValueSource(a_depProperty);
        }

        /// <summary>
        /// Clock, stored as object so clocks of different T share one map, to the properties it
        /// animates.
        /// </summary>
        private Dictionary<object, List<CAnimationInfo>> m_animationDict = new Dictionary<object, List<CAnimationInfo>>();
        /// <summary>
        /// Property to the clock currently driving it.
        /// </summary>
        private Dictionary<CBaseDependencyProperty, object> m_animationDepDict = new Dictionary<CBaseDependencyProperty, object>();
        /// <summary>
        /// Property to its latest animated value, boxed.
        /// </summary>
        private Dictionary<CBaseDependencyProperty, object> m_animationValues = new Dictionary<CBaseDependencyProperty, object>();
    }
}
