/*
 * Base for commands that run as item N of M. The info texts fill a "$IndexOfCount$" placeholder in
 * the subclass's template with the stored index and count.
 */
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    public abstract class CSspBaseIndexOfCountBootloaderCommand : CSspBaseBootloaderCommand
    {
        private int m_nCurrentIndex;

        private int m_nTotalCount;

        public override string actionInfoText
        {
            get
            {
                return addIndexOfCountInformations(indexOfCountActionInfoText);
            }
        }

        public override string executedInfoText
        {
            get
            {
                return addIndexOfCountInformations(indexOfCountExecutedInfoText);
            }
        }

        public override string executingInfoText
        {
            get
            {
                return addIndexOfCountInformations(indexOfCountExecutingInfoText);
            }
        }

        public abstract string indexOfCountActionInfoText { get; }

        public abstract string indexOfCountExecutedInfoText { get; }

        public abstract string indexOfCountExecutingInfoText { get; }

        public CSspBaseIndexOfCountBootloaderCommand(IBootloaderCommandActions a_bootloaderCommandActions, int a_nCurrentIndex, int a_nTotalCount)
            : base(a_bootloaderCommandActions)
        {
            m_nCurrentIndex = a_nCurrentIndex;
            m_nTotalCount = a_nTotalCount;
        }

        /// <summary>
        /// With a total of 0 or 1, the placeholder is removed so single items show no counter.
        /// Otherwise it becomes "index/total", for example index 2 of 5 gives "2/5". The index is
        /// neither checked against the total nor renumbered.
        /// </summary>
        private string addIndexOfCountInformations(string a_strSourceText)
        {
            if (m_nTotalCount <= 1)
            {
                return a_strSourceText.Replace("$IndexOfCount$", string.Empty);
            }
            return a_strSourceText.Replace("$IndexOfCount$", $"{m_nCurrentIndex}/{m_nTotalCount}");
        }
    }
}
