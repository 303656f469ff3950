using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// One SIF of a multi SIF: its name, where its data core and GUI types are, and its data core.
    /// </summary>
    public class CMultiSIFComponentsInfo
    {
        public string sifShortName { get; set; }
        public string sifAssemblyName { get; set; }
        public string sifDataCoreTypeName { get; set; }
        public string sifGuiTypeName { get; set; }
        public CBaseSIFDataCore sifDataCore { get; set; }
    }

    /// <summary>
    /// A SIF made of several SIFs. Its create parameters are the count of SIFs, then for each its
    /// short name, assembly, data core type, GUI type, the count of its create parameters and
    /// these parameters. The parameters of updateFromSIF, updateToSIF, read and write are split
    /// the same way: for each SIF the count of its parameters, then these parameters.
    /// </summary>
    public class CMultiSIF : CBaseSIFDataCore
    {
        private readonly List<CMultiSIFComponentsInfo> m_components = new List<CMultiSIFComponentsInfo>();

        public IEnumerable<CMultiSIFComponentsInfo> sifComponentsInformation => m_components;

        private IEnumerable<CBaseSIFDataCore> dataCores => m_components.Select(c => c.sifDataCore);

        /// <summary>
        /// The data core of a component; null leaves the creation to the type named by the
        /// component (a class of that name in the named assembly).
        /// </summary>
        protected virtual CBaseSIFDataCore onCreateDataCoreObject(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            return null;
        }

        private static List<IList<ITreeItem>> splitParams(IList<ITreeItem> a_params, int a_nCount, ref int a_nPos)
        {
            List<IList<ITreeItem>> result = new List<IList<ITreeItem>>();
            for (int i = 0; i < a_nCount; i++)
            {
                int nParams = a_nPos < a_params.Count ? a_params[a_nPos].intValue : 0;
                a_nPos++;
                result.Add(a_params.Skip(a_nPos).Take(nParams).ToList());
                a_nPos += nParams;
            }
            return result;
        }

        private List<IList<ITreeItem>> splitParams(IList<ITreeItem> a_params)
        {
            int nPos = 0;
            return splitParams(a_params, m_components.Count, ref nPos);
        }

        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nPos = 0;
            int nCount = a_params[nPos++].intValue;
            for (int i = 0; i < nCount; i++)
            {
                CMultiSIFComponentsInfo info = new CMultiSIFComponentsInfo()
                {
                    sifShortName = a_params[nPos].Value,
                    sifAssemblyName = a_params[nPos + 1].Value,
                    sifDataCoreTypeName = a_params[nPos + 2].Value,
                    sifGuiTypeName = a_params[nPos + 3].Value
                };
                nPos += 4;
                IList<ITreeItem> createParams = splitParams(a_params, 1, ref nPos)[0];
                info.sifDataCore = onCreateDataCoreObject(info) ?? createDataCore(info);
                info.sifDataCore.WM_UpdateEvent = (a, s) => WM_UpdateEvent?.Invoke(a, s);
                info.sifDataCore.createGUIRequestedEvent = (a, s) => createGUIRequestedEvent?.Invoke(a, s);
                info.sifDataCore.PropertyChanged += component_PropertyChanged;
                info.sifDataCore.setLanguage(language);
                info.sifDataCore.setCommunication(clientConnection);
                info.sifDataCore.create(createParams, a_applicationInfo);
                m_components.Add(info);
            }
        }

        /// <summary>
        /// The component's data core: the class in the named assembly's counterpart with the
        /// "Standard" prefix (where the data cores of a GUI assembly are, as the kernel finds a
        /// directory's), else in the named assembly.
        /// </summary>
        private static CBaseSIFDataCore createDataCore(CMultiSIFComponentsInfo a_info)
        {
            string strAssembly = Path.GetFileNameWithoutExtension(a_info.sifAssemblyName);
            Type type = findType("Standard" + strAssembly, a_info.sifDataCoreTypeName) ?? findType(strAssembly, a_info.sifDataCoreTypeName);
            return (CBaseSIFDataCore)Activator.CreateInstance(type);
        }

        /// <summary>The class of that name in the assembly; null where there is no such assembly or class.</summary>
        private static Type findType(string a_strAssembly, string a_strType)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(a_strAssembly);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            return assembly.GetTypes().FirstOrDefault(t => t.Name == a_strType);
        }

        private void component_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "isModified")
                return;
            bool bModified = dataCores.Any(d => d.isModified);
            if (isModified != bModified)
                isModified = bModified;
            else
                raisePropertyChanged("isModified");
        }

        protected override void onLanguageChanged(string a_language)
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.setLanguage(a_language);
        }

        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            List<IList<ITreeItem>> split = splitParams(a_params);
            for (int i = 0; i < m_components.Count; i++)
                m_components[i].sifDataCore.updateFromSIF(split[i], a_applicationInfo);
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            List<IList<ITreeItem>> split = splitParams(a_params);
            for (int i = 0; i < m_components.Count; i++)
                m_components[i].sifDataCore.updateToSIF(split[i], a_applicationInfo);
        }

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_progressDelegate)
        {
            List<IList<ITreeItem>> split = splitParams(a_params);
            int nDone = 0;
            for (int i = 0; i < m_components.Count; i++)
            {
                CBaseSIFDataCore dataCore = m_components[i].sifDataCore;
                int nOffset = nDone;
                TParameterErrorInfo error = dataCore.read(split[i], a_applicationInfo, (p, e, s) => a_progressDelegate(nOffset + p, e, s));
                if (error.hasError)
                    return error;
                nDone += dataCore.getReadItemCount();
            }
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_progressDelegate)
        {
            List<IList<ITreeItem>> split = splitParams(a_params);
            int nDone = 0;
            for (int i = 0; i < m_components.Count; i++)
            {
                CBaseSIFDataCore dataCore = m_components[i].sifDataCore;
                int nOffset = nDone;
                TParameterErrorInfo error = dataCore.write(split[i], a_applicationInfo, (p, e, s) => a_progressDelegate(nOffset + p, e, s));
                if (error.hasError)
                    return error;
                nDone += dataCore.getWriteItemCount();
            }
            return TParameterErrorInfo.NO_ERROR;
        }

        public override void setCommunication(IClientConnection a_clientConnection)
        {
            base.setCommunication(a_clientConnection);
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.setCommunication(a_clientConnection);
        }

        public override void verifyOnlineMode()
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.setOperatingMode(isOnlineModeActive);
        }

        public override void reinitialize()
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.reinitialize();
        }

        public override void readFromFile(CTroFile a_troFile)
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.readFromFile(a_troFile);
        }

        public override void writeToFile(CTroFile a_troFile)
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.writeToFile(a_troFile);
        }

        public override int getReadItemCount() => dataCores.Sum(d => d.getReadItemCount());

        public override int getWriteItemCount() => dataCores.Sum(d => d.getWriteItemCount());

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.exportToDataSet(a_dataSet);
        }

        public override void Dispose()
        {
            foreach (CBaseSIFDataCore dataCore in dataCores)
                dataCore.Dispose();
            base.Dispose();
        }
    }
}
