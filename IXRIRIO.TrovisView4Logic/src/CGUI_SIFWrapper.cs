/*
 * Base for SIF wrappers that own a GUI object built on demand. When m_guiType is set, an instance
 * of that type is created and bound to the data core. Otherwise the data core itself is cast to
 * the GUI interface. The GUI is built on first access to sifGUI or whenever a create-GUI request
 * arrives, and Dispose releases it.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CGUI_SIFWrapper : CSIFWrapper
    {
        public CGUI_SIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_AppInfo) : base(a_Directory, a_AppInfo)
        {
        }

        protected IfSIF4GUI sifGUI
        {
            get
            {
                if (m_gui == null)
                {
                    createGUI();
                }
                return m_gui;
            }
        }

        private void createGUI()
        {
            if (m_guiType != null)
            {
                m_gui = (IfSIF4GUI)Activator.CreateInstance(m_guiType);
                m_gui.IfSIF4DataCore = m_IfSIFDataCore;
                updateToSIF();
            }
            else
            {
                m_gui = (IfSIF4GUI)m_IfSIFDataCore;
            }
        }

        protected override void createGUIReqeustedEvent(EventArgs a_Args, object a_sender)
        {
            base.createGUIReqeustedEvent(a_Args, a_sender);
            // Builds a fresh GUI even if one already exists, replacing the earlier instance.
            createGUI();
        }

        public override void Dispose()
        {
            if (m_gui != null)
            {
                ((IDisposable)sifGUI).Dispose();
            }
            m_gui = null;
        }


        public abstract void show(object a_ParentControl);

        public abstract void hide();

        protected bool m_bVisible;
        protected Type m_guiType;
        private IfSIF4GUI m_gui;
    }
}
