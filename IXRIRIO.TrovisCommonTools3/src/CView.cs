/*
 * Builds WPF elements from flat, positional lists of tree items and hands each one back by storing
 * it in the application info under the key "guiElement". Each drawing or viewing method reads its
 * inputs by fixed index, or walks a running cursor through repeated records, so the item order is
 * a strict contract with the caller. Shared helpers turn pipe-separated flag strings into enums
 * and colour strings into WPF colours. The parameter view also sets the main window's taskbar
 * overlay icon, using a static cache of loaded icons, and stores the remote-control object in a
 * static field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonTools3
{
	public partial class CView
	{
		/// <summary>
		/// Enum.Parse accepts flag combinations only as comma-separated names, so a value like
		/// "SquareGraph|ShowScales" is rewritten before parsing; case is ignored, and an unknown
		/// name throws ArgumentException.
		/// </summary>
		public static Enum convertEnum(Type a_enum, string a_strValue)
		{
			return (Enum)Enum.Parse(a_enum, a_strValue.Replace("|", ", "), true);
		}

		/// <summary>
		/// Item 0 holds the bar count. Each bar then uses eleven fixed items (name, short name,
		/// unit, format, min, max, two colours, base, min bar, max bar), a marker count, that many
		/// marker values and one value item. With 2 markers a record therefore spans 15 items, and
		/// iInput steps through the records in order.
		/// </summary>
		public static void DrawBarGraph(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			var pan = new Grid();
			var graphCnt = a_params[0].intValue;
			var iInput = 1;
			for (var i = 0; i < graphCnt; i++)
			{
				// Each bar gets its own row, so row i matches loop counter i, which is used for
				// Grid.Row below.
				pan.RowDefinitions.Add(new RowDefinition { MinHeight = 65 });
				var bar = new CBarGraph();
				bar.name = a_params[iInput].Value; iInput++;
				bar.shortName = a_params[iInput].Value; iInput++;
				bar.unit = a_params[iInput].Value; iInput++;
				bar.formatString = a_params[iInput].Value; iInput++;
				bar.min = a_params[iInput].doubleValue; iInput++;
				bar.max = a_params[iInput].doubleValue; iInput++;
				bar.barColor = wpfColorFromString(a_params[iInput]); iInput++;
				bar.barColor2 = wpfColorFromString(a_params[iInput]); iInput++;

				bar.baseValue = a_params[iInput].doubleValue; iInput++;
				bar.minBar = a_params[iInput].doubleValue; iInput++;
				bar.maxBar = a_params[iInput].doubleValue; iInput++;
				// The marker count sets the array size; a count of zero gives an empty array, and
				// the next item is read as the value.
				var markers = new double[a_params[iInput].intValue];
				iInput++;
				for (var im = 0; im < markers.Length; im++)
				{
					markers[im] = a_params[iInput].doubleValue;
					iInput++;
				}
				bar.markers = markers;

				double dVal;
				// A numeric value item becomes the bar value; any other text leaves the value at 0
				// and is shown as valueText, unless it is blank.
				if (CMathHelper.tryParseDouble(a_params[iInput].Value, out dVal))
				{
					bar.Value = a_params[iInput].doubleValue;
				}
				else
				{
					bar.Value = 0;
					if (a_params[iInput].Value.Trim().Length> 0)
					{
						bar.valueText = a_params[iInput].Value;
					}
				}
				iInput++;
				
				pan.Children.Add(bar);
				bar.SetValue(Grid.RowProperty, i);
				bar.MinWidth = 600;
				bar.MinHeight = 65;
				bar.MaxHeight = 150;
			}
			a_applicationInfo.setAdditionalValue("guiElement", pan);
		}

		/// <summary>
		/// Uses the same record layout as DrawBarGraph plus one visibility item per bar, so a
		/// record spans 14 + markers items. Hidden bars still consume their items, which keeps
		/// later records aligned, but they get no row.
		/// </summary>
		public static void DrawBarGraphEx(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			var pan = new Grid();
			var graphCnt = a_params[0].intValue;
			var iInput = 1;
			for (var i = 0; i < graphCnt; i++)
			{
				var bar = new CBarGraph();
				bar.name = a_params[iInput].Value; iInput++;
				bar.shortName = a_params[iInput].Value; iInput++;
				bar.unit = a_params[iInput].Value; iInput++;
				bar.formatString = a_params[iInput].Value; iInput++;
				bar.min = a_params[iInput].doubleValue; iInput++;
				bar.max = a_params[iInput].doubleValue; iInput++;
				bar.barColor = wpfColorFromString(a_params[iInput]); iInput++;
				bar.barColor2 = wpfColorFromString(a_params[iInput]); iInput++;

				bar.baseValue = a_params[iInput].doubleValue; iInput++;
				bar.minBar = a_params[iInput].doubleValue; iInput++;
				bar.maxBar = a_params[iInput].doubleValue; iInput++;
				var markers = new double[a_params[iInput].intValue];
				iInput++;
				for (var im = 0; im < markers.Length; im++)
				{
					markers[im] = a_params[iInput].doubleValue;
					iInput++;
				}
				bar.markers = markers;

				double dVal;
				if (CMathHelper.tryParseDouble(a_params[iInput].Value, out dVal))
				{
					bar.Value = a_params[iInput].doubleValue;
				}
				else
				{
					bar.Value = 0;
					if (a_params[iInput].Value.Trim().Length> 0)
					{
						bar.valueText = a_params[iInput].Value;
					}
				}
				iInput++;

				// Any nonzero integer means the bar is shown.
				var visible = a_params[iInput].intValue != 0;
				iInput++;
				if (visible)
				{
					pan.RowDefinitions.Add(new RowDefinition { MinHeight = 65 });
					pan.Children.Add(bar);
					// The row comes from the current row count, so shown bars pack without gaps:
					// if bar 1 is hidden, bar 2 lands in row 1.
					bar.SetValue(Grid.RowProperty, pan.RowDefinitions.Count - 1);
					bar.MinWidth = 600;
					bar.MinHeight = 65;
					bar.MaxHeight = 150;
				}
			}
			a_applicationInfo.setAdditionalValue("guiElement", pan);
		}

		/// <summary>
		/// Item layout: 0 view flags, 1 title, 2 presentation flags, 3 graph name (also the
		/// bottom-right caption), 4 and 5 X name and unit, 6 Y caption, 7 and 8 Y name and unit, 11
		/// to 14 X min, X max, Y min, Y max, 15 point count, then X/Y pairs from 16. Optional shade
		/// blocks follow, then an optional minimum size.
		/// </summary>
		public static void DrawGraph_XY(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			var ctrlGraphPanel = new CIGfWPF();
			ctrlGraphPanel.MinWidth = 300;
			ctrlGraphPanel.MinHeight = 300;
			ctrlGraphPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
			ctrlGraphPanel.VerticalAlignment = VerticalAlignment.Stretch;
			ctrlGraphPanel.toolbar.Visibility = Visibility.Collapsed;
			ctrlGraphPanel.legendAreaWidth = new GridLength(0);
			ctrlGraphPanel.isLegendAreaResizeable = false;
			ctrlGraphPanel.isLegendAreaVisible = false;
			ctrlGraphPanel.allowEditAxeDialog = false;

			var axeX = new CXAxe() { keepScalesSmall = true };
			var axeY = new CYAxe() { keepScalesSmall = true };
			axeX.axeName = a_params[4].Value;
			axeX.axeUnit = a_params[5].Value;
			axeY.axeName = a_params[7].Value;
			axeY.axeUnit = a_params[8].Value;

			axeX.absoluteMin = a_params[11].doubleValue;
			// The range is max minus min: X from 20 to 120 gives absoluteMin 20 and range 100.
			axeX.absoluteRange = a_params[12].doubleValue- a_params[11].doubleValue;
			axeX.minimumRange = axeX.absoluteRange;
			axeY.absoluteMin = a_params[13].doubleValue;
			axeY.absoluteRange = a_params[14].doubleValue - a_params[13].doubleValue;
			axeY.minimumRange = axeY.absoluteRange;

			// The view starts at the full configured extent of both axes.
			axeX.currentMin = axeX.absoluteMin;
			axeX.currentRange = axeX.absoluteRange;
			axeY.currentMin = axeY.absoluteMin;
			axeY.currentRange = axeY.absoluteRange;
			ctrlGraphPanel.XAxes.Add(axeX);
			ctrlGraphPanel.YAxes.Add(axeY);

			// The grid and the curve are given the same axis cores as the two axes added above.
			var ctrlYAxeScale = new CGrid() { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore };
			ctrlGraphPanel.backgroundMainGraphPanel.Children.Add(ctrlYAxeScale);

			var ctrlMainGraph = new CPointLineGraph { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, legendItemType = typeof(CPointLineGraphSimpleLegendItem) };
			ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(ctrlMainGraph);
			ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(new TextBlock
			{
				Text = a_params[3].Value, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right, Margin =
					new Thickness(10, 3, 10, 3)
			});
			var ctrlTextBlockYName = new TextBlock
			{
				Text = a_params[6].Value,
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Left,
				RenderTransform = new RotateTransform(-90)
			};
			ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(ctrlTextBlockYName);
			// RotateTransform(-90) about the top-left corner swings the Y caption upward out of
			// view. After layout, its unrotated width plus 10 is used as the top margin to move it
			// back down.
			ctrlGraphPanel.Loaded += (s, e) =>
			{
				ctrlTextBlockYName.Measure(new Size(double.PositiveInfinity,double.PositiveInfinity));
				ctrlTextBlockYName.Margin = new Thickness(3, ctrlTextBlockYName.DesiredSize.Width + 10, 0, 0);
			};

			// SquareGraph fixes the aspect ratio at 1 and also adds the AspectRatio flag, so
			// isIsotrope below becomes true.
			var flags = (TGraphViewFlags) convertEnum(typeof (TGraphViewFlags), a_params[0].Value);
			if ((flags & TGraphViewFlags.SquareGraph) == TGraphViewFlags.SquareGraph)
			{
				ctrlGraphPanel.graphAspectRatio = 1;
				flags |= TGraphViewFlags.AspectRatio;
			}
			// Showing the graph name lets the legend area size itself, undoing the zero width set
			// earlier.
			if ((flags & TGraphViewFlags.ShowGraphName) == TGraphViewFlags.ShowGraphName)
			{
				ctrlGraphPanel.legendAreaWidth = GridLength.Auto;
				ctrlMainGraph.graphName = a_params[3].Value;
				ctrlMainGraph.graphShortName = a_params[4].Value;
			}
			ctrlGraphPanel.isIsotrope = (flags & TGraphViewFlags.AspectRatio) == TGraphViewFlags.AspectRatio;
			axeX.isArrowVisible = (flags & TGraphViewFlags.ShowScales) == TGraphViewFlags.ShowScales;
			axeY.isArrowVisible = (flags & TGraphViewFlags.ShowScales) == TGraphViewFlags.ShowScales;
			axeX.axeCore.absoluteScaleValues = (flags & TGraphViewFlags.AbsoluteXValues) == TGraphViewFlags.AbsoluteXValues;
			axeY.axeCore.absoluteScaleValues = (flags & TGraphViewFlags.AbsoluteYValues) == TGraphViewFlags.AbsoluteYValues;

			ctrlGraphPanel.titleElement = new TextBlock
				{
					Text = a_params[1].Value,
					FontSize = 14,
					Margin = new Thickness(5),
					TextAlignment = TextAlignment.Center
				};
			var presentationFlags = (TGraphPresentationFlags) convertEnum(typeof (TGraphPresentationFlags), a_params[2].Value);
			// The presentation flag ShowScales controls whether the axes are shown at all, while
			// the view flag of the same name only controls the axis arrows.
			if ((presentationFlags & TGraphPresentationFlags.ShowScales) != TGraphPresentationFlags.ShowScales)
			{
				axeX.Visibility = Visibility.Collapsed;
				axeY.Visibility = Visibility.Collapsed;
			}
			ctrlYAxeScale.showXGrid = (presentationFlags & TGraphPresentationFlags.ShowXGrid) == TGraphPresentationFlags.ShowXGrid;
			ctrlYAxeScale.showYGrid = (presentationFlags & TGraphPresentationFlags.ShowYGrid) == TGraphPresentationFlags.ShowYGrid;
			// Setting AxeHasUnit makes the whole build throw NotSupportedException.
			if ((presentationFlags & TGraphPresentationFlags.AxeHasUnit) == TGraphPresentationFlags.AxeHasUnit)
			{
				throw new NotSupportedException();
			}
			if ((presentationFlags & TGraphPresentationFlags.LinePlotsInsteadOfRects) == TGraphPresentationFlags.LinePlotsInsteadOfRects)
			{
				ctrlMainGraph.drawPointStyle = TDrawPointStyles.BrokenLine;
			}
			// Because ofs is 4, ofs + 11 is item 15 (the point count) and ofs + 12 + i * 2 is item
			// 16 + i * 2, the same items the emptiness test names literally. Point 1 reads x from
			// 18 and y from 19.
			var ofs = 4;
			for (var i = 0; i < a_params[ofs + 11].intValue; i++)
			{
				// An empty x or y still adds a point, but an invisible one at double.MaxValue, so
				// the point keeps its place in the sequence.
				if (a_params[16 + i * 2].Value == "" || a_params[17 + i * 2].Value == "")
				{
					ctrlMainGraph.dataCore.graphPoints.Add(new TGraphPoint
					{
						x = double.MaxValue,
						y = double.MaxValue,
						isVisible = false,
					});
				}
				else
				{
					ctrlMainGraph.dataCore.graphPoints.Add(new TGraphPoint
					{
						x = a_params[ofs + 12 + i * 2].doubleValue,
						y = a_params[ofs + 13 + i * 2].doubleValue,
						isVisible = true,
					});
				}
			}

			// This is the first item after the point pairs; 3 points give 16 + 6 = 22. The shade
			// section is read only if the list goes that far.
			var currentOfs = ofs + 12 + a_params[ofs + 11].intValue * 2;
			if (a_params.Count > currentOfs)
			{
				// Each shade record spans nine items: enable flag, effect type, position, three
				// colours, label, label position and tooltip. Records with flag 0 are read and
				// then dropped.
				var shadeBlockCnt = a_params[currentOfs].intValue;
				currentOfs++;
				for (var i = 0; i < shadeBlockCnt; i++)
				{
					var isShadeBlock = a_params[currentOfs].intValue != 0;
					currentOfs ++;
					var effectType = a_params[currentOfs].Value;
					currentOfs ++;
					var position = a_params[currentOfs].doubleValue;
					currentOfs ++;
					var color3 = wpfColorFromString(a_params[currentOfs]);
					currentOfs ++;
					var color2 = wpfColorFromString(a_params[currentOfs]);
					currentOfs ++;
					var color = wpfColorFromString(a_params[currentOfs]);
					currentOfs ++;
					var label = a_params[currentOfs].Value;
					currentOfs ++;
					var labelPos = a_params[currentOfs].doubleValue;
					currentOfs ++;
					var toolTip = a_params[currentOfs].Value;
					currentOfs ++;
					if (isShadeBlock)
					{
						CShadeBlock ctrlShadeTop = null;
						var ctrlShade = new CShadeBlock { isLine = true, xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, startColor = color, endColor = color };
						CAxeBoundText ctrlShadeText = new CAxeBoundText { text = label, xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, ToolTip = toolTip, avoidClipping = true };
						// The effect type is trimmed and matched case-insensitively; any other
						// value throws. For "top" with X from 0 to 100 and position 40, the
						// gradient block spans (0,40) to (100, Y max), and the line runs from
						// (0,40) to (100,40).
						switch (effectType.ToLowerInvariant().Trim())
						{
							case "top":
								var ctrlShadeTop1 = new CShadeBlock { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, startColor = color2, endColor = color3 };
								ctrlShadeTop1.startPoint = new Point(axeX.absoluteMin, position);
								ctrlShadeTop1.endPoint = new Point(axeX.absoluteMin + axeX.absoluteRange, axeY.absoluteMin + axeY.absoluteRange);
								ctrlShadeTop1.colorAngle = 90;
								ctrlShadeTop = ctrlShadeTop1;
								ctrlShade.startPoint = new Point(axeX.absoluteMin, position);
								ctrlShade.endPoint = new Point(axeX.absoluteMin + axeX.absoluteRange, position);
								ctrlShadeText.anchorBottom = true;
								ctrlShadeText.point = new Point(labelPos, position);
								break;
							case "bottom":
								var ctrlShadeTop2 = new CShadeBlock { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, startColor = color3, endColor = color2 };
								ctrlShadeTop2.startPoint = new Point(axeX.absoluteMin, axeY.absoluteMin);
								ctrlShadeTop2.endPoint = new Point(axeX.absoluteMin + axeX.absoluteRange, position);
								ctrlShadeTop2.colorAngle = 90;
								ctrlShadeTop = ctrlShadeTop2;
								ctrlShade.startPoint = new Point(axeX.absoluteMin, position);
								ctrlShade.endPoint = new Point(axeX.absoluteMin + axeX.absoluteRange, position);
								ctrlShadeText.anchorBottom = false;
								ctrlShadeText.point = new Point(labelPos, position);
								break;
							// Left and right draw a vertical line at x = position and rotate the
							// label by 270 or 90 degrees, placing it at (position, labelPos).
							case "left":
								var ctrlShadeTop3 = new CShadeBlock { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, startColor = color2, endColor = color3 };
								ctrlShadeTop3.startPoint = new Point(axeX.absoluteMin, axeY.absoluteMin);
								ctrlShadeTop3.endPoint = new Point(position, axeY.absoluteMin + axeY.absoluteRange);
								ctrlShadeTop3.colorAngle = 0;
								ctrlShadeTop = ctrlShadeTop3;
								ctrlShade.startPoint = new Point(position, axeY.absoluteMin);
								ctrlShade.endPoint = new Point(position, axeY.absoluteMin + axeY.absoluteRange);
								ctrlShadeText.anchorBottom = true;
								ctrlShadeText.rotationAngle = 270;
								ctrlShadeText.point = new Point(position, labelPos);
								break;
							case "right":
								var ctrlShadeTop4 = new CShadeBlock { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, startColor = color3, endColor = color2 };
								ctrlShadeTop4.startPoint = new Point(position, axeY.absoluteMin);
								ctrlShadeTop4.endPoint = new Point(axeX.absoluteMin + axeX.absoluteRange, axeY.absoluteMin + axeY.absoluteRange);
								ctrlShadeTop4.colorAngle = 0;
								ctrlShadeTop = ctrlShadeTop4;
								ctrlShade.startPoint = new Point(position, axeY.absoluteMin);
								ctrlShade.endPoint = new Point(position, axeY.absoluteMin + axeY.absoluteRange);
								ctrlShadeText.anchorBottom = true;
								ctrlShadeText.rotationAngle = 90;
								ctrlShadeText.point = new Point(position, labelPos);
								break;
							default:
								throw new ArgumentException("Unknown :" + effectType);
						}
						// The gradient block goes to the background panel, while the line and
						// label join the curve in the foreground panel.
						ctrlGraphPanel.backgroundMainGraphPanel.Children.Add(ctrlShadeTop);
						ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(ctrlShade);
						ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(ctrlShadeText);
					}
				}
			}

			// After the shade section, an optional pair of items replaces the 300 by 300 minimum
			// width and height.
			if (a_params.Count > currentOfs)
			{
				ctrlGraphPanel.MinWidth = a_params[currentOfs].doubleValue;
				currentOfs++;
				ctrlGraphPanel.MinHeight = a_params[currentOfs].doubleValue;
				currentOfs++;
			}
			a_applicationInfo.setAdditionalValue("guiElement", ctrlGraphPanel);
		}

		/// <summary>
		/// Writes one 4-byte pixel in B, G, R, A order at byte offset (x + y * width) * 4. For x 3,
		/// y 2 and width 10, that is offset 92.
		/// </summary>
		private static void setPixelSW(byte[] a_pixels, int a_nX, int a_nY, int a_nWidth, Color zeroColor)
		{
			var ofs = a_nX + a_nY * a_nWidth;
			ofs *= 4;
			a_pixels[ofs] = zeroColor.B;
			a_pixels[ofs + 1] = zeroColor.G;
			a_pixels[ofs + 2] = zeroColor.R;
			a_pixels[ofs + 3] = zeroColor.A;
		}

		/// <summary>
		/// An empty file name returns a null guiElement. An optional item 1 is a directory placed
		/// before the name.
		/// </summary>
		public static void ViewImage(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			var strFile = a_params[0].Value;
			if (string.IsNullOrEmpty(strFile))
			{
				a_applicationInfo.setAdditionalValue("guiElement", null);
				return;
			}
			if (a_params.Count > 1)
			{
				strFile = Path.Combine(a_params[1].Value, strFile);
			}
			// Only a backslash counts as a separator here, so a name without one is resolved
			// against the module directory.
			if (strFile.IndexOf('\\') < 0)
			{
				strFile = Path.Combine((string)a_applicationInfo.getAdditionalValue("ModuleDirectory"), strFile);
			}
			var ctrlImage = new Image();
			ctrlImage.HorizontalAlignment = HorizontalAlignment.Left;
			ctrlImage.VerticalAlignment = VerticalAlignment.Top;
			ctrlImage.Margin = new Thickness(2);
			// The path is split back into file name and directory for the icon manager.
			ctrlImage.Source = CIconManager.getImage(Path.GetFileName(strFile), Path.GetDirectoryName(strFile));
			a_applicationInfo.setAdditionalValue("guiElement", ctrlImage);
		}

		/// <summary>
		/// Item layout: 0 columns, 1 rows, 2 colour for clear bits, 3 colour for set bits, 4
		/// ignored, then hex strings from item 5. The packed bytes may be spread across any number
		/// of items. Each byte covers eight vertically stacked pixels of one column.
		/// </summary>
		public static void viewSWImageFromByteArray(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			var j = 0;
			var columns = a_params[j].intValue;
			j++;
			var rows = a_params[j].intValue;
			j++;
			var fckColor = wpfColorFromString(a_params[j]);
			j++;
			var e2pColor = wpfColorFromString(a_params[j]);
			j++;
			//skip Scrolling directions
			j++;
			// The byte count is columns times 8-row pages, rounded up; 128 by 20 needs 3 pages, or
			// 384 bytes.
			var byBytes = new Byte[columns * ((rows + 7) / 8)];
			var offShort = 0;
			for (var k = 0; k < byBytes.Length; k++)
			{
				// Running out of items, or having fewer than two hex digits left in the current
				// string, abandons the image and returns null.
				if (j >= a_params.Count || a_params[j].Value.Length < offShort + 2)
				{
					a_applicationInfo.setAdditionalValue("guiElement", null);
					return;
				}
				// Two hex characters make one byte; non-hex text makes Convert.ToByte throw
				// FormatException.
				byBytes[k] = System.Convert.ToByte(a_params[j].Value.Substring(offShort, 2), 16);
				offShort += 2;
				// Once a string is used up, decoding moves on to the next item from offset 0.
				if (offShort >= a_params[j].Value.Length)
				{
					if (j >= a_params.Count)
					{
						a_applicationInfo.setAdditionalValue("guiElement", null);
						return;
					}
					j ++;
					offShort = 0;
				}
			}
			var pixels = new Byte[columns * rows * 4];
			for (var k = 0; k < rows; k++)
			{
				for (var m = 0; m < columns; m++)
				{
					// The pixel at (m, k) sits in page k / 8 at column m, on bit k % 8, with bit 0
					// as the page's top row. With 128 columns, k 10 and m 5 read byte 133 under
					// mask 4.
					var byCur = byBytes[m + k / 8 * columns];
					var byBitmask = 1 << (k % 8);
					if ((byCur & byBitmask) == byBitmask)
					{
						setPixelSW(pixels, m, k, columns, e2pColor);
					}
					else
					{
						setPixelSW(pixels, m, k, columns, fckColor);
					}
				}
			}
			// Bgr32 ignores the fourth byte that setPixelSW writes; the stride is 4 bytes per
			// column.
			var bmpSource = new WriteableBitmap(columns, rows, 24, 24, PixelFormats.Bgr32, null);
			bmpSource.WritePixels(new Int32Rect(0, 0, columns, rows), pixels, columns * 4, 0);
			var ctrlImage = new Image();
			ctrlImage.HorizontalAlignment = HorizontalAlignment.Left;
			ctrlImage.VerticalAlignment = VerticalAlignment.Top;
			ctrlImage.Source = bmpSource;
			a_applicationInfo.setAdditionalValue("guiElement", ctrlImage);
		}

		public static Color wpfColorFromString(ITreeItem a_Item)
		{
			return CColorHelper.colorFromString(a_Item.Value);
		}

		/// <summary>
		/// Keyed by the full icon path, so each icon file found is loaded once and reused on later
		/// calls.
		/// </summary>
		private static Dictionary<string, ImageSource> m_TaskbarIconDict = new Dictionary<string, ImageSource>();

		/// <summary>
		/// An empty name clears the overlay. Otherwise the extension is swapped for ".ico", so
		/// "warn.png" looks for "warn.ico" and falls back to "warn_16.ico". If neither exists, the
		/// overlay becomes null.
		/// </summary>
		public static void setTaskbarIcon(string a_strFileName, string a_strPath)
		{
			if (String.IsNullOrEmpty(a_strFileName))
			{
				if (Application.Current != null && Application.Current.MainWindow != null)
				{
					// This assumes the main window has a TaskbarItemInfo assigned.
					Application.Current.MainWindow.TaskbarItemInfo.Overlay = null;
				}
			}
			else
			{
				var strFullFileName = Path.Combine(a_strPath, Path.GetFileNameWithoutExtension(a_strFileName) + ".ico");
				ImageSource image = null;
				if (!File.Exists(strFullFileName))
				{
					// Removes the four-character ".ico" before adding the fallback suffix.
					strFullFileName = strFullFileName.Substring(0, strFullFileName.Length - 4) + "_16.ico";
				}
				if (m_TaskbarIconDict.ContainsKey(strFullFileName))
				{
					image = m_TaskbarIconDict[strFullFileName];
				}
				else
				{
					// Only files that exist are cached, so a missing icon is checked for again on
					// each call.
					if (File.Exists(strFullFileName))
					{
						image = new BitmapImage(new Uri(strFullFileName));
						m_TaskbarIconDict.Add(strFullFileName, image);
					}
				}
				if (Application.Current != null && Application.Current.MainWindow != null)
				{
					Application.Current.MainWindow.TaskbarItemInfo.Overlay = image;
				}
			}
		}

		/// <summary>
		/// Parses Command
		/// </summary>
		/// <param name="a_strCommand">command as string</param>
		/// <param name="a_database">database</param>
		/// <returns>object of tree node or string</returns>
		private static object parseCommand(string a_strCommand, IBaseDatabase a_database)
		{
			// A command starting with a digit is parsed entirely as a node index: "42" returns
			// node 42 of the current tree, while "Open" comes back unchanged. Non-digit text after
			// the first character makes Int32.Parse throw.
			if (Char.IsDigit(a_strCommand[0]))
			{
				// return object which the index points to. But it must be a Directory node!
				var nLinkIndex = Int32.Parse(a_strCommand);
				if (!(a_database.currentTreeTable.nodeDictionary[nLinkIndex] is ITV4DirectoryTreeNode))
				{
					throw new Exception("Link must point to a directory tree node!");
				}

				return a_database.currentTreeTable.nodeDictionary[nLinkIndex];
			}
			else
			{
				return a_strCommand;
			}
		}

		private static IApplicationRemoteControl m_applicationRemoteControl;

		public static void viewParameter(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
		{
			// The static field is overwritten on every call, so it holds whatever the latest call
			// supplied.
			m_applicationRemoteControl = (IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			
			var strIconPath = a_params[3].Value;
			// This literal marker is replaced by the module directory.
			if (strIconPath == "VAR_CURRENT_MODULE_PATH") // Old method - use Schnittstellenvariable $CURRENT_MODULE_DIR$ instead
			{
				strIconPath = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();
			}
			var nValue = a_params[2].intValue;
			var nCount = a_params[4].intValue;
			var nIndex = 5;

			CIconInfo info = null;

			// Item layout: 0 title, 1 parameter text, 2 current value, 3 icon path, 4 pair count
			// N, then N (value, icon) pairs from 5 and a default icon at 5 + 2N. The loop runs N +
			// 1 times and stops at the first pair whose value matches; otherwise it ends on the
			// default entry.
			for (var i = 0; i <= nCount; i++)
			{
				info = new CIconInfo();
				info.isDefault = i == nCount;
				if (info.isDefault)
				{
					// The default entry has only an icon name and no value. The "_32.ico" suffix
					// is stripped so the icon manager receives the base name.
					info.iconFileName = a_params[nIndex + i * 2].Value.Replace("_32.ico", "");
				}
				else
				{
					info.rawValue = a_params[nIndex + i * 2].intValue;
					info.iconFileName = a_params[nIndex + 1 + i * 2].Value.Replace("_32.ico", "");
				}
				// N + 1 triples (tooltip, icon class, command) are read only if items exist beyond
				// the default icon. Triple i starts at 6 + 2N + 3i, so with N = 2, triple 1 uses
				// items 13 to 15. Here the class name is parsed case-sensitively and without the
				// pipe handling of convertEnum.
				if (a_params.Count > nIndex + nCount * 2 + 1)
				{
					info.toolTipText = a_params[nIndex + nCount * 2 + 1 + i * 3].Value;
					info.iconClass = (CIconInfo.IconClass)Enum.Parse(typeof(CIconInfo.IconClass), a_params[nIndex + nCount * 2 + 1 + i * 3 + 1].Value);
					info.command = a_params[nIndex + nCount * 2 + 1 + i * 3 + 2].Value;
				}
				else
				{
					// Without triples, the class is OK and there is no tooltip or command.
					info.iconClass = CIconInfo.IconClass.OK;
				}
				if (info.rawValue == nValue)
				{
					break;
				}
			}

			//Title
			var ctrlImage = new Image();
			ctrlImage.Source = CIconManager.getImage(info.iconFileName, strIconPath);
			ctrlImage.Margin = new Thickness(5);
			ctrlImage.ToolTip = info.toolTipText;

			var ctrlMainPanel = new StackPanel { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
			var tbTitle = new TextBlock
				{
					Text = a_params[0].Value,
					HorizontalAlignment = HorizontalAlignment.Center,
					Foreground = SystemColors.HighlightTextBrush
				};
			var tbParam = new TextBlock
				{
					Text = a_params[1].Value,
					Foreground = SystemColors.HighlightTextBrush
				};

			var typeConverter = TypeDescriptor.GetProperties(tbTitle)["FontSize"].Converter;
			// The FontSize converter turns "12pt" into device-independent units: 12 * 96 / 72 =
			// 16.
			tbTitle.FontSize = (double)typeConverter.ConvertFromString("12pt");
			tbParam.FontSize = tbTitle.FontSize;

			tbTitle.FontFamily = new FontFamily("Arial");
			tbParam.FontFamily = tbTitle.FontFamily;

			var ctrlBorder = new Border { BorderThickness = new Thickness(1), BorderBrush = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Center };
			ctrlBorder.Child = tbParam;
			ctrlBorder.SnapsToDevicePixels = true;
			ctrlBorder.Padding = new Thickness(2, 1, 2, 1);
			ctrlBorder.Margin = new Thickness(0, 2, 0, 1);

			ctrlMainPanel.Children.Add(tbTitle);
			ctrlMainPanel.Children.Add(ctrlBorder);
			// The OK class clears the taskbar overlay; every other class shows the selected icon
			// there.
			if (info.iconClass == CIconInfo.IconClass.OK)
			{
				setTaskbarIcon("", "");
			}
			else
			{
				setTaskbarIcon(info.iconFileName, strIconPath);
			}

			//combine icon and textblock
			var ctrlIconPanel = new StackPanel { Orientation = Orientation.Horizontal };
			if (!string.IsNullOrEmpty(info.command))
			{
				// The panel is clickable only when a command exists. Tag holds the node or string
				// from parseCommand, and the transparent background makes the whole panel
				// hit-testable.
				ctrlIconPanel.MouseDown +=viewParameter_MouseDown;
				ctrlIconPanel.Cursor = Cursors.Hand;
				ctrlIconPanel.Tag = parseCommand(info.command, a_applicationInfo.getDatabase());
				ctrlIconPanel.Background = Brushes.Transparent;
			}
			ctrlIconPanel.Height = 48;
			ctrlIconPanel.Children.Add(ctrlMainPanel);
			ctrlIconPanel.Children.Add(ctrlImage);
			// OK icons are shrunk to 75%, and ERROR icons get a red glow.
			if (info.iconClass == CIconInfo.IconClass.OK)
			{
				ctrlIconPanel.LayoutTransform = new ScaleTransform { ScaleX = 0.75, ScaleY = 0.75 };
			}
			if (info.iconClass == CIconInfo.IconClass.ERROR)
			{
				ctrlIconPanel.Effect = new System.Windows.Media.Effects.DropShadowEffect
				{
					Color = Colors.Red,
					BlurRadius = 10,
					Direction = 0,
					ShadowDepth = 0
				};
			}
			a_applicationInfo.setAdditionalValue("guiElement", ctrlIconPanel);
		}
	}
}
