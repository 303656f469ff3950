using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.GARNOTEC;
using Xunit;

namespace View4.Tests
{
	public class GarnotecTests
	{
		private static readonly CDependencyProperty<double> s_inheritedProperty = new CDependencyProperty<double>("inherited", 1.0, true);
		private static readonly CDependencyProperty<double> s_plainProperty = new CDependencyProperty<double>("plain", 5.0, false);

		[Fact]
		public void inheritedValueFlowsToChildUntilChildHasLocalValue()
		{
			CDependencyObject parent = new CDependencyObject();
			CDependencyObject child = new CDependencyObject();
			child.parent = parent;
			List<string> changes = new List<string>();
			child.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

			Assert.Equal(1.0, child.getValue(s_inheritedProperty));
			parent.setValue(s_inheritedProperty, 3.0);
			parent.setValue(s_plainProperty, 7.0);
			Assert.Equal(3.0, child.getValue(s_inheritedProperty));
			Assert.Equal(ValueSource.Inherited, child.getValueSource(s_inheritedProperty));
			Assert.Equal(5.0, child.getValue(s_plainProperty));
			Assert.Equal(new[] { "inherited" }, changes);

			child.setValue(s_inheritedProperty, 4.0);
			parent.setValue(s_inheritedProperty, 9.0);
			Assert.Equal(4.0, child.getValue(s_inheritedProperty));
			child.clearValue(s_inheritedProperty);
			Assert.Equal(9.0, child.getValue(s_inheritedProperty));
			Assert.Equal(new[] { "inherited", "inherited", "inherited" }, changes);
		}

		[Fact]
		public void twoWayBindingCarriesBothWaysUntilUnregistered()
		{
			CDependencyObject source = new CDependencyObject();
			CDependencyObject target = new CDependencyObject();
			source.setValue(s_plainProperty, 2.0);

			var binding = target.createBinding(s_plainProperty, new CDepBindingPoint<double>(source, s_plainProperty), BindingDirection.Both);
			Assert.Equal(2.0, target.getValue(s_plainProperty));
			source.setValue(s_plainProperty, 6.0);
			Assert.Equal(6.0, target.getValue(s_plainProperty));
			target.setValue(s_plainProperty, 8.0);
			Assert.Equal(8.0, source.getValue(s_plainProperty));

			target.unregisterBinding(binding);
			source.setValue(s_plainProperty, 1.0);
			Assert.Equal(8.0, target.getValue(s_plainProperty));
		}

		[Theory]
		[InlineData(FillBehavior.HoldEnd, 10.0)]
		[InlineData(FillBehavior.Stop, 5.0)]
		[InlineData(FillBehavior.HoldEnd, 10.0, 0)]
		public void animationRunsOnTheClockAndEndsByFillBehavior(FillBehavior a_fill, double a_fEndValue, int a_nDurationMs = 30)
		{
			CManualTimer timer = new CManualTimer();
			CAnimatable animatable = new CAnimatable();
			animatable.guiFactoryProvider = new CFactoryProvider(timer);

			CDoubleAnimation animation = new CDoubleAnimation { from = 0.0, to = 10.0, duration = new CDuration(TimeSpan.FromMilliseconds(a_nDurationMs)), fillBehavior = a_fill };
			animatable.beginAnimation(s_plainProperty, animation);
			Assert.True(timer.isActive);
			Assert.Equal(0.0, animatable.getValue(s_plainProperty));
			Assert.Equal(ValueSource.Animation, animatable.getValueSource(s_plainProperty));

			Thread.Sleep(60);
			timer.fire();
			Assert.False(timer.isActive);
			Assert.Equal(a_fEndValue, animatable.getValue(s_plainProperty));
		}

		[Fact]
		public void clockAppliedToTwoPropertiesRunsOnOneTimer()
		{
			CManualTimer first = new CManualTimer(), second = new CManualTimer();
			CAnimatable animatable = new CAnimatable();
			animatable.guiFactoryProvider = new CFactoryProvider(first, second);

			CAnimationClock<double> clock = new CDoubleAnimation { to = 10.0, duration = new CDuration(TimeSpan.FromMilliseconds(30)) }.createClock();
			animatable.applyAnimationClock(s_plainProperty, clock);
			animatable.applyAnimationClock(s_inheritedProperty, clock);
			Assert.False(first.isActive);

			Thread.Sleep(60);
			second.fire();
			Assert.False(second.isActive);
			Assert.Equal(10.0, animatable.getValue(s_inheritedProperty));
		}

		[Fact]
		public void stoppedClockAppliedAgainRunsToItsEndAgain()
		{
			CManualTimer timer = new CManualTimer();
			CAnimatable animatable = new CAnimatable();
			animatable.guiFactoryProvider = new CFactoryProvider(timer, timer);

			CAnimationClock<double> clock = new CDoubleAnimation { from = 0.0, to = 10.0, duration = new CDuration(TimeSpan.FromMilliseconds(30)), fillBehavior = FillBehavior.Stop }.createClock();
			for (int i = 0; i < 2; i++)
			{
				animatable.applyAnimationClock(s_plainProperty, clock);
				Thread.Sleep(60);
				timer.fire();
				Assert.Equal(5.0, animatable.getValue(s_plainProperty));
			}
		}

		private class CManualTimer : IDispatcherTimer
		{
			public event EventHandler tick;
			public void startAnimationTick() { isActive = true; }
			public void startTick(TimeSpan a_interval) { isActive = true; }
			public bool isActive { get; private set; }
			public void stop() { isActive = false; }
			public void fire() { tick?.Invoke(this, EventArgs.Empty); }
		}

		private class CFactoryProvider : IGUIElementFactoryProvider, IGUIElementFactory
		{
			private readonly Queue<IDispatcherTimer> m_timers;
			public CFactoryProvider(params IDispatcherTimer[] a_timers) { m_timers = new Queue<IDispatcherTimer>(a_timers); }
			public IGUIElementFactory guiFactory => this;
			public event EventHandler guiFactoryAvailable;
			public IDispatcherTimer createDispatcherTimer() => m_timers.Dequeue();
			public CScrollBar createHorizontalScrollBar() => throw new NotSupportedException();
			public CScrollBar createVerticalScrollBar() => throw new NotSupportedException();
			public CCheckBox createCheckBox() => throw new NotSupportedException();
			public CComboBox createComboBox(IItemGenerator a_itemGenerator) => throw new NotSupportedException();
			public CTextBox createTextBox() => throw new NotSupportedException();
			public CButton createButton() => throw new NotSupportedException();
			public CToggleButton createToggleButton() => throw new NotSupportedException();
			public CRadioButton createRadioButton() => throw new NotSupportedException();
			public CImageSource createImageSource(string a_strImageName) => throw new NotSupportedException();
			public CCursor createCursor(string a_strCursorName) => throw new NotSupportedException();
		}
	}
}
