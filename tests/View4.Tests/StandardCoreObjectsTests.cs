using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using Xunit;

namespace View4.Tests
{
	public class StandardCoreObjectsTests
	{
		static string format(string a_strFormat, object a_value)
		{
			// the way the conversion functions call it
			return string.Format(new CAnsiCFormatProvider(), "{0:" + a_strFormat + "}", a_value);
		}

		[Fact]
		public void convertInResultFormatsValueWithPrintfString()
		{
			TConvertInResult result = new TConvertInResult(21.256, "%.2lf", 3);

			Assert.Equal("21.26", (string)result);
			Assert.Equal(2, result.decimalPlaces);
			Assert.Equal(3, result.iconIndex);
			Assert.Equal("T= 21.3 C (0x1f)", CAnsiCFormatter.formatString("T=%5.1f %s (%#x)", 21.26, "C", 31));
		}

		[Fact]
		public void integerConversionsPadSignAndReinterpret()
		{
			Assert.Equal("-0042", format("%05d", -42));
			Assert.Equal("  -42", format("%5d", -42));
			Assert.Equal("  007", format("%5.3d", 7));
			Assert.Equal("+7", format("%+d", 7));
			Assert.Equal(" 0042", format("% 05d", 42));
			Assert.Equal("42   ", format("%-5d", 42));
			Assert.Equal("4294967295", format("%u", -1));
			Assert.Equal("-1", format("%d", uint.MaxValue));
			Assert.Equal("12", format("%I64d", 12L));
		}

		[Fact]
		public void doubledPercentIsLiteralAndPlainFloatHasSixDecimals()
		{
			Assert.Equal("50% of 1.500000", CAnsiCFormatter.formatString("%d%% of %f", 50, 1.5));
		}

		[Fact]
		public void hexConversionsUsePrefixAndZeroFill()
		{
			Assert.Equal("FF", format("%X", 255));
			Assert.Equal("0x00ff", format("%#06x", 255));
			Assert.Equal("  0xff", format("%#6x", 255));
			Assert.Equal("0002", format("%04hx", (short)2));
			Assert.Equal("2", format("%x", 2.9));
			Assert.Throws<NotSupportedException>(() => format("%o", 8));
		}

		[Fact]
		public void floatConversionsPadSignAndForcePoint()
		{
			Assert.Equal("-003.142", format("%08.3f", -3.14159));
			Assert.Equal("+0003.50", format("%+08.2f", 3.5));
			Assert.Equal("   2.5", format("%6.1f", 2.5f));
			Assert.Equal("3.", format("%#.0f", 3.0));
			Assert.Equal("1.50E+003", format("%.2E", 1500));
		}

		[Fact]
		public void stringConversionsCutAndAlign()
		{
			Assert.Equal("abc", format("%.3s", "abcdef"));
			Assert.Equal("   ab", format("%5s", "ab"));
			Assert.Equal("ab   ", format("%-5s", "ab"));
			Assert.Equal("x", format("%c", 'x'));
		}

		[Fact]
		public void textBeforePercentIsKeptAsPrefix()
		{
			Assert.Equal("V=3", format("V=%d", 3));
			Assert.Throws<ArgumentException>(() => format("V", 3));
		}

		[Fact]
		public void netFormatStringFollowsPrecision()
		{
			Assert.Equal("0.000", CAnsiCFormatter.getNETFormatString(" %8.3lf"));
			Assert.Equal("0", CAnsiCFormatter.getNETFormatString("%.0f"));
			Assert.Throws<ArgumentException>(() => CAnsiCFormatter.getNETFormatString("%f"));
			Assert.Throws<ArgumentException>(() => CAnsiCFormatter.getNETFormatString("3.2f"));
		}

		[Fact]
		public void parseHelpersAcceptTheirOwnSyntaxOnly()
		{
			long nHex;
			Assert.True(CMathHelper.tryParseHex(" 1F ", out nHex));
			Assert.Equal(31, nHex);
			Assert.False(CMathHelper.tryParseHex("1f", out nHex));
			Assert.False(CMathHelper.tryParseHex("0x1F", out nHex));
			Assert.False(CMathHelper.tryParseHex("11112222333344445", out nHex));

			double fValue;
			Assert.True(CMathHelper.tryParseDouble(" 1,5", out fValue));
			Assert.Equal(1.5, fValue);
			Assert.False(CMathHelper.tryParseDouble("  ", out fValue));
		}

		[Fact]
		public void convertInResultFromTextCountsDecimalPlaces()
		{
			TConvertInResult result = new TConvertInResult("1,250");
			Assert.Equal(1.25, result.convertedValue);
			Assert.Equal(3, result.decimalPlaces);

			result = new TConvertInResult("n/a");
			Assert.True(double.IsNaN(result.convertedValue));
			Assert.Equal(-1, result.iconIndex);

			Assert.Equal("3.14", (string)new TConvertInResult(3.14159, (byte)2));
		}

		[Fact]
		public void actionResultsConvertToBoolAndKeepDelayedOrder()
		{
			CSimpleActionResult ok = true;
			CSimpleActionResult abort = false;
			Assert.True(ok);
			Assert.False(abort);
			Assert.Equal(TResult.Abort, abort.result);

			CDelayedOperationDesc first = new CDelayedOperationDesc { operationName = "first" };
			CDelayedOperationDesc second = new CDelayedOperationDesc { operationName = "second" };
			CDelayedActionResult delayed = CDelayedActionResult.delay(CDelayedActionResult.delay(first).delayedPropertyStore, second);

			Assert.Equal(TResult.Delayed, delayed.result);
			Assert.Equal(new IDelayedOperation[] { first, second }, delayed.delayedPropertyStore);
		}
	}
}
