/*
 * Base element of the layout tree: it runs the measure, arrange and render passes and routes mouse
 * events. measure turns the available size into desiredSize by applying margin and min/max limits
 * around measureOverride. arrange turns the parent's rectangle into renderRect using margin,
 * alignment and flow direction around arrangeOverride. render pushes renderRect's offset and an
 * optional clip, then draws the background, renderOverride and the children. Changed UI dependency
 * properties become invalidations according to their flags, and each invalidation only clears a
 * validity flag and raises an event. Mouse events bubble to the nearest UI ancestor, translated by
 * renderRect, until a handler marks them handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    public class CUIElement : CAnimatable
    {
        /// <summary>
        /// NaN means no explicit width, and CMinMax then applies only the min and max limits; like
        /// every UIDPF_MEASURE property, a change invalidates this element's measure.
        /// </summary>
        public static readonly CUIDependencyProperty<double> widthProperty =
            new CUIDependencyProperty<double>(
                "width", "Layout", double.NaN,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        public static readonly CUIDependencyProperty<double> heightProperty =
            new CUIDependencyProperty<double>(
                "height", "Layout", double.NaN,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        /// <summary>
        /// The defaults 0 and positive infinity leave the size unconstrained; when a minimum
        /// exceeds its maximum, CMinMax lets the minimum win.
        /// </summary>
        public static readonly CUIDependencyProperty<double> minWidthProperty =
            new CUIDependencyProperty<double>(
                "minWidth", "Layout", 0.0,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        public static readonly CUIDependencyProperty<double> minHeightProperty =
            new CUIDependencyProperty<double>(
                "minHeight", "Layout", 0.0,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        public static readonly CUIDependencyProperty<double> maxWidthProperty =
            new CUIDependencyProperty<double>(
                "maxWidth", "Layout", double.PositiveInfinity,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        public static readonly CUIDependencyProperty<double> maxHeightProperty =
            new CUIDependencyProperty<double>(
                "maxHeight", "Layout", double.PositiveInfinity,
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        /// <summary>
        /// Alignments carry only UIDPF_ARRANGE: arrange reads them to choose both the size used and
        /// the position, while measure does not read them.
        /// </summary>
        public static readonly CUIDependencyProperty<HorizontalAlignment> horizontalAlignmentProperty =
            new CUIDependencyProperty<HorizontalAlignment>(
                "horizontalAlignment", "Layout", HorizontalAlignment.Stretch,
                UIDependencyPropertyFlags.UIDPF_ARRANGE);
        public static readonly CUIDependencyProperty<VerticalAlignment> verticalAlignmentProperty =
            new CUIDependencyProperty<VerticalAlignment>(
                "verticalAlignment", "Layout", VerticalAlignment.Stretch,
                UIDependencyPropertyFlags.UIDPF_ARRANGE);
        /// <summary>
        /// Visibility is marked focus relevant, so a change also reaches the UI ancestors; its
        /// change callback decides separately whether measure, render and isVisible need updating.
        /// </summary>
        public static readonly CUIDependencyProperty<Visibility> visibilityProperty =
            new CUIDependencyProperty<Visibility>(
                "visibility", "Layout", Visibility.Visible,
                UIDependencyPropertyFlags.UIDPF_FOCUS_RELEVANT,
                false,
                onVisibilityPropertyChanged);
        /// <summary>
        /// In measure the margin is taken from the available size and added back to desiredSize; in
        /// arrange it is mirrored left to right under right-to-left flow.
        /// </summary>
        public static readonly CUIDependencyProperty<TThickness> marginProperty =
            new CUIDependencyProperty<TThickness>(
                "margin", "Layout", new TThickness(0.0),
                UIDependencyPropertyFlags.UIDPF_MEASURE);
        /// <summary>
        /// A change invalidates arrange and render only; none of the measure passes here read the
        /// flow direction, while arrange, render and the panels use it to mirror horizontal
        /// positions.
        /// </summary>
        public static readonly CUIDependencyProperty<FlowDirection> flowDirectionProperty =
            new CUIDependencyProperty<FlowDirection>(
                "flowDirection", "Layout", FlowDirection.LeftToRight,
                UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER,
                true);
        /// <summary>
        /// When not null, render fills the full renderRect size with it before renderOverride
        /// draws; null means no fill.
        /// </summary>
        public static readonly CUIDependencyProperty<IBrush> backgroundProperty =
            new CUIDependencyProperty<IBrush>(
                "background", "Brushes", null,
                UIDependencyPropertyFlags.UIDPF_RENDER,
                true);
        public static readonly CUIDependencyProperty<IBrush> foregroundProperty =
            new CUIDependencyProperty<IBrush>(
                "foreground", "Brushes", null,
                UIDependencyPropertyFlags.UIDPF_RENDER,
                true);
        /// <summary>
        /// UIDPF_NONE: changing the cursor triggers no invalidation of any pass.
        /// </summary>
        public static readonly CUIDependencyProperty<CCursor> cursorProperty =
               new CUIDependencyProperty<CCursor>(
                   "cursor", "Sonstiges", null,
                   UIDependencyPropertyFlags.UIDPF_NONE,
                   true);
        /// <summary>
        /// When true, render clips all drawing of this element and its children to renderRect's
        /// size.
        /// </summary>
        public static readonly CUIDependencyProperty<bool> useAutoClippingProperty =
            new CUIDependencyProperty<bool>(
                "useAutoClipping", "Layout", true,
                UIDependencyPropertyFlags.UIDPF_RENDER,
                true);

        /// <summary>
        /// Computed, not set by users: updateIsVisible writes it through the private setter, and it
        /// stays false while the element has no parent.
        /// </summary>
        public static readonly CUIDependencyProperty<bool> isVisibleProperty =
            new CUIDependencyProperty<bool>(
                "isVisible", "Layout", false,
                UIDependencyPropertyFlags.UIDPF_NONE,
                false,
                onIsVisiblePropertyChanged);

        private static void onIsVisiblePropertyChanged(object sender, CDependencyPropertyChangedEventArgs e)
        {
            ((CUIElement)e.dependencyObject).onIsVisibleChanged();
        }

        /// <summary>
        /// A hidden element no longer counts as under the mouse, so isMouseEntered is cleared; that
        /// setter raises a change only if the value actually changes.
        /// </summary>
        protected virtual void onIsVisibleChanged()
        {
            if (!isVisible)
            {
                isMouseEntered = false;
            }
        }

        public bool isVisible
        {
            get
            {
                return getValue(isVisibleProperty);
            }
            private set
            {
                setValue(isVisibleProperty, value);
            }
        }

        public bool useAutoClipping
        {
            get
            {
                return getValue(useAutoClippingProperty);
            }
            set
            {
                setValue(useAutoClippingProperty, value);
            }
        }

        public Visibility visibility
        {
            get
            {
                return getValue(visibilityProperty);
            }
            set
            {
                setValue(visibilityProperty, value);
            }
        }

        public double width
        {
            get
            {
                return getValue(widthProperty);
            }
            set
            {
                setValue(widthProperty, value);
            }
        }

        public double height
        {
            get
            {
                return getValue(heightProperty);
            }
            set
            {
                setValue(heightProperty, value);
            }
        }

        public double minWidth
        {
            get
            {
                return getValue(minWidthProperty);
            }
            set
            {
                setValue(minWidthProperty, value);
            }
        }

        public double minHeight
        {
            get
            {
                return getValue(minHeightProperty);
            }
            set
            {
                setValue(minHeightProperty, value);
            }
        }

        public double maxWidth
        {
            get
            {
                return getValue(maxWidthProperty);
            }
            set
            {
                setValue(maxWidthProperty, value);
            }
        }

        public double maxHeight
        {
            get
            {
                return getValue(maxHeightProperty);
            }
            set
            {
                setValue(maxHeightProperty, value);
            }
        }

        public TThickness margin
        {
            get
            {
                return getValue(marginProperty);
            }
            set
            {
                setValue(marginProperty, value);
            }
        }

        public HorizontalAlignment horizontalAlignment
        {
            get
            {
                return getValue(horizontalAlignmentProperty);
            }
            set
            {
                setValue(horizontalAlignmentProperty, value);
            }
        }

        public VerticalAlignment verticalAlignment
        {
            get
            {
                return getValue(verticalAlignmentProperty);
            }
            set
            {
                setValue(verticalAlignmentProperty, value);
            }
        }

        public IBrush background
        {
            get
            {
                return getValue(backgroundProperty);
            }
            set
            {
                setValue(backgroundProperty, value);
            }
        }

        public IBrush foreground
        {
            get
            {
                return getValue(foregroundProperty);
            }
            set
            {
                setValue(foregroundProperty, value);
            }
        }

        public CCursor cursor
        {
            get
            {
                return getValue(cursorProperty);
            }
            set
            {
                setValue(cursorProperty, value);
            }
        }
        
        /// <summary>
        /// The base handling runs first, then isVisible is recomputed for this element and its
        /// whole subtree.
        /// </summary>
        protected override void onParentRelationChanged()
        {
            base.onParentRelationChanged();

            // Falls der Parent wechselt muss isVisible neu berechnet werden.
            updateIsVisible();
        }

        /// <summary>
        /// Returns foreground unchanged, which is null unless one has been set.
        /// </summary>
        protected IBrush getRenderingForeground()
        {
            return this.foreground;
        }

        /// <summary>
        /// Written only by measure; it includes the margin, and is 0x0 while the element is
        /// collapsed.
        /// </summary>
        public TSize desiredSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Folds width and height into the min/max limits. Example: width 50, maxWidth 40, minWidth
        /// 45 gives maxWidth max(min(50,40),45) = 45 and minWidth max(min(50,45),45) = 45; with
        /// width NaN, minWidth 10 and the default maxWidth, the limits are 10 to infinity. The
        /// minimum always wins over the maximum.
        /// </summary>
        private class CMinMax
        {
            public double maxWidth { get; private set; }
            public double maxHeight { get; private set; }
            public double minWidth { get; private set; }
            public double minHeight { get; private set; }

            public CMinMax(CUIElement a_uiElement)
            {
                var fMaxHeight = a_uiElement.maxHeight;
                var fMaxWidth = a_uiElement.maxWidth;
                var fMinWidth = a_uiElement.minWidth;
                var fMinHeight = a_uiElement.minHeight;

                // constrain again by width and height if set
                var width = a_uiElement.width;
                var forWidth = double.IsNaN(width) ? double.PositiveInfinity : width;
                maxWidth = Math.Max(Math.Min(forWidth, fMaxWidth), fMinWidth);
                forWidth = double.IsNaN(width) ? 0 : width;
                minWidth = Math.Max(Math.Min(forWidth, maxWidth), fMinWidth);

                var height = a_uiElement.height;
                var forHeight = double.IsNaN(height) ? double.PositiveInfinity : height;
                maxHeight = Math.Max(Math.Min(forHeight, fMaxHeight), fMinHeight);
                forHeight = double.IsNaN(height) ? 0 : height;
                minHeight = Math.Max(Math.Min(forHeight, maxHeight), fMinHeight);
            }
        }

        /// <summary>
        /// These flags have private setters: measure, arrange and render set them true, and only
        /// the matching invalidate method sets them false; neither spreads to parents or children.
        /// </summary>
        public bool isMeasureValid
        {
            get; private set;
        }

        /// <summary>
        /// Position and size relative to the parent's render origin, the same nesting render's
        /// pushed offset and absoluteLeft/absoluteTop use; empty when collapsed.
        /// </summary>
        public TRectangle renderRect
        {
            get; private set;
        }

        public bool isArrangeValid
        {
            get; private set;
        }

        public bool isRenderValid
        {
            get; private set;
        }

        /// <summary>
        /// This property wraps flowDirectionProperty;
        /// getEffectiveThickness, getEffectiveHorizontalAlignment and the panels read this one.
        /// </summary>
        public FlowDirection flowDirection
        {
            get
            {
                return getValue(flowDirectionProperty);
            }
            set
            {
                setValue(flowDirectionProperty, value);
            }
        }

        /// <summary>
        /// Methode wird aufgerufen, wenn sich eine <see cref="CUIDependencyProperty{T}"/> ändert.
        /// </summary>
        /// <typeparam name="T">Typ von dem die <see cref="CUIDependencyProperty{T}"/> ist.</typeparam>
        /// <param name="a_depProperty"><see cref="CUIDependencyProperty{T}"/> die sich geändert hat.</param>
        internal void onUIDependencyPropertyChanged<T>(CUIDependencyProperty<T> a_depProperty)
        {
            // Same flag handling as subDepPropertyChanged, for typed UI properties.
            processUIDependencyPropertyFlags(a_depProperty, a_depProperty.uiFlags);
        }

        /// <summary>
        /// Walks up through uiParent, so parents that are not UI elements are skipped; an element
        /// is not its own child.
        /// </summary>
        public bool isChildOf(CUIElement a_potentionalParent)
        {
            for (CUIElement uiParent = this.uiParent; uiParent != null; uiParent = uiParent.uiParent)
            {
                if (uiParent == a_potentionalParent)
                    return true;
            }
            return false;
        }

        public event EventHandler measureInvalidated;
        /// <summary>
        /// Raised by invalidateMeasure, invalidateArrange and invalidateRender on every call,
        /// whether or not the element was already invalid.
        /// </summary>
        public event EventHandler arrangeInvalidated;
        public event EventHandler renderingInvalidated;

        /// <summary>
        /// m_nCurrentlyInConstruction is static, so while it is above zero every element ignores
        /// property changes here. Properties with inheritance support invalidate measure and
        /// arrange across the subtree; other properties invalidate them only on this element.
        /// Render is invalidated here only. The parent flags go to the nearest UI ancestor, and
        /// focus-relevant changes go up through onFocusRelevantPropertyChanged. Flags are tested by
        /// masking, so one property can trigger several of these steps.
        /// </summary>
        private void processUIDependencyPropertyFlags(CBaseDependencyProperty a_dependencyProperty,
            UIDependencyPropertyFlags a_flags)
        {
            if (m_nCurrentlyInConstruction > 0)
            {
                return;
            }

            if (a_dependencyProperty.isInheritanceSupported)
            {
                invalidateMeasureOrArrangeWithInheritance(a_flags, a_dependencyProperty);
            }
            else
            {
                if ((a_flags & UIDependencyPropertyFlags.UIDPF_MEASURE) == UIDependencyPropertyFlags.UIDPF_MEASURE)
                {
                    invalidateMeasure();
                }

                if ((a_flags & UIDependencyPropertyFlags.UIDPF_ARRANGE) == UIDependencyPropertyFlags.UIDPF_ARRANGE)
                {
                    invalidateArrange();
                }
            }

            if ((a_flags & UIDependencyPropertyFlags.UIDPF_RENDER) == UIDependencyPropertyFlags.UIDPF_RENDER)
            {
                invalidateRender();
            }

            if (uiParent != null)
            {
                if ((a_flags & UIDependencyPropertyFlags.UIDPF_PARENT_MEASURE) == UIDependencyPropertyFlags.UIDPF_PARENT_MEASURE)
                {
                    uiParent.invalidateMeasure();
                }

                if ((a_flags & UIDependencyPropertyFlags.UIDPF_PARENT_ARRANGE) == UIDependencyPropertyFlags.UIDPF_PARENT_ARRANGE)
                {
                    uiParent.invalidateArrange();
                }
            }

            if ((a_flags & UIDependencyPropertyFlags.UIDPF_FOCUS_RELEVANT) == UIDependencyPropertyFlags.UIDPF_FOCUS_RELEVANT)
            {
                onFocusRelevantPropertyChanged();
            }
        }

        /// <summary>
        /// Passes the notice up through direct UI parents; it stops at the first parent that is not
        /// a CUIElement, and overrides can handle or stop it sooner.
        /// </summary>
        protected virtual void onFocusRelevantPropertyChanged()
        {
            directUiParent?.onFocusRelevantPropertyChanged();
        }


        /// <summary>
        /// Verpropagiert alle Measure- bzw. Arrange-Invalidationen für diverse Properties
        /// </summary>
        /// <param name="a_flags"><see cref="UIDependencyPropertyFlags"/> welche geprüft werden sollen.</param>
        /// <param name="a_dependencyProperty">Eine<see cref="CBaseDependencyProperty"/> deren Werte verpropagiert werden soll.</param>
        private void invalidateMeasureOrArrangeWithInheritance(
            UIDependencyPropertyFlags a_flags,
            CBaseDependencyProperty a_dependencyProperty)
        {
            // Every element in the subtree is visited, but only those that own the property or
            // carry it as attached invalidate themselves; render and parent flags are not handled
            // here.
            if (isOwnerOfOrAttachedToInheritDependencyProperty(a_dependencyProperty))
            {
                if ((a_flags & UIDependencyPropertyFlags.UIDPF_MEASURE) == UIDependencyPropertyFlags.UIDPF_MEASURE)
                {
                    invalidateMeasure();
                }

                if ((a_flags & UIDependencyPropertyFlags.UIDPF_ARRANGE) == UIDependencyPropertyFlags.UIDPF_ARRANGE)
                {
                    invalidateArrange();
                }
            }

            foreach (CUIElement uiElement in children)
            {
                uiElement.invalidateMeasureOrArrangeWithInheritance(a_flags, a_dependencyProperty);
            }
        }

        /// <summary>
        /// Checks, ob das Element im Depdency Property Besitzer ist.
        /// Mit überschrieben Methode prüft man ob diese Instanz das DP als AP besitzt. 
        /// </summary>
        /// <param name="a_dependencyProperty">Das Property nachdem hier gecheckt werden soll.</param>
        /// <returns>Besitzer vom DP</returns>
        protected virtual bool isOwnerOfOrAttachedToInheritDependencyProperty(
            CBaseDependencyProperty a_dependencyProperty)
        {
            // By default only flowDirectionProperty qualifies; overrides add the properties they
            // own or carry as attached.
            return a_dependencyProperty.Equals(flowDirectionProperty);
        }

        /// <summary>
        /// Compares the old value from the args with the element's current visibility. Visible and
        /// Hidden both take space, so Visible to Hidden invalidates render and updates isVisible
        /// only, Hidden to Collapsed invalidates measure only, and Visible to Collapsed does both.
        /// </summary>
        private static void onVisibilityPropertyChanged(
            object a_sender,
            CDependencyPropertyChangedEventArgs a_args)
        {
            var uiElement = (CUIElement)a_args.dependencyObject;

            var oldVisibility = (Visibility)a_args.oldValue;
            var newVisibility = uiElement.visibility;

            var fPrevAffectsMeasure = oldVisibility == Visibility.Visible || oldVisibility == Visibility.Hidden;
            var fNextAffectsMeasure = newVisibility == Visibility.Visible || newVisibility == Visibility.Hidden;
            if (fPrevAffectsMeasure != fNextAffectsMeasure)
            {
                uiElement.invalidateMeasure();
            }

            var fPrevAffectsRender = oldVisibility == Visibility.Visible;
            var fNextAffectsRender = newVisibility == Visibility.Visible;
            if (fPrevAffectsRender != fNextAffectsRender)
            {
                uiElement.invalidateRender();
                uiElement.updateIsVisible();
            }
        }
        /// <summary>
        /// An element counts as visible only when its visibility is Visible and its parent has a
        /// local isVisible value of true; without a parent it is false. The result is then
        /// recomputed for every child, recursively.
        /// </summary>
        public void updateIsVisible()
        {
            if (parent == null)
            {
                this.isVisible = false;
            }
            else
            {
                this.isVisible = this.visibility == Visibility.Visible && parent.hasLocalValue(isVisibleProperty) && parent.getLocalValue(isVisibleProperty);
            }

            foreach (var child in this.children)
            {
                child.updateIsVisible();
            }
        }

        /// <summary>
        /// Applies the minimum before the maximum, so if min exceeds max the maximum wins:
        /// limitValue(5, 10, 8) gives max(5,10) = 10, then min(10,8) = 8.
        /// </summary>
        private double limitValue(double a_fValue, double a_fMinValue, double a_fMaxValue)
        {
            a_fValue = Math.Max(a_fValue, a_fMinValue);
            a_fValue = Math.Min(a_fValue, a_fMaxValue);
            return a_fValue;
        }

        /// <summary>
        /// The size last passed to measure, recorded before the collapsed check.
        /// </summary>
        public TSize lastAvailableSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Methode umfasst die Measure-Phase des Element, die wiederum die MeasureOverride-Methode aufruft
        /// </summary>
        /// <param name="a_availableSize">Menge an verfügbarem Platz</param>
        public void measure(TSize a_availableSize)
        {
            lastAvailableSize = a_availableSize;

            var prevDesiredSize = desiredSize;

            // Ist Element quasi nicht vorhanden, so wird der gewünschte Platz auf 0 gesetzt
            if (visibility == Visibility.Collapsed)
            {
                desiredSize = new TSize(0, 0);
            }
            else
            {
                // Example: available width 100, margin.width 10, default limits: the override is
                // offered 90; an infinite available size stays infinite and is not reduced by the
                // margin.
                var minMax = new CMinMax(this);

                // Berechnung der einschränkenden Margin in Breite und Höhe
                var maxWidthMarginLimited = a_availableSize.width;
                if (!double.IsInfinity(maxWidthMarginLimited))
                {
                    maxWidthMarginLimited -= margin.width;
                    if (maxWidthMarginLimited < 0)
                    {
                        maxWidthMarginLimited = 0;
                    }
                }
                maxWidthMarginLimited = limitValue(maxWidthMarginLimited, minMax.minWidth, minMax.maxWidth);

                var maxHeightMarginLimited = a_availableSize.height;
                if (!double.IsInfinity(maxHeightMarginLimited))
                {
                    maxHeightMarginLimited -= margin.height;
                    if (maxHeightMarginLimited < 0)
                    {
                        maxHeightMarginLimited = 0;
                    }
                }
                maxHeightMarginLimited = limitValue(maxHeightMarginLimited, minMax.minHeight, minMax.maxHeight);

                var constrainedSize = new TSize(maxWidthMarginLimited, maxHeightMarginLimited);
                // measureOverride must return finite, non-NaN sizes even when it is offered
                // infinity; any NaN or infinite component throws InvalidOperationException.
                var measuredSize = measureOverride(constrainedSize);
                if (double.IsNaN(measuredSize.width))
                {
                    throw new InvalidOperationException();
                }
                if (double.IsNaN(measuredSize.height))
                {
                    throw new InvalidOperationException();
                }
                if (double.IsInfinity(measuredSize.width))
                {
                    throw new InvalidOperationException();
                }
                if (double.IsInfinity(measuredSize.height))
                {
                    throw new InvalidOperationException();
                }

                // The override's size is capped to what was offered, clamped to min/max again and
                // then the margin is added; an override returning 120 when offered 90, with
                // margin.width 10, yields a desired width of 100.
                var measuredWidth = measuredSize.width;
                var measuredHeight = measuredSize.height;

                // Prüft, ob die übergeben Größe größer ist als die erwartet.
                if (measuredWidth > maxWidthMarginLimited)
                {
                    measuredWidth = maxWidthMarginLimited;
                }

                if (measuredHeight > maxHeightMarginLimited)
                {
                    measuredHeight = maxHeightMarginLimited;
                }

                measuredWidth = limitValue(measuredWidth, minMax.minWidth, minMax.maxWidth);
                measuredHeight = limitValue(measuredHeight, minMax.minHeight, minMax.maxHeight);

                measuredWidth += margin.width;
                measuredHeight += margin.height;

                desiredSize = new TSize(measuredWidth, measuredHeight);
            }

            isMeasureValid = true;

            // Measure is marked valid in every case, but arrange is invalidated only when
            // desiredSize actually changed.
            if (prevDesiredSize != desiredSize)
            {
                invalidateArrange();
            }
        }

        /// <summary>
        /// Liefert das proportional korrekte <see cref="TThickness"/>
        /// </summary>
        protected TThickness getEffectiveThickness(TThickness a_thickness)
        {
            // Right-to-left swaps left and right and keeps top and bottom.
            switch (flowDirection)
            {
                case FlowDirection.LeftToRight:
                    return a_thickness;
                case FlowDirection.RightToLeft:
                    return new TThickness(a_thickness.right, a_thickness.top, a_thickness.left, a_thickness.bottom);
            }
            return a_thickness;
        }

        /// <summary>
        /// Liefert das proportional korrekte <see cref="HorizontalAlignment"/>
        /// </summary>
        private HorizontalAlignment getEffectiveHorizontalAlignment()
        {
            // Right-to-left mirrors Left and Right; Stretch and Center stay as they are.
            switch (flowDirection)
            {
                case FlowDirection.LeftToRight:
                    return horizontalAlignment;
                case FlowDirection.RightToLeft:
                    var alignment = horizontalAlignment;
                    switch (alignment)
                    {
                        case HorizontalAlignment.Right:
                            return HorizontalAlignment.Left;
                        case HorizontalAlignment.Left:
                            return HorizontalAlignment.Right;
                        default:
                            return alignment;
                    }
            }
            return horizontalAlignment;
        }

        /// <summary>
        /// The rectangle last passed to arrange, recorded before the collapsed check.
        /// </summary>
        public TRectangle lastArrangeRect
        {
            get;
            private set;
        }

        /// <summary>
        /// Methode ist die Arrange-Phase vom Element des Baumes
        /// </summary>
        /// <param name="a_arrangeRect">übergeben Rechteck</param>
        public virtual void arrange(TRectangle a_arrangeRect)
        {
            lastArrangeRect = a_arrangeRect;

            var prevRenderRect = renderRect;

            if (visibility == Visibility.Collapsed)
            {
                renderRect = new TRectangle(0, 0, 0, 0);
            }
            else
            {
                // Prüft und berechnet die Margin des Elementes
                var margin = getEffectiveThickness(this.margin);

                // Berechnung der gewünschten Breite für den Arrange-Prozess
                var finalWidth = a_arrangeRect.width;
                // A non-stretched element uses its desiredSize, which already includes the margin,
                // so taking off the margin leaves the content width; a stretched one uses the
                // whole arrange width. A margin larger than the width clamps the result to 0.
                if (horizontalAlignment != HorizontalAlignment.Stretch)
                {
                    finalWidth = desiredSize.width;
                }
                finalWidth -= margin.width;
                if (finalWidth < 0)
                {
                    finalWidth = 0;
                }

                // Berechnung der gewünschten Höhe für den Arrange-Prozess
                var finalHeight = a_arrangeRect.height;
                if (verticalAlignment != VerticalAlignment.Stretch)
                {
                    finalHeight = desiredSize.height;
                }
                finalHeight -= margin.height;
                if (finalHeight < 0)
                {
                    finalHeight = 0;
                }

                // Only the maximum limits apply here; arrange never raises the size to the
                // minimum.
                var minMax = new CMinMax(this);
                finalWidth = Math.Min(finalWidth, minMax.maxWidth);
                finalHeight = Math.Min(finalHeight, minMax.maxHeight);

                var finalSize = new TSize(finalWidth, finalHeight);
                arrangeOverride(finalSize);

                var finalX = margin.left;
                // Stretch is centred the same way as Center, and Left adds nothing beyond
                // margin.left. Example: arrange width 200, margin.left 10, margin.width 20,
                // Center, desired width 80: finalWidth 60, finalX 10 + 180/2 - 30 = 70.
                switch (getEffectiveHorizontalAlignment())
                {
                    case HorizontalAlignment.Stretch:
                    case HorizontalAlignment.Center:
                        finalX += (a_arrangeRect.width - margin.width) / 2 - finalWidth / 2;
                        break;
                    case HorizontalAlignment.Right:
                        finalX += (a_arrangeRect.width - margin.width) - finalWidth;
                        break;
                }

                var finalY = margin.top;
                // Vertical alignment does not depend on flow direction: Stretch and Center centre
                // the element, Bottom aligns it to the bottom, and Top keeps just the margin
                // offset.
                switch (verticalAlignment)
                {
                    case VerticalAlignment.Stretch:
                    case VerticalAlignment.Center:
                        finalY += (a_arrangeRect.height - margin.height) / 2 - finalHeight / 2;
                        break;
                    case VerticalAlignment.Bottom:
                        finalY += (a_arrangeRect.height - margin.height) - finalHeight;
                        break;
                }

                // Setzt den letztendlichen Render-Rechteck
                renderRect = new TRectangle(a_arrangeRect.left + finalX, a_arrangeRect.top + finalY, finalSize);
            }

            isArrangeValid = true;

            // Arrange is marked valid in every case, but render is invalidated only when
            // renderRect moved or changed size.
            if (prevRenderRect != renderRect)
            {
                invalidateRender();
            }
        }


        /// <summary>
        /// Methode, welche das Element invalidiert und daher markiert, dass es nicht mehr valide
        /// Zusätzlich die <see cref="EventHandler"/> <see cref="measureInvalidated"/> 
        /// </summary>
        public void invalidateMeasure()
        {
            // Raises the event on every call, even when measure was already invalid; this method
            // notifies no parent itself.
            isMeasureValid = false;
            measureInvalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Methode, welche das Element invalidiert und daher markiert, dass es nicht mehr valide
        /// Zusätzlich die <see cref="EventHandler"/> <see cref="arrangeInvalidated"/> 
        /// </summary>
        public void invalidateArrange()
        {
            isArrangeValid = false;
            arrangeInvalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Methode, welche das Element invalidiert und daher markiert, dass es nicht mehr valide
        /// Zusätzlich die <see cref="EventHandler"/> <see cref="renderingInvalidated"/> 
        /// </summary>
        public void invalidateRender()
        {
            isRenderValid = false;
            renderingInvalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Default for elements without content: a default-constructed TSize; the panels override
        /// this.
        /// </summary>
        public virtual TSize measureOverride(TSize a_availableSize)
        {
            return new TSize();
        }

        public virtual void arrangeOverride(TSize a_finalSize)
        {
        }

        /// <summary>
        /// Render-Methode die die offsets ins IRenderComtext pusht und rendert
        /// </summary>
        /// <param name="a_renderContext">Kontext in das gerendert wird.</param>
        public virtual void render(IRenderContext a_renderContext)
        {
            // Read once, so drawing this element and drawing its children follow the same
            // decision.
            var isRenderingCurrentlyAllowed = visibility == Visibility.Visible;

            // An empty renderRect counts as rendered without pushing or drawing anything, and the
            // children are skipped too.
            if (renderRect.size.width == 0 || renderRect.size.height == 0)
            {
                isRenderValid = true;
                return;
            }

            // Children are rendered while this offset is pushed, the same nesting absoluteLeft and
            // absoluteTop add up; the clip rectangle is given in local coordinates from the
            // origin.
            a_renderContext.pushOffset(renderRect.topLeft);
            if (useAutoClipping)
            {
                a_renderContext.pushClipping(new TRectangle(renderRect.size));
            }
            try
            {
                if (isRenderingCurrentlyAllowed)
                {
                    if (background != null)
                    {
                        a_renderContext.fillRectangle(background, new TRectangle(renderRect.size));
                    }

                    renderOverride(a_renderContext);
                }

                // A hidden element is marked valid even though neither it nor its children were
                // drawn.
                isRenderValid = true;

                // Kinder rendern, sind wir nicht sichtbar, so werden diese auch nicht erst gerendert.
                if (isRenderingCurrentlyAllowed)
                {
                    foreach (var child in children)
                    {
                        child.render(a_renderContext);
                    }
                }
            }
            finally
            {
                // Pops in reverse order of the pushes, also when drawing throws; useAutoClipping
                // is read again here to decide whether a clip is to be popped.
                if (useAutoClipping)
                {
                    a_renderContext.pop();
                }

                a_renderContext.pop();
            }
        }

        protected virtual void renderOverride(IRenderContext a_renderContext)
        {
        }

        public event EventHandler visualTreeChanged;

        /// <summary>
        /// Calls itself on the nearest UI ancestor, so one tree change invalidates measure and
        /// raises visualTreeChanged on every level up to the root.
        /// </summary>
        protected virtual void onVisualTreeChanged()
        {
            invalidateMeasure();
            visualTreeChanged?.Invoke(this, EventArgs.Empty);
            uiParent?.onVisualTreeChanged();
        }

        /// <summary>
        /// The default reports no sibling baseline; CPanel overrides this and the baseline
        /// property, where NaN means none.
        /// </summary>
        public virtual double getSiblingBaseline(CUIElement a_uiElement, bool a_bSearchBackwards)
        {
            return double.NaN;
        }

        public virtual double baseline
        {
            get
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Only the immediate parent, and only if it is a CUIElement; uiParent instead skips
        /// parents that are not UI elements and finds the nearest UI ancestor.
        /// </summary>
        public CUIElement directUiParent => parent as CUIElement;

        public CUIElement uiParent
        {
            get
            {
                for (var uiParent = this.parent; uiParent != null; uiParent = uiParent.parent)
                {
                    if (uiParent is CUIElement)
                        return uiParent as CUIElement;
                }

                return null;
            }
        }

        /// <summary>
        /// Adds up renderRect.left along the chain of direct UI parents; the sum stops at the first
        /// parent that is not a CUIElement.
        /// </summary>
        public double absoluteLeft
        {
            get
            {
                if (directUiParent != null)
                {
                    return renderRect.left + directUiParent.absoluteLeft;
                }
                return renderRect.left;
            }
        }

        public double absoluteTop
        {
            get
            {
                if (directUiParent != null)
                {
                    return renderRect.top + directUiParent.absoluteTop;
                }
                return renderRect.top;
            }
        }
        /// <summary>
        /// Only UI dependency properties are handled, by passing them with their flags to
        /// processUIDependencyPropertyFlags; other properties cause no invalidation here.
        /// </summary>
        protected override void subDepPropertyChanged(
            object sender,
            CDependencyObjectPropertyChangedEventArgs e)
        {
            if (e.dependencyProperty is IUIDependencyProperty)
            {
                processUIDependencyPropertyFlags(e.dependencyProperty,
                    ((IUIDependencyProperty)e.dependencyProperty).uiFlags);
            }
        }

        public event EventHandler<CMouseEventArgs> mouseButtonChanged;
        public event EventHandler<CMouseEventArgs> mouseEnter;
        public event EventHandler<CMouseEventArgs> mouseMove;
        public event EventHandler<CMouseEventArgs> mouseLeave;

        /// <summary>
        /// Bubbles until a handler sets isHandled; the args passed upward are translated by this
        /// element's renderRect.topLeft.
        /// </summary>
        public virtual void onMouseButtonChanged(CMouseEventArgs a_args)
        {
            mouseButtonChanged?.Invoke(this, a_args);

            if (!a_args.isHandled)
            {
                uiParent?.onMouseButtonChanged(a_args.translate(renderRect.topLeft));
            }
        }

        /// <summary>
        /// Entering is counted once per element; the event goes on upward only while the ancestor
        /// is not yet entered and no handler set isHandled.
        /// </summary>
        public virtual void onMouseEnter(CMouseEventArgs a_args)
        {
            if (isMouseEntered)
            {
                return;
            }
            isMouseEntered = true;

            mouseEnter?.Invoke(this, a_args);
            if (uiParent != null && !uiParent.isMouseEntered)
            {
                if (!a_args.isHandled)
                {
                    uiParent.onMouseEnter(a_args.translate(renderRect.topLeft));
                }
            }
        }

        public virtual void onMouseMove(CMouseEventArgs a_args)
        {
            mouseMove?.Invoke(this, a_args);

            if (!a_args.isHandled)
            {
                uiParent?.onMouseMove(a_args.translate(renderRect.topLeft));
            }
        }

        /// <summary>
        /// Leaving reaches the UI parent only when that parent is entered, the computed point lies
        /// outside the parent's renderRect and the event is still unhandled.
        /// </summary>
        public virtual void onMouseLeave(CMouseEventArgs a_args)
        {
            if (!isMouseEntered)
            {
                return;
            }

            isMouseEntered = false;
            mouseLeave?.Invoke(this, a_args);
            if (uiParent != null)
            {
                var point = new TPoint(a_args.location.x + renderRect.left + uiParent.renderRect.left, a_args.location.y + renderRect.top + uiParent.renderRect.top);
                var isOutsideParent = !uiParent.renderRect.contains(point);
                var isUIParentEntered = uiParent.isMouseEntered;
                if (isUIParentEntered)
                {
                    if (isOutsideParent && !a_args.isHandled)
                    {
                        uiParent.onMouseLeave(a_args.translate(renderRect.topLeft));
                    }
                }
            }
        }

        /// <summary>
        /// Leaf elements have an empty array; CPanel overrides this with its read-only child list.
        /// </summary>
        public virtual IList<CUIElement> children
        {
            get;
            private set;
        } = new CUIElement[0];

        private bool m_bIsMouseEntered;

        /// <summary>
        /// Changed only by mouse enter and leave and by hiding; each change is raised through
        /// onPropertyChanged.
        /// </summary>
        public bool isMouseEntered
        {
            get
            {
                return m_bIsMouseEntered;
            }
            private set
            {
                if (m_bIsMouseEntered != value)
                {
                    m_bIsMouseEntered = value;
                    onPropertyChanged("isMouseEntered");
                }
            }
        }

        /// <summary>
        /// Type name right-aligned in a field of 25 characters; longer names are not cut short.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0,25}", this.GetType().Name);
        }

        /// <summary>
        /// Static, so one counter covers every element; while it is above zero
        /// processUIDependencyPropertyFlags ignores all property changes.
        /// </summary>
        protected static int m_nCurrentlyInConstruction = 0;
    }
}
