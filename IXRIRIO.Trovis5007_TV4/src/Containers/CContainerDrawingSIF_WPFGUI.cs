/*
 * Builds a container drawing from the current parameter list, shows it in a content control, and
 * prints it. The image is built once when the GUI object is created. It is rebuilt whenever the
 * language changes or parameters are pushed to the SIF. Both print and getMinPrintSize read
 * whatever image the content control holds at that moment, so before createGuiObject has run,
 * print draws nothing and the minimum height falls back to 250.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
    public class CContainerDrawingSIF_WPFGUI : CBaseSifWPFGui<CContainerDrawingSIF>
    {
        /// <summary>
        /// Holds the latest container Image; each rebuild replaces its Content.
        /// </summary>
        private ContentControl m_contentControl = new ContentControl();
        public override Object getMinPrintSize()
        {
            Double lHeightOfRatioContainerImage = m_contentControl.Content != null ? ((Image)m_contentControl.Content).DesiredSize.Height : 0;
            // Width 0 leaves the width open and the height is at least 250, e.g. an image of
            // desired height 180 gives 250 while one of 400 gives 400.
            return new Size(0, Math.Max(250, lHeightOfRatioContainerImage));
        }
        public override void print(object a_graphics, object a_rect)
        {
            if (m_contentControl.Content == null)
                return;

            Image lContainerImage = (Image)m_contentControl.Content;
            Rect lPrintableRect = (Rect)a_rect;

            // Scales the image to the printable width using its height-to-width ratio and centres
            // it vertically, e.g. a 200 wide, 100 high image (ratio 0.5) in a 500 wide rect gives
            // width 480, height 0.5*500-20 = 230 and offset (H-230)/2+10.
            Double lRatio = lContainerImage.DesiredSize.Height / lContainerImage.DesiredSize.Width;
            Int32 lImageMargin = 10;
            Double lImageHeight = (lRatio * lPrintableRect.Width) - (2 * lImageMargin);
            Double lImageWidth = lPrintableRect.Width - (2 * lImageMargin);
            Double lOffset = (lPrintableRect.Height - lImageHeight) / 2 + lImageMargin;
            Rect lDrawTo = new Rect(lImageMargin, lOffset, lImageWidth, lImageHeight);
            ((DrawingContext)a_graphics).DrawImage(lContainerImage.Source, lDrawTo);
        }
        protected override FrameworkElement createGuiObject()
        {
            // Sets the language before the first build so that build runs with the current
            // language.
            CStaticLanguage.rm.setLanguage(dataCore.applicationInfo.language);
            dataCore.LanguageChanged += (sender, e) =>
            {
                CStaticLanguage.rm.setLanguage(dataCore.applicationInfo.language);
                updateContainerImage();
            };

            dataCore.UpdateToSIFExecuted += (sender, e) =>
            {
                // This rebuild is routed through invokeObject, while the language handler calls
                // updateContainerImage directly.
                invokeObject.invoke(new Action(updateContainerImage));
            };
            updateContainerImage();
            return m_contentControl;
        }
        private void updateContainerImage()
        {
            // Running index that the three factory calls advance by ref, so they must run in this
            // order: container, characteristic, container system.
            Int32 lParameterNo = 0;
            // Short names are read at fixed positions 5, 8, 9 and 12 (lParameterNo is still 0)
            // before any factory call moves the index.
            String lAngleShowHide = dataCore.currentParameters[5].shortName;
            String lnormNominalCapacity = dataCore.currentParameters[8].shortName;
            String lMeasuringVolume = dataCore.currentParameters[9].shortName;
            String lPositionShowHide = dataCore.currentParameters[lParameterNo + 12].shortName;
            CContainer lContainer = CMediaFactory.createContainerFromData(dataCore.currentParameters, ref lParameterNo);
            CCharacteristic lCharacteristic = CMediaFactory.createCharacteristicFromData(dataCore.currentParameters, ref lParameterNo);
            CContainerSystem lCs = CMediaFactory.createContainerSystemFromData(dataCore.currentParameters, ref lParameterNo);


            // The container is initialised from the characteristic's grid points before the
            // characteristic is initialised with that container and 1000.
            lContainer.init(lCharacteristic.gridPoints);
            Boolean lValidContainer = lContainer.isValid;
            lCharacteristic.init(lContainer, 1000);
            Image lContainerImage = CContainerDrawing.drawContainerImage(lContainer, lAngleShowHide,
                lnormNominalCapacity, lMeasuringVolume, lContainer.measuringLineHeight, lPositionShowHide, lCs.nominalCapacity, lCharacteristic);
            // Each call builds a new Image and swaps it in, replacing the previous one.
            lContainerImage.Margin = new System.Windows.Thickness(5);
            m_contentControl.Content=lContainerImage;
        }
    }
}
