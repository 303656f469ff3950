/*
 * Wraps one StatusInfo for display. When its source is an export data record item, it prefixes the
 * message with the best available parameter identifier and offers a command that navigates to that
 * item's tree node through the module service. The header strings come from the language manager.
 */
using System;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    public class ExportActivityStatusInfoViewModel : CNotifyPropertyChangedObject
    {
        /// <summary>
        /// True if the source is linked to a data package
        /// </summary>
        public bool ContainsLinkedDataRecord
        {
            get
            {
                return StatusInfo.Source is RenvirexExportDataRecordItem;
            }
        }

        public Type SourceType 
        {
            get
            {
                // Requires a non-null Source, because GetType is called on it directly.
                return StatusInfo.Source.GetType();
            }
        }

        public string DetailedStatusInfoText
        {
            get
            {
                // The label is chosen in this order: a linked tree node, then a non-blank
                // parameter name, then the TV4 ID, then the Oracle ID. For example, with a blank
                // name and an ID of "42", the text reads TV4-Parameter-ID "42": followed by the
                // status text.
                if (StatusInfo.Source is RenvirexExportDataRecordItem dataPackage)
                {
                    if (dataPackage.TrovisViewParameterTreeNode != null)
                    {
                        // When a tree node is linked, the name label is used even if the name
                        // itself is blank.
                        return $"Parameter \"{dataPackage.TrovisViewParameterName}\": {StatusInfo.Text}";
                    }
                    else if (!string.IsNullOrWhiteSpace(dataPackage.TrovisViewParameterName))
                    { 
                        return $"Parameter \"{dataPackage.TrovisViewParameterName}\": {StatusInfo.Text}";
                    }
                    else if (!string.IsNullOrWhiteSpace(dataPackage.TrovisViewParameterId))
                    {
                        return $"TV4-Parameter-ID \"{dataPackage.TrovisViewParameterId}\": {StatusInfo.Text}";
                    }
                    else
                    { 
                        return $"Oracle-Parameter-ID \"{dataPackage.OracleParameterId}\": {StatusInfo.Text}";
                    }
                }

                // Sources that are not data record items show the bare status text.
                return StatusInfo.Text;
            }
        }

        public System.Windows.Input.ICommand GoToTreeNodeCommand { get; }

        public StatusInfo StatusInfo { get; }

        /// <summary>
        /// These headers are looked up on every read, so they follow the current language of the
        /// language manager.
        /// </summary>
        public string StatusInfoErrorHeader => LorraViaResources.LanguageManager.getString("StatusInfoErrorHeader");

        public string StatusInfoMessageHeader => LorraViaResources.LanguageManager.getString("StatusInfoMessageHeader");

        public string StatusInfoWarningHeader => LorraViaResources.LanguageManager.getString("StatusInfoWarningHeader");



        public ExportActivityStatusInfoViewModel(StatusInfo a_statusInfo, ITrovisViewModuleService a_trovisViewModuleService)
        {
            m_trovisViewModuleService = a_trovisViewModuleService;

            StatusInfo = a_statusInfo;

            GoToTreeNodeCommand = new CRelayCommand(GoToTreeNodeCommandAction);
        }



        /// <summary>
        /// Tries to navigate to the tree node the source item is linked to
        /// </summary>
        private void GoToTreeNodeCommandAction()
        {
            // For any other source type the command does nothing. The item's tree node is passed
            // on as is, even when it is null.
            if (StatusInfo.Source is RenvirexExportDataRecordItem renvirexExportDataRecordItem)
            {
                m_trovisViewModuleService.GoToTreeNode(renvirexExportDataRecordItem.TrovisViewParameterTreeNode);
            }
        }



        /// <summary>
        /// Set once in the constructor and used only by the navigation command.
        /// </summary>
        private ITrovisViewModuleService m_trovisViewModuleService;
    }
}
