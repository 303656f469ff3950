/*
 * Converts a positional parameter list between device versions 202, 210, 300 and 310, formats and
 * edits a solids factor in raw or percentage form, and renders a tank drawing as a WPF Image.
 * ConvertVersion reads every slot into locals, rewrites some of them according to the old/new
 * version pair, and writes them back to the same slots, starting after the two version numbers.
 * The two SFactor converters undo each other's percentage transform, selected by a scaling flag
 * stored next to the factor, and EditSFactor updates both the factor and that flag. DrawTank and
 * DrawTank_300 let a container object consume the leading parameters, read the captions that
 * follow, and publish the image to the application info under the key "guiElement".
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;
using System.Globalization;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        #region Methods

        /// <summary>
        /// Rewrites the device parameters in place for a move from iOldVersion to iNewVersion. It
        /// returns false, converted implicitly to the result type, only when a conversion is
        /// refused, and in that case no slot is written back.
        /// </summary>
        public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The language is set first so that STR_CONVERT_IMPOSSIBLE is fetched in the user's
            // language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // Parameters are read by position, and the write-back at the end must use
            // exactly the same order and count. Inserting or removing one entry shifts every later
            // value.
            int i = 0;
            // Slot layout: 0 old version, 1 new version, 2 operating mode, 3–7 DI2–DI6, 8–15
            // L1–L8, 16–19 A1–A4, 20 the solids factor, so 21 entries must be present.
            int iOldVersion = a_params[i].intValue; i++;
            int iNewVersion = a_params[i].intValue; i++;
            TOperatingMode eOperatingMode = (TOperatingMode)a_params[i].intValue; i++;

            int DI2 = a_params[i].intValue; i++;
            int DI3 = a_params[i].intValue; i++;
            int DI4 = a_params[i].intValue; i++;
            int DI5 = a_params[i].intValue; i++;
            int DI6 = a_params[i].intValue; i++;

            string L1 = a_params[i].Value; i++;
            string L2 = a_params[i].Value; i++;
            string L3 = a_params[i].Value; i++;
            string L4 = a_params[i].Value; i++;
            string L5 = a_params[i].Value; i++;
            string L6 = a_params[i].Value; i++;
            string L7 = a_params[i].Value; i++;
            string L8 = a_params[i].Value; i++;

            int iA1 = a_params[i].intValue; i++;
            int iA2 = a_params[i].intValue; i++;
            int iA3 = a_params[i].intValue; i++;
            int iA4 = a_params[i].intValue; i++;
            double solidsFactor = a_params[i].doubleValue; i++;

            // Only the "not supported" message boxes use this text.
            String strMessage = "From version: " + iOldVersion + "\r\nTo version: " + iNewVersion + "\r\n";

            // The outer switch picks the target version and the inner one the source. A pair that
            // is not listed only shows a message box, then still reaches the write-back below with
            // the values unchanged and returns true.
            switch (iNewVersion)
            {
                case 202:
                    switch (iOldVersion)
                    {
                        case 210:
                            // Two DI pairs are folded into the single DI2. Example: DI3 = 1, DI5 =
                            // 1, DI4 = 40, DI6 = 60 gives DI2 = Min(40, 60) = 40. With DI3 = 0 it
                            // would be 40 from DI4 alone.
                            if (DI3 == 0) // pixel scale off : {1mA, 9mA, 16 dots}                                
                            {
                                DI2 = DI4;
                            }
                            else if (DI5 == 0) // pixel scale off : {1mA, 9mA, 16 dots}                                
                            {
                                DI2 = DI6;
                            }
                            else
                            {
                                DI2 = System.Math.Min(DI4, DI6);
                            }
                            break;

                        case 300:
                        case 310:
                            // In these three operating modes the data cannot be carried back, so
                            // the method stops before the write-back and a_params stays exactly as
                            // it came in.
                            if (eOperatingMode == TOperatingMode.MODE_FILLING_LEVEL_STILLING_WELL ||
                                eOperatingMode == TOperatingMode.MODE_INTERFACE_MEASUREMENT_DELTA ||
                                eOperatingMode == TOperatingMode.MODE_INTERFACE_MEASUREMENT_ABSOLUTE)
                            {
                                {
                                    // version to older than 5006-820.2 is not possible!
                                    string strVersion = (a_params[1].intValue / 100.0).ToString(".00", CultureInfo.InvariantCulture);
                                    // a_params[1] is the target version. For example 202 / 100.0 =
                                    // 2.02 is formatted as "2.02" and put in place of $VERSION$.
                                    // The invariant culture keeps the dot as the separator
                                    // whatever the user's language.
                                    var strErrMsg = CStaticLanguage.rm.getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", strVersion);
                                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strErrMsg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);

                                    return false;
                                }
                            }

                            if (DI3 == 0) // pixel scale off : {1mA, 9mA, 16 dots}                                
                            {
                                DI2 = DI4;
                            }
                            else if (DI5 == 0) // pixel scale off : {1mA, 9mA, 16 dots}                                
                            {
                                DI2 = DI6;
                            }
                            else
                            {
                                DI2 = System.Math.Min(DI4, DI6);
                            }

                            // Min guards short strings: "123456" becomes "12345", while "12" and
                            // "" stay as they are.
                            L1 = L5.Substring(0, System.Math.Min(5, L5.Length));
                            L2 = L6.Substring(0, System.Math.Min(5, L6.Length));
                            L3 = L7.Substring(0, System.Math.Min(5, L7.Length));
                            L4 = L8.Substring(0, System.Math.Min(5, L8.Length));
                            // cut to 5 digit!
                            iA1 = 1;
                            iA2 = 1;
                            iA3 = 1;
                            iA4 = 1;
                            // The A flags are set to 1 and the solids factor to 0 because the
                            // target version has no use for them.
                            solidsFactor = 0.0;
                            break;

                        default:
                            ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessage + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }
                    break;

                case 210:
                    switch (iOldVersion)
                    {
                        case 202:
                            // Spreads DI2 back into the two pairs. Example: DI2 = 40 gives DI4 =
                            // 40 and DI6 = Max(40, 75) = 75, while DI2 = 90 gives DI6 = 90.
                            // Because DI3 is 0, a later conversion back to 202 takes the DI2 = DI4
                            // branch and restores the original value.
                            DI3 = 0;
                            DI4 = DI2;
                            DI5 = 1;
                            DI6 = System.Math.Max(DI4, 75);
                            break;

                        case 300:
                        case 310:
                            if (eOperatingMode == TOperatingMode.MODE_FILLING_LEVEL_STILLING_WELL ||
                                eOperatingMode == TOperatingMode.MODE_INTERFACE_MEASUREMENT_DELTA ||
                                eOperatingMode == TOperatingMode.MODE_INTERFACE_MEASUREMENT_ABSOLUTE)
                            {
                                {
                                    // version to older than 5006-820.2 is not possible!
                                    string strVersion = (a_params[1].intValue / 100.0).ToString(".00", CultureInfo.InvariantCulture);
                                    var strErrMsg = CStaticLanguage.rm.getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", strVersion);
                                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strErrMsg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);

                                    return false;
                                }
                            }

                            // These explicit length checks give the same five-character truncation
                            // as the Min-based Substring calls in the 202 branch.
                            L1 = L5;
                            L2 = L6;
                            L3 = L7;
                            L4 = L8;
                            if (L1.Length > 5)
                            {
                                L1 = L1.Substring(0, 5);
                            }
                            if (L2.Length > 5)
                            {
                                L2 = L2.Substring(0, 5);
                            }
                            if (L3.Length > 5)
                            {
                                L3 = L3.Substring(0, 5);
                            }
                            if (L4.Length > 5)
                            {
                                L4 = L4.Substring(0, 5);
                            }
                            // cut to 5 digit!
                            iA1 = 1;
                            iA2 = 1;
                            iA3 = 1;
                            iA4 = 1;
                            solidsFactor = 0.0;
                            break;

                        default:
                            ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessage + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }

                    break;

                case 300:
                    switch (iOldVersion)
                    {
                        case 202:
                            // Same expansion of DI2 as for target 210, e.g. DI2 = 40 gives DI4 =
                            // 40 and DI6 = 75.
                            DI3 = 0;
                            DI4 = DI2;
                            DI5 = 1;
                            DI6 = System.Math.Max(DI4, 75);

                            // copy inverted state back
                            L5 = L1;
                            L6 = L2;
                            L7 = L3;
                            L8 = L4;

                            solidsFactor = 0.0;
                            break;

                        case 210:
                            // copy inverted state back
                            L5 = L1;
                            L6 = L2;
                            L7 = L3;
                            L8 = L4;

                            solidsFactor = 0.0;
                            break;

                        case 310:
                            // From 310 only the truck filling mode is refused. Every other mode
                            // keeps all values unchanged.
                            if (eOperatingMode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK)
                            {
                                string strVersion = (a_params[1].intValue / 100.0).ToString(".00", CultureInfo.InvariantCulture);
                                var strErrMsg = CStaticLanguage.rm.getString("STR_CONVERT_IMPOSSIBLE").Replace("$VERSION$", strVersion);
                                ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strErrMsg, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);

                                return false;
                            }
                            break;

                        default:
                            ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessage + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }

                    break;

                case 310:

                    switch (iOldVersion)
                    {
                        // 300 and 310 share the same layout, so nothing is rewritten.
                        case 300:
                            break;

                        case 202:
                            DI3 = 0;
                            DI4 = DI2;
                            DI5 = 1;
                            DI6 = System.Math.Max(DI4, 75);

                            // copy inverted state back
                            L5 = L1;
                            L6 = L2;
                            L7 = L3;
                            L8 = L4;

                            solidsFactor = 0.0;
                            break;

                        case 210:
                            // copy inverted state back
                            L5 = L1;
                            L6 = L2;
                            L7 = L3;
                            L8 = L4;

                            solidsFactor = 0.0;
                            break;

                        default:
                            ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessage + "From version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                            break;
                    }

                    break;

                default:
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessage + "To version not supported!", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                    break;
            }

            // Writing starts at slot 2, so slots 0 and 1 keep the version numbers the caller
            // passed in. The order below must mirror the reads above.
            i = 2;
            a_params[i].intValue = (int)eOperatingMode; i++;

            a_params[i].intValue = DI2; i++;
            a_params[i].intValue = DI3; i++;
            a_params[i].intValue = DI4; i++;
            a_params[i].intValue = DI5; i++;
            a_params[i].intValue = DI6; i++;

            a_params[i].Value = L1; i++;
            a_params[i].Value = L2; i++;
            a_params[i].Value = L3; i++;
            a_params[i].Value = L4; i++;
            a_params[i].Value = L5; i++;
            a_params[i].Value = L6; i++;
            a_params[i].Value = L7; i++;
            a_params[i].Value = L8; i++;

            a_params[i].intValue = iA1; i++;
            a_params[i].intValue = iA2; i++;
            a_params[i].intValue = iA3; i++;
            a_params[i].intValue = iA4; i++;
            a_params[i].doubleValue = solidsFactor; i++;

            return true;
        }

        /// <summary>
        /// Formats the solids factor for display. a_params[0] is the stored factor and a_params[1]
        /// the scaling flag, where 1 means percentage and any other value means raw.
        /// </summary>
        public static string ConvertSFactorToProcessed(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // input language is already set

            double sf = a_params[0].doubleValue;
            int scaling = a_params[1].intValue;
            if (scaling == 1) //solidsPercentage
            {
                // Example: a factor of 0.99 becomes (1 − 0.99) × 100000 = 1000.
                sf = (1.0 - sf) * 100000.0;
            }
            string ret = "";
            if (scaling == 1)
            {
                // "0." rounds to a whole number with no fractional digits, so floating error such
                // as 1000.0000000000009 disappears.
                ret = sf.ToString("0.", CultureInfo.InvariantCulture);
            }
            else
            {
                // Any scaling other than 1 shows the factor itself, e.g. 0.99 as "0.99000".
                ret = sf.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            return ret;
        }

        /// <summary>
        /// This is the inverse of ConvertSFactorToProcessed: with scaling 1, 1000 becomes 1 - 0.01
        /// = 0.99. The raw factor is always formatted with 5 decimals.
        /// </summary>
        public static string ConvertSFactorToRaw(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // input language is already set

            double sf = a_params[0].doubleValue;
            int scaling = a_params[1].intValue;
            if (scaling == 1) //solidsPercentage
            {
                // For any scaling other than 1 the value passes through unchanged and is only
                // reformatted.
                sf = 1.0 - (sf / 100000.0);
            }
            string ret = "";
            if (scaling == 1)
            {
                ret = sf.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            else
            {
                ret = sf.ToString("0.00000", CultureInfo.InvariantCulture);
            }
            return ret;
        }

        /// <summary>
        /// Opens the factor dialog modally. On OK it stores the edited factor in slot 0 and the
        /// chosen view in slot 1, and on cancel it returns false without touching either slot.
        /// </summary>
        public static CSimpleEditActionResult EditSFactor(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            var l_dlg = new CSFactorWindow();
            l_dlg.sf1 = a_params[0].doubleValue;
            // Only 0 opens the raw view. Any other value opens the percentage view and is stored
            // back as 1 after OK, so a stored 2 becomes 1.
            switch (a_params[1].intValue)
            {
                case 0: // raw sensor volume
                    l_dlg.isStandardView = true;
                    break;

                case 1: // solids in per cent
                    l_dlg.isStandardView = false;
                    break;

                default:
                    l_dlg.isStandardView = false;
                    break;
            }
            // With the owner set, the dialog is tied to the main window and stays in front of it
            // while open.
            l_dlg.Owner = System.Windows.Application.Current.MainWindow;
            if (!(bool)l_dlg.ShowDialog())
            {
                // user only wants to cancel
                return false;
            }
            // store new values:
            a_params[0].doubleValue = l_dlg.sf1;
            // The flag is normalised to 0 or 1 so that the two SFactor converters, which test for
            // 1, read it consistently.
            if (!(bool)l_dlg.isStandardView)
            {
                a_params[1].intValue = 1; // solidsPercentage
            }
            else
            {
                a_params[1].intValue = 0; // standardView
            }
            return true;
        }

        /// <summary>
        /// Copies the container geometry, the Hs value, the flag and the captions into a
        /// CTankDrawingCreator and wraps the drawing it builds in an Image. Both DrawTank variants
        /// share this method and differ only in the Hs value and caption they pass.
        /// </summary>
        private static Image drawImageTank(CContainer a_container, string a_strTextDI, string a_strTextH, string a_strTextHvalid, double a_fHs, string a_strTextHs, bool a_bMCN)
        {
            CTankDrawingCreator creator = new CTankDrawingCreator(System.Windows.Application.Current.MainWindow);
            creator.isOverview = false;
            creator.type = a_container.Type;
            creator.bottom = a_container.Bottom;
            creator.D = a_container.Diameter;
            creator.L = a_container.Length;
            creator.Hmark = a_container.Hmark;
            creator.angle = a_container.Angle;
            creator.radius = a_container.Radius;
            creator.Hs = a_fHs;
            creator.bMCN = a_bMCN;

            // Exactly 16 points are built from a_container.Line, taking x from column 0 and y from
            // column 1, so Line needs at least 16 rows.
            creator.characteristic = new System.Windows.Point[16];
            for (int i = 0; i < 16; i++)
            {
                creator.characteristic[i] = new System.Windows.Point(a_container.Line[i, 0], a_container.Line[i, 1]);
            }

            creator.textDI = a_strTextDI;
            creator.textH = a_strTextH;
            creator.textHvalid = a_strTextHvalid;
            creator.textHs = a_strTextHs;

            // Uniform stretch keeps the tank's proportions when the host resizes the image, and
            // the minimum size keeps it at least 600 by 300.
            Image image = new Image
            {
                MinWidth = 600,
                MinHeight = 300,

                Stretch = System.Windows.Media.Stretch.Uniform,
                StretchDirection = System.Windows.Controls.StretchDirection.Both,
                Source = new DrawingImage(creator.createTankDrawing())
            };
            return image;
        }

        /// <summary>
        /// Parameters start with the container data; the DI, H and H-valid captions and a flag
        /// follow. The finished image goes to the caller through setAdditionalValue rather than
        /// through a return value.
        /// </summary>
        public static void DrawTank(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int i = 0;
            CContainer container = new CContainer();
            // extractData moves i past the slots it consumes, so the captions are read from the
            // slots right after the container data.
            container.extractData(a_params, ref i);

            string strTextDI = a_params[i].Value; i++;
            string strTextH = a_params[i].Value; i++;
            string strTextHvalid = a_params[i].Value; i++;
            // A stored 0 sets bMCN to true, and any other value sets it to false.
            bool bMCN = a_params[i].intValue == 0; i++;

            // This variant has no Hs, so it passes 0.0 and an empty caption.
            Image image = drawImageTank(container, strTextDI, strTextH, strTextHvalid, 0.0, "", bMCN);
            a_applicationInfo.setAdditionalValue("guiElement", image);
        }

        /// <summary>
        /// Same layout as DrawTank, but the container data comes from CContainer300 and an extra Hs
        /// caption comes before the flag.
        /// </summary>
        public static void DrawTank_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int i = 0;
            CContainer300 container = new CContainer300();
            container.extractData(a_params, ref i);

            string strTextDI = a_params[i].Value; i++;
            string strTextH = a_params[i].Value; i++;
            string strTextHvalid = a_params[i].Value; i++;
            string strTextHs = a_params[i].Value; i++;
            bool bMCN = a_params[i].intValue == 0; i++;

            // Hs comes from the container's own parsed data, so it matches the slots extractData
            // read.
            Image image = drawImageTank(container, strTextDI, strTextH, strTextHvalid, container.Hs, strTextHs, bMCN);
            image.Margin = new System.Windows.Thickness(5.0);
            // The image is published under "guiElement", the same key DrawTank uses.
            a_applicationInfo.setAdditionalValue("guiElement", image);
        }

        #endregion Methods

        #region Constructors

        #endregion Constructors
    }
}
