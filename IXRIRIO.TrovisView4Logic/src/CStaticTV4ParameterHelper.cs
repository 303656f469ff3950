/*
 * Shared handlers that the TV4 parameter classes call when a value, flag, error message or data
 * source changes. They adjust the parameter's data source to match the database's current action,
 * and they pass the change on to the database's view change manager when one is set. The value
 * handlers and the source handler check the calling thread first: on Windows outside UAP, the
 * first thread to call one of them is recorded, and any later call from another thread throws. A
 * helper also formats an ARGB color int as hex text.
 */
using System;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Diagnostics;

namespace IXRIRIO.TrovisView4Logic
{
    internal static class CStaticTV4ParameterHelper
    {
        /// <summary>
        /// Thread checks run only on Windows outside UAP; on other platforms checkThreadAccess
        /// returns at once.
        /// </summary>
        static bool m_bCheckThreads = CPlatformDetection.IsWindows && (CPlatformDetection.IsUap == false);
        /// <summary>
        /// -1 means no thread has been recorded yet. The first checked call stores its managed
        /// thread id here, and nothing in this class resets it.
        /// </summary>
        static int m_nThreadID = -1;

        /// <summary>
        /// The cast assumes the tree table's database is a CTV4BaseDatabase. No thread check is
        /// made here.
        /// </summary>
        internal static void onParameterFlagChanged(IBaseParameter a_Parameter, CTV4TreeTable a_treeTable, TParameterFlags a_changedFlag)
        {
            ((CTV4BaseDatabase)a_treeTable.database).viewChangeManager?.singalChangedParameterFlag(a_Parameter, a_changedFlag);
        }

        /// <summary>
        /// The thread check runs before the source is set, so a call from the wrong thread throws
        /// before the parameter is touched. The flag is false while setValueAndParameterSource
        /// writes a value, so that write keeps its explicit source.
        /// </summary>
        internal static void onParameterValueChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter, bool a_bSetParameterSourceAccordingToCurrentAction)
        {
            checkThreadAccess();
            if (a_bSetParameterSourceAccordingToCurrentAction)
            {
                setParameterSourceAccordingToCurrentAction(a_database, a_tv4Parameter);
            }
            a_database.viewChangeManager?.signalChangedParameterValue(a_tv4Parameter);
        }

        /// <summary>
        /// Only the thread check is done; nothing is signalled when a value is set to what it
        /// already held.
        /// </summary>
        internal static void onParameterValueNotChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            checkThreadAccess();
        }

        /// <summary>
        /// The checks run in order and do not stop at the first match, so a later match wins. With
        /// the upload or the download bit set, the source ends up as Device.
        /// </summary>
        internal static void setParameterSourceAccordingToCurrentAction(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            checkThreadAccess();

            // View access and configuration mode are tested for equality, so an action value that
            // also has any other bit set does not match them. Upload and download below are bit
            // tests instead. If no check matches, the parameter keeps its current source.
            if (a_database.tv4Action == TTV4Action.eViewAccess)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.eViewAccess;
            }
            // In configuration mode, only parameters whose actionFlag is false get the view access
            // source.
            if (a_database.tv4Action == TTV4Action.eConfigurationMode
                && !a_tv4Parameter.actionFlag)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.eViewAccess;
            }
            if ((a_database.tv4Action & TTV4Action.eUploadToTrovis) == TTV4Action.eUploadToTrovis)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.Device;
            }
            if ((a_database.tv4Action & TTV4Action.eDownloadFromTrovis) == TTV4Action.eDownloadFromTrovis)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.Device;
            }
        }


        /// <summary>
        /// Throws InvalidOperationException, with the current stack trace in the message, when
        /// called from a thread other than the one recorded first.
        /// </summary>
        private static void checkThreadAccess()
        {
            if (m_bCheckThreads == false)
                return;

            if (m_nThreadID == -1)
            {
                m_nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
            if (m_nThreadID != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                throw new InvalidOperationException
                           ("Cross Threading access. Callstack:" + Environment.NewLine + 
                               new StackTrace().ToString()
                           );
            }
        }

        /// <summary>
        /// The source is marked as an error only while an upload or download bit is set; otherwise
        /// it is left as it was. The view is told about the new message in both cases.
        /// </summary>
        internal static void onErrorMessageChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            if ((a_database.tv4Action & TTV4Action.eUploadToTrovis) == TTV4Action.eUploadToTrovis)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.eError;
            }
            if ((a_database.tv4Action & TTV4Action.eDownloadFromTrovis) == TTV4Action.eDownloadFromTrovis)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.eError;
            }
            a_database.viewChangeManager?.signalChangedParameterErrorMessage(a_tv4Parameter);
        }



        /// <summary>
        /// Unpacks the ARGB int byte by byte from the top down: alpha, red, green, blue.
        /// For example, 0x11223344 gives "0x11223344": alpha 11, red 22, green 33, blue 44.
        /// </summary>
        internal static string getColorString(int a_Color)
        {
            // The mask after each shift matters because >> on a negative int fills with sign bits.
            // For 0xFF000000 (alpha 255) the shift by 24 gives -1, and & 0xff turns that back into
            // 255.
            byte alpha = (byte)((a_Color >> 24) & 0xff);
            byte red = (byte)((a_Color >> 16) & 0xff);
            byte green = (byte)((a_Color >> 8) & 0xff);
            byte blue = (byte)((a_Color) & 0xff);

            // x2 pads each byte to two lowercase hex digits, so blue 5 becomes 05 and the result
            // is always ten characters long.
            return "0x" + alpha.ToString("x2") + red.ToString("x2") + green.ToString("x2") + blue.ToString("x2");
        }


    }
}
