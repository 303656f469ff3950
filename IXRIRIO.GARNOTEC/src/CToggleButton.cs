/*
 * Button that toggles between checked and unchecked on click, drawing an outlined rectangle when
 * unchecked and a filled one otherwise. Clicking writes checkState through its dependency
 * property, and the descriptor's static callback runs only when the effective value changes. That
 * callback forwards to onCheckStateChanged, which raises checkStateChanged and then checkedEvent
 * or uncheckedEvent. Layout reserves padding plus a border on each side around the content.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
   public class CToggleButton : CButtonBase
   {
      private const double BORDER_SIZE = 2.0;

      /// <summary>
      /// Static because one descriptor serves every instance. The cast throws if the property is
      /// used on an object of another type.
      /// </summary>
      private static void onCheckStatePropertyChanged(object a_sender, CDependencyPropertyChangedEventArgs a_args)
      {
         CToggleButton toggleButton = (CToggleButton) a_args.dependencyObject;
         toggleButton.onCheckStateChanged((CheckState)a_args.oldValue);
      }

      protected override void onClick()
      {
         // Any state other than Checked becomes Checked. The state is written before base.onClick,
         // so click handlers already see the new state.
         if (checkState == CheckState.Checked)
            checkState = CheckState.Unchecked;
         else
            checkState = CheckState.Checked;

         base.onClick();
      }

      protected virtual void onCheckStateChanged(CheckState a_oldValue)
      {
         checkStateChanged?.Invoke(this, EventArgs.Empty);

         // Two independent tests, so a state that is neither Checked nor Unchecked raises only
         // checkStateChanged.
         if (checkState == CheckState.Checked)
            checkedEvent?.Invoke(this, EventArgs.Empty);
         if (checkState == CheckState.Unchecked)
            uncheckedEvent?.Invoke(this, EventArgs.Empty);
      }

      public event EventHandler checkStateChanged;
      public event EventHandler checkedEvent;
      public event EventHandler uncheckedEvent;

      public static readonly CUIDependencyProperty<CheckState> checkStateProperty = new CUIDependencyProperty<CheckState>("checkState", "Sonstiges", CheckState.Unchecked, UIDependencyPropertyFlags.UIDPF_RENDER, false, onCheckStatePropertyChanged);

      public CheckState checkState
      {
         get
         {
            return getValue(checkStateProperty);
         }
         set
         {
            setValue(checkStateProperty, value);
         }
      }

      /// <summary>
      /// For example, with 100 by 30 available and padding 10 by 6, the content is offered 86 by
      /// 20, and the result is the content's size plus 14 by 10. Without content, only the padding
      /// is returned.
      /// </summary>
      public override TSize measureOverride(TSize a_availableSize)
      {
         if(content == null)
            return new TSize(padding.width, padding.height);

         // +4 for border on all sides
         double sizeX = a_availableSize.width - padding.width - 2 * BORDER_SIZE;
         double sizeY = a_availableSize.height - padding.height - 2 * BORDER_SIZE;

         content.measure(new TSize(sizeX, sizeY));

         // +4 for border on all sides
         return new TSize(content.desiredSize.width + padding.width + 2 * BORDER_SIZE, content.desiredSize.height + padding.height + 2 * BORDER_SIZE);
      }

      public override void arrangeOverride(TSize a_finalSize)
      {
         TThickness rtPad = getEffectiveThickness(padding);

         // The content's origin is shifted by the left and top padding plus one border, and its
         // size shrinks by the total padding and two borders.
         content?.arrange(new TRectangle(new TPoint(rtPad.left + BORDER_SIZE, rtPad.top + BORDER_SIZE), new TSize(a_finalSize.width - rtPad.width - 2 * BORDER_SIZE, a_finalSize.height - rtPad.height - 2 * BORDER_SIZE)));
      } 

      protected override void renderOverride(IRenderContext a_renderContext)
      {
         IBrush borderBrush = getRenderingForeground();
         if(borderBrush == null)
            return;

         // Checked, and any other non-unchecked state, draws the filled rectangle.
         if(this.checkState == CheckState.Unchecked)
         {
            IPen borderPen = a_renderContext.factory.createPen(borderBrush, BORDER_SIZE);
            a_renderContext.drawRectangle(borderPen, new TRectangle(renderRect.size));
         }
         else
         {
            a_renderContext.fillRectangle(borderBrush, new TRectangle(renderRect.size));
         }
      }
   }
}
