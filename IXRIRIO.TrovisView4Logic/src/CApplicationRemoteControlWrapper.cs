/*
 * Wraps an IApplicationRemoteControl so that every call from outside reaches it through the
 * wrapped object's own invokeObject. Each operation packs a Trace line and the forwarded call into
 * a MethodInvoker, hands it to invokeObject.invoke, and reads any result from a captured local
 * after invoke returns. The constructor attaches one private forwarder to each of the 31 events of
 * the wrapped object, and each forwarder re-raises the matching public event of this class through
 * the same invokeObject. Asynchronous begin* calls swap the caller's callback for
 * invokingAsyncCommunicationCallback and pack the caller's callback and tag into an object array
 * as the new tag, so completions are unpacked and delivered through invokeObject as well. Property
 * getters, and the projectData setter, touch the wrapped object directly on the calling thread; of
 * the property setters, only fileName is marshalled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;


namespace IXRIRIO.TrovisView4Logic
{

	/// <summary>
	/// WRAPPING OBJECT TO ADD THREAD SAFETY TO INTERFACE
	/// </summary>
	public class CApplicationRemoteControlWrapper : IApplicationRemoteControl, IApplicationControlManagerBase, IKernelControlManagerBase
	{
		/// <summary>
		/// Each of these 31 events is raised only by the private forwarder with the matching name,
		/// which the constructor attaches to the wrapped object's event of the same name;
		/// subscribing here never touches the wrapped object's own invocation lists.
		/// </summary>
		public event System.EventHandler appStartedEvent;
		public event System.EventHandler fileNameChangedEvent;
		public event System.EventHandler<CAppClosingEventArgs> appClosingEvent;
		public event System.EventHandler appNotClosingEvent;
		public event System.EventHandler isOnlineModeChangedEvent;
		public event System.EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
		public event System.EventHandler fatalCommunicationErrorEvent;
		public event System.EventHandler isDeviceConnectionOpenChangedEvent;
		public event System.EventHandler currentDirectoryChangedEvent;
		public event System.EventHandler currentHoverTreeNodeChangedEvent;
		public event System.EventHandler currentSelectedTreeNodesChangedEvent;
		public event System.EventHandler defaultsLoadedEvent;
		public event System.EventHandler versionChangingEvent;
		public event System.EventHandler versionChangedEvent;
		public event System.EventHandler versionNotChangedEvent;
		public event System.EventHandler communicationChangedEvent;
		public event System.EventHandler parametersRebuildAndTreeVisualsEvent;
		public event System.EventHandler<CRebuildAllEventArgs> allChangedEvent;
		public event System.EventHandler rebuildNothingEvent;
		public event System.EventHandler<CFlashItemsEventArgs> flashItemsEvent;
		public event System.EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;
		public event System.EventHandler resetLayoutEvent;
		public event System.EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;
		public event System.EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
		public event System.EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
		public event System.EventHandler<CFileOperationEventArgs> saveFileEvent;
		public event System.EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
		public event System.EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;
		public event System.EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
		public event System.EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
		public event System.EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
		
		/// <summary>
		/// The wrapped kernel object, assigned only in the constructor; every forwarded call,
		/// property read and event subscription goes to it, and its invokeObject is the single
		/// dispatcher all marshalling in this class uses.
		/// </summary>
		private IApplicationRemoteControl m_wrappedInterface;

		/// <summary>
		/// a_wrappedInterface must not be null, because the first subscription below dereferences
		/// it. After construction the wrapped object's event lists hold delegates to this wrapper,
		/// so the wrapper stays reachable as long as the wrapped object does.
		/// </summary>
		public CApplicationRemoteControlWrapper(IApplicationRemoteControl a_wrappedInterface)
		{
			// Stored before any subscription, since each forwarder reads m_wrappedInterface
			// through invokeObject and could run as soon as its handler is attached.
			m_wrappedInterface = a_wrappedInterface;
			// One subscription per public event, 31 in all; a new event in the interface needs a
			// public event above, a forwarder below and a line here, or the wrapper's event will
			// exist but never be raised.
			m_wrappedInterface.allChangedEvent += new System.EventHandler<CRebuildAllEventArgs>(m_wrappedInterface_allChangedEvent);
			m_wrappedInterface.appClosingEvent += new System.EventHandler<CAppClosingEventArgs>(m_wrappedInterface_appClosingEvent);
			m_wrappedInterface.appNotClosingEvent += new System.EventHandler(m_wrappedInterface_appNotClosingEvent);
			m_wrappedInterface.appStartedEvent += new System.EventHandler(m_wrappedInterface_appStartedEvent);
			m_wrappedInterface.contextMenuPopupEvent += new System.EventHandler<CContextMenuPopupEventArgs>(m_wrappedInterface_contextMenuPopupEvent);
			m_wrappedInterface.currentDirectoryChangedEvent += new System.EventHandler(m_wrappedInterface_currentDirectoryChangedEvent);
			m_wrappedInterface.currentHoverTreeNodeChangedEvent += new System.EventHandler(m_wrappedInterface_currentHoverTreeNodeChangedEvent);
			m_wrappedInterface.currentSelectedTreeNodesChangedEvent += new System.EventHandler(m_wrappedInterface_currentSelectedTreeNodesChangedEvent);
			m_wrappedInterface.defaultsLoadedEvent += new System.EventHandler(m_wrappedInterface_defaultsLoadedEvent);
			m_wrappedInterface.fatalCommunicationErrorEvent += new System.EventHandler(m_wrappedInterface_fatalCommunicationErrorEvent);
			m_wrappedInterface.fileNameChangedEvent += new System.EventHandler(m_wrappedInterface_fileNameChangedEvent);
			m_wrappedInterface.flashGUIElementsEvent += new System.EventHandler<CFlashGUIElementsEventArgs>(m_wrappedInterface_flashGUIElementsEvent);
			m_wrappedInterface.flashItemsEvent += new System.EventHandler<CFlashItemsEventArgs>(m_wrappedInterface_flashItemsEvent);
			m_wrappedInterface.isDeviceConnectionOpenChangedEvent += new System.EventHandler(m_wrappedInterface_isDeviceConnectionOpenChangedEvent);
			m_wrappedInterface.isOnlineModeChangedEvent += new System.EventHandler(m_wrappedInterface_isOnlineModeChangedEvent);
			m_wrappedInterface.onlineModeProblemEvent += new System.EventHandler<COnlineProblemEventArgs>(m_wrappedInterface_onlineModeProblemEvent);
			m_wrappedInterface.parametersRebuildAndTreeVisualsEvent += new System.EventHandler(m_wrappedInterface_parametersRebuildAndTreeVisualsEvent);
			m_wrappedInterface.rebuildNothingEvent += new System.EventHandler(m_wrappedInterface_rebuildNothingEvent);
			m_wrappedInterface.resetLayoutEvent += new System.EventHandler(m_wrappedInterface_resetLayoutEvent);
			m_wrappedInterface.versionChangedEvent += new System.EventHandler(m_wrappedInterface_versionChangedEvent);
			m_wrappedInterface.versionChangingEvent += new System.EventHandler(m_wrappedInterface_versionChangingEvent);
			m_wrappedInterface.versionNotChangedEvent += new System.EventHandler(m_wrappedInterface_versionNotChangedEvent);
			m_wrappedInterface.communicationChangedEvent += new System.EventHandler(m_wrappedInterface_communicationChangedEvent);
			m_wrappedInterface.startLoadingFileEvent += new System.EventHandler<CFileOperationEventArgs>(m_wrappedInterface_startLoadingFileEvent);
			m_wrappedInterface.finishLoadingFileEvent += new System.EventHandler<CFileOperationEventArgs>(m_wrappedInterface_finishLoadingFileEvent);
			m_wrappedInterface.saveFileEvent += new System.EventHandler<CFileOperationEventArgs>(m_wrappedInterface_saveFileEvent);
			m_wrappedInterface.saveTroFileIDEvent += new System.EventHandler<CTroFileIDEventArgs>(m_wrappedInterface_saveTroFileIDEvent);
			m_wrappedInterface.loadTroFileIDEvent += new System.EventHandler<CTroFileIDEventArgs>(m_wrappedInterface_loadTroFileIDEvent);
			m_wrappedInterface.readParametersEvent += new System.EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_readParametersEvent);
			m_wrappedInterface.readOnlineParametersEvent += new System.EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_readOnlineParametersEvent);
			m_wrappedInterface.writeParametersEvent += new System.EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_writeParametersEvent);
		}

#region event forwarding

		/// <summary>
		/// Each forwarder skips the invoke call when nobody has subscribed to the wrapper's event,
		/// otherwise raises it inside invokeObject.invoke with sender and args unchanged, so
		/// handlers see the sender the wrapped object used, not this wrapper; all forwarders below
		/// follow this pattern.
		/// </summary>
		private void m_wrappedInterface_writeParametersEvent(object sender, CParameterCommunicationEventArgs e)
		{
			if (writeParametersEvent != null)
			{
				// The anonymous method captures sender and e, so the values raised by the wrapped
				// object are the ones handed on, whenever invoke actually runs the delegate.
				invokeObject.invoke(new MethodInvoker(delegate() { writeParametersEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded like writeParametersEvent; read and write parameter events have separate
		/// forwarders and separate invoke calls, so nothing here links a read to a following write.
		/// </summary>
		private void m_wrappedInterface_readParametersEvent(object sender, CParameterCommunicationEventArgs e)
		{
			if (readParametersEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { readParametersEvent(sender, e); }));
			}
		}

		/// <summary>
		/// The online read variant has its own event, separate from readParametersEvent; a
		/// subscriber to one does not receive the other.
		/// </summary>
		private void m_wrappedInterface_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs e)
		{
			if (readOnlineParametersEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { readOnlineParametersEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Save notifications reach subscribers only through this forwarder; the saveFile and
		/// saveFileAs methods further down return their result directly and do not raise this event
		/// themselves.
		/// </summary>
		private void m_wrappedInterface_saveFileEvent(object sender, CFileOperationEventArgs e)
		{
			if (saveFileEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { saveFileEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Carries a CTroFileIDEventArgs rather than the file-operation args used by saveFileEvent,
		/// so the two save events cannot share a handler signature.
		/// </summary>
		private void m_wrappedInterface_saveTroFileIDEvent(object sender, CTroFileIDEventArgs e)
		{
			if (saveTroFileIDEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { saveTroFileIDEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Paired by name with saveTroFileIDEvent; each forwarder makes its own invoke call and
		/// keeps no state between them.
		/// </summary>
		private void m_wrappedInterface_loadTroFileIDEvent(object sender, CTroFileIDEventArgs e)
		{
			if (loadTroFileIDEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { loadTroFileIDEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Start and finish of loading are forwarded independently; any order subscribers observe
		/// comes from the order the wrapped object raises them and how invokeObject dispatches.
		/// </summary>
		private void m_wrappedInterface_finishLoadingFileEvent(object sender, CFileOperationEventArgs e)
		{
			if (finishLoadingFileEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { finishLoadingFileEvent(sender, e); }));
			}
		}

		/// <summary>
		/// The check reads this wrapper's event, not the wrapped one, so when no one listens here
		/// the wrapped event is still handled but costs no invoke call.
		/// </summary>
		private void m_wrappedInterface_startLoadingFileEvent(object sender, CFileOperationEventArgs e)
		{
			if (startLoadingFileEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { startLoadingFileEvent(sender, e); }));
			}
		}

		/// <summary>
		/// One of three version events (changing, changed, not changed); each is forwarded on its
		/// own with plain EventArgs.
		/// </summary>
		private void m_wrappedInterface_versionNotChangedEvent(object sender, EventArgs e)
		{
			if (versionNotChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { versionNotChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwards communication changes with plain EventArgs; subscribers wanting the current
		/// parameters read them through getCommunicationParamameter, which also goes through
		/// invokeObject.
		/// </summary>
		private void m_wrappedInterface_communicationChangedEvent(object sender, EventArgs e)
		{
			if (communicationChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { communicationChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded independently of versionChangedEvent and versionNotChangedEvent; this class
		/// does not check that one of them follows.
		/// </summary>
		private void m_wrappedInterface_versionChangingEvent(object sender, EventArgs e)
		{
			if (versionChangingEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { versionChangingEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Same forwarding as the other version events; the convertVersion method below returns its
		/// own result and out flags regardless of which of these events the wrapped object raises.
		/// </summary>
		private void m_wrappedInterface_versionChangedEvent(object sender, EventArgs e)
		{
			if (versionChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { versionChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// The resetLayout method further down is a separate, caller-driven call; this forwarder
		/// only passes on the wrapped object's notification.
		/// </summary>
		private void m_wrappedInterface_resetLayoutEvent(object sender, EventArgs e)
		{
			if (resetLayoutEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { resetLayoutEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded with plain EventArgs like the other rebuild notifications.
		/// </summary>
		private void m_wrappedInterface_rebuildNothingEvent(object sender, EventArgs e)
		{
			if (rebuildNothingEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { rebuildNothingEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded with plain EventArgs; allChangedEvent, which carries CRebuildAllEventArgs, has
		/// its own forwarder.
		/// </summary>
		private void m_wrappedInterface_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
		{
			if (parametersRebuildAndTreeVisualsEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { parametersRebuildAndTreeVisualsEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Passes the COnlineProblemEventArgs instance raised by the wrapped object straight to
		/// subscribers.
		/// </summary>
		private void m_wrappedInterface_onlineModeProblemEvent(object sender, COnlineProblemEventArgs e)
		{
			if (onlineModeProblemEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { onlineModeProblemEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Subscribers that then read isOnlineMode get the wrapped object's value directly, since
		/// that getter is not marshalled.
		/// </summary>
		private void m_wrappedInterface_isOnlineModeChangedEvent(object sender, EventArgs e)
		{
			if (isOnlineModeChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { isOnlineModeChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Like isOnlineModeChangedEvent, the matching getter isDeviceConnectionOpen reads the
		/// wrapped state directly on the caller's thread.
		/// </summary>
		private void m_wrappedInterface_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
		{
			if (isDeviceConnectionOpenChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { isDeviceConnectionOpenChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwards tree-node flash notifications; the flashTreeNodes method below is the
		/// caller-side request and is marshalled separately.
		/// </summary>
		private void m_wrappedInterface_flashItemsEvent(object sender, CFlashItemsEventArgs e)
		{
			if (flashItemsEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { flashItemsEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded unchanged; pairs by name with the flashGUIElements method.
		/// </summary>
		private void m_wrappedInterface_flashGUIElementsEvent(object sender, CFlashGUIElementsEventArgs e)
		{
			if (flashGUIElementsEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { flashGUIElementsEvent(sender, e); }));
			}
		}

		/// <summary>
		/// The fileName setter traces and marshals its assignment; this forwarder passes on
		/// whatever notification the wrapped object raises in response.
		/// </summary>
		private void m_wrappedInterface_fileNameChangedEvent(object sender, EventArgs e)
		{
			if (fileNameChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { fileNameChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded with plain EventArgs; no error detail is carried here.
		/// </summary>
		private void m_wrappedInterface_fatalCommunicationErrorEvent(object sender, EventArgs e)
		{
			if (fatalCommunicationErrorEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { fatalCommunicationErrorEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Paired by name with the loadDefaults method, which is forwarded separately.
		/// </summary>
		private void m_wrappedInterface_defaultsLoadedEvent(object sender, EventArgs e)
		{
			if (defaultsLoadedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { defaultsLoadedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Subscribers can read the new selection through currentSelectedTreeNodes, which returns
		/// the wrapped object's list directly.
		/// </summary>
		private void m_wrappedInterface_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
		{
			if (currentSelectedTreeNodesChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { currentSelectedTreeNodesChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded unchanged; the matching currentHoverTreeNode getter reads directly from the
		/// wrapped object.
		/// </summary>
		private void m_wrappedInterface_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
		{
			if (currentHoverTreeNodeChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { currentHoverTreeNodeChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded unchanged; the currentDirectory getter reads the wrapped object directly.
		/// </summary>
		private void m_wrappedInterface_currentDirectoryChangedEvent(object sender, EventArgs e)
		{
			if (currentDirectoryChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { currentDirectoryChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// The onContextMenuPopup method near the end is the inbound direction; this forwarder only
		/// passes the wrapped object's event outward.
		/// </summary>
		private void m_wrappedInterface_contextMenuPopupEvent(object sender, CContextMenuPopupEventArgs e)
		{
			if (contextMenuPopupEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { contextMenuPopupEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded independently of appClosingEvent; the appClosing method returns its own bool
		/// to the caller.
		/// </summary>
		private void m_wrappedInterface_appNotClosingEvent(object sender, EventArgs e)
		{
			if (appNotClosingEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { appNotClosingEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Passes the CAppClosingEventArgs instance on to subscribers exactly as raised by the
		/// wrapped object.
		/// </summary>
		private void m_wrappedInterface_appClosingEvent(object sender, CAppClosingEventArgs e)
		{
			if (appClosingEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { appClosingEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Carries CRebuildAllEventArgs, unlike the plain-EventArgs rebuild notifications above.
		/// </summary>
		private void m_wrappedInterface_allChangedEvent(object sender, CRebuildAllEventArgs e)
		{
			if (allChangedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { allChangedEvent(sender, e); }));
			}
		}

		/// <summary>
		/// Forwarded like all others; if the wrapped object raises it before this wrapper is
		/// constructed, no handler is attached yet and the wrapper's event is not raised.
		/// </summary>
		private void m_wrappedInterface_appStartedEvent(object sender, EventArgs e)
		{
			if (appStartedEvent != null)
			{
				invokeObject.invoke(new MethodInvoker(delegate() { appStartedEvent(sender, e); }));
			}
		}

#endregion
		

#region thread invoker

		/// <summary>
		/// Returned straight from the wrapped object; every marshalled call in this class goes
		/// through this same dispatcher, so the wrapper adds no dispatch of its own.
		/// </summary>
		public IInvokeObject invokeObject
		{
			get
			{
 				return m_wrappedInterface.invokeObject;
			}
		}

		/// <summary>
		/// The getter reads the wrapped value directly on the caller's thread; only the setter is
		/// marshalled.
		/// </summary>
		public string fileName
		{
			get
			{
				return m_wrappedInterface.fileName;
			}
			set
			{
				// The null check only picks the trace text; a null value is still forwarded to the
				// wrapped setter.
				if( null == value )
				{
					System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:fileName set to null.");
				}
				else
				{
					System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:fileName set to " + value);
				}
					
				// The assignment runs inside invoke; value is captured by the anonymous method, so
				// the wrapped setter receives the same value that was traced.
				m_wrappedInterface.invokeObject.invoke(new MethodInvoker( delegate() { m_wrappedInterface.fileName = value; } ));
			}
		}

		/// <summary>
		/// Read directly, not through invoke, so the value can change between this read and a
		/// following marshalled call such as goOnline.
		/// </summary>
		public bool isOnlineMode
		{
			get
			{
				return m_wrappedInterface.isOnlineMode;
			}
		}
			
		/// <summary>
		/// Direct read of the wrapped flag, no marshalling.
		/// </summary>
		public bool isDeviceConnectionOpen
		{
			get
			{
				return m_wrappedInterface.isDeviceConnectionOpen;
			}
		}

		/// <summary>
		/// Constant true, not forwarded; whatever the wrapped object would report, callers of the
		/// wrapper see true.
		/// </summary>
		public bool isUserInterfaceKernel
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the wrapped object's current directory reference as read on the caller's thread.
		/// </summary>
		public ITV4DirectoryTreeNode currentDirectory
		{
			get
			{
				return m_wrappedInterface.currentDirectory;
			}
		}

		/// <summary>
		/// Direct read; the hover node may change again once the matching event is forwarded.
		/// </summary>
		public IBaseTreeNode currentHoverTreeNode
		{
			get
			{
				return m_wrappedInterface.currentHoverTreeNode;
			}
		}

		/// <summary>
		/// Returns the list reference the wrapped getter hands out; reading or changing it happens
		/// on the caller's thread, outside invoke.
		/// </summary>
		public IList<IBaseTreeNode> currentSelectedTreeNodes
		{
			get
			{
				return m_wrappedInterface.currentSelectedTreeNodes;
			}
		}

		/// <summary>
		/// Same as currentSelectedTreeNodes: the wrapped object's List is returned as is, not
		/// marshalled.
		/// </summary>
		public List<IBaseTreeNode> clipboardData
		{
			get
			{
				return m_wrappedInterface.clipboardData;
			}
		}

		/// <summary>
		/// Direct read; createTreeViewContextMenuItems below is the marshalled call that works on
		/// the same wrapped object.
		/// </summary>
		public IList<CTV4ContextMenuItem> treeViewContextMenuItems
		{
			get
			{
				return m_wrappedInterface.treeViewContextMenuItems;
			}
		}
		
		/// <summary>
		/// Both accessors go straight to the wrapped object; unlike fileName, the setter is neither
		/// traced nor passed through invoke.
		/// </summary>
		public CTroProjectData projectData
		{
			get
			{
				return m_wrappedInterface.projectData;
			}
			set
			{
				m_wrappedInterface.projectData = value;
			}
		}

		

		/// <summary>
		/// Explicit implementation for IKernelControlManagerBase; it returns the same object as the
		/// public invokeObject property, so callers through either interface use one dispatcher.
		/// </summary>
		IInvokeObject IKernelControlManagerBase.invokeObject
		{
			get
			{
				return m_wrappedInterface.invokeObject;
			}
		}

		/// <summary>
		/// Path strings are returned from the wrapped object unchanged.
		/// </summary>
		public string localFilesPath
		{
			get
			{
				return m_wrappedInterface.localFilesPath;
			}
		}

		/// <summary>
		/// Forwarded directly like localFilesPath.
		/// </summary>
		public string localFamilyFilesPath
		{
			get
			{
				return m_wrappedInterface.localFamilyFilesPath;
			}
		}

		/// <summary>
		/// Forwarded directly like the other path getters.
		/// </summary>
		public string localModuleFilesPath
		{
			get
			{
				return m_wrappedInterface.localModuleFilesPath;
			}
		}

		/// <summary>
		/// Read directly; a true result can be stale by the time goBack runs through invoke.
		/// </summary>
		public bool isGoBackPossible
		{
			get
			{
				return m_wrappedInterface.isGoBackPossible;
			}
		}

		/// <summary>
		/// Read directly; pairs with goForeward below.
		/// </summary>
		public bool isGoForwardPossible
		{
			get
			{
				return m_wrappedInterface.isGoForwardPossible;
			}
		}
#endregion


#region IKernelControlWrapper

		/// <summary>
		/// Void forwards like this one return as soon as invoke returns; nothing is read back.
		/// </summary>
		public void newFile()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		// The trace is written inside the delegate, so it
																		// appears on whichever thread invoke runs it, just
																		// before the wrapped call.
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:newFile()");
																		m_wrappedInterface.newFile();
																	}));
		}

		/// <summary>
		/// The trace is built with Write calls into one line; newFile("M", 3, "a", "b") traces
		/// "IApplicationRemoteControl:newFile(M,3,a,b)".
		/// </summary>
		public void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.Write("IApplicationRemoteControl:newFile(");
																			System.Diagnostics.Trace.Write(a_strModuleKey + "," + a_nVersionNr.ToString());
																			// With no extra arguments the params array is empty,
																			// the loop writes nothing and the line closes right
																			// after the version number.
																			foreach (string strArg in a_strAddCommandLineArgs)
																			{
																				System.Diagnostics.Trace.Write("," + strArg);
																			}
																			System.Diagnostics.Trace.WriteLine(")");
																			// The params array is passed on as one array, so the
																			// wrapped overload receives the same elements in the
																			// same order.
																			m_wrappedInterface.newFile(a_strModuleKey, a_nVersionNr, a_strAddCommandLineArgs);
																		}));
		}

		/// <summary>
		/// bRet starts false and is set inside the delegate; the value returned is whatever the
		/// delegate stored by the time invoke returns.
		/// </summary>
		public bool loadFile()
		{
			// If invoke returns without having run the delegate, this default false is what the
			// caller gets.
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:loadFile()");
																		bRet = m_wrappedInterface.loadFile();
																	}));

			// Written on the caller's thread after invoke returns; bool concatenation prints
			// "True" or "False", e.g. "\treturn True".
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			

			return bRet;
		}

		/// <summary>
		/// a_directoryTreeNode must not be null: its id is read for the trace before the wrapped
		/// saveFile is reached.
		/// </summary>
		public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:saveFile(" + a_directoryTreeNode.id + ")");
																		// The wrapped result replaces the default false only
																		// inside the delegate; the return below reads it
																		// after invoke.
																		bRet = m_wrappedInterface.saveFile(a_directoryTreeNode);
																	}));
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			
			return bRet;
		}

		/// <summary>
		/// Bool overload that lets the wrapped object choose the path; the void overload below
		/// takes an explicit path and returns nothing.
		/// </summary>
		public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:saveFileAs(" + a_directoryTreeNode.id + ")");
																		// Stored into the captured local so the result
																		// crosses back to the caller once invoke returns.
																		bRet = m_wrappedInterface.saveFileAs(a_directoryTreeNode);
																	}));

			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// String concatenation turns a null path into an empty string, so loadFile(null) traces
		/// "IApplicationRemoteControl:loadFile()", the same as the parameterless overload.
		/// </summary>
		public bool loadFile(string a_strPath)
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:loadFile(" + a_strPath + ")");
																		// The path is forwarded unchanged, including null.
																		bRet = m_wrappedInterface.loadFile(a_strPath);
																	}));
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// Returns nothing, so callers cannot learn from the wrapper whether the save succeeded.
		/// </summary>
		public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:saveFileAs(" + a_strPath + "," + a_directoryTreeNode.id + ")");
																		m_wrappedInterface.saveFileAs(a_strPath, a_directoryTreeNode);
																	}));
		}

		/// <summary>
		/// Same capture-then-return pattern as loadFile; false is also what a caller sees if the
		/// delegate never ran.
		/// </summary>
		public bool checkSaveRequired()
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:checkSaveRequired()");
																		bRet = m_wrappedInterface.checkSaveRequired();
																	}));
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// The bool comes from the wrapped appClosing; any closing events it raises reach
		/// subscribers through the forwarders above.
		/// </summary>
		public bool appClosing()
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:appClosing()");
																		bRet = m_wrappedInterface.appClosing();
																	}));
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// Result is captured inside invoke and traced as "\treturn True" or "\treturn False"
		/// afterwards.
		/// </summary>
		public bool isModified()
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:isModified()");
																		bRet = m_wrappedInterface.isModified();
																	}));
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// clearModified and setModified are separate marshalled calls; the wrapper keeps no
		/// modified flag of its own, and isModified always asks the wrapped object.
		/// </summary>
		public void clearModified()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:clearModified()");
																		m_wrappedInterface.clearModified();
																	}));
		}

		/// <summary>
		/// Forwarded through invoke; reading isModified afterwards goes through a second invoke
		/// call.
		/// </summary>
		public void setModified()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setModified()");
																		m_wrappedInterface.setModified();
																	}));
		}

		/// <summary>
		/// Traced and forwarded with no arguments and no result.
		/// </summary>
		public void setInconsistentDeviceDataset()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																	{
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setInconsistentDeviceDataset()");
																		m_wrappedInterface.setInconsistentDeviceDataset();
																	}));
		}

		/// <summary>
		/// Each pair is traced on its own line as "\tKey:Value" in the list's sorted key order;
		/// {baud:9600, port:COM1} traces "\tbaud:9600" then "\tport:COM1".
		/// </summary>
		public void setCommunicationParams(SortedList< string, string > a_communicationParameters)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setCommunicationParams()");
																			foreach (KeyValuePair<string, string> param in a_communicationParameters)
																			{
																				System.Diagnostics.Trace.WriteLine("\t" + param.Key + ":" + param.Value);
																			}			
																			// The same SortedList instance the caller passed is
																			// forwarded.
																			m_wrappedInterface.setCommunicationParams(a_communicationParameters);
																		}));
		}
		/// <summary>
		/// strRet stays null when invoke returns without running the delegate; otherwise it holds
		/// the wrapped object's value for that name.
		/// </summary>
		public string getCommunicationParamameter(string a_strParameterName)
		{
			// Note: No debug output, because this method is used excessively when saving (every value parameter) and thus the debug window will be flooded.
			string strRet = null;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
			                                                               strRet = m_wrappedInterface.getCommunicationParamameter(a_strParameterName);
			                                                           }));
			return strRet;
		}
		/// <summary>
		/// Unlike the other getters this one writes no trace at all, neither on entry nor on
		/// return.
		/// </summary>
		public IList< string > getCommunicationParameterNames()
		{
			IList<string> strRet = null;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               strRet = m_wrappedInterface.getCommunicationParameterNames();
			                                                           }));
			return strRet;
		}
		
		/// <summary>
		/// The caller's callback is not passed to the wrapped object;
		/// invokingAsyncCommunicationCallback is passed instead, and the caller's callback and tag
		/// travel in a two-element tag array.
		/// </summary>
		public void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               // A null callback is traced as "{NULL}" rather than
			                                                               // calling ToString on it.
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginConnectToDevice(" + a_guid + "," + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + "," + a_bCheckVersionAndStatus + ")");
																		   // The array layout, [0] callback and [1] tag, is
																		   // what invokingAsyncCommunicationCallback unpacks,
																		   // so every begin* method must build it this way.
																		   m_wrappedInterface.beginConnectToDevice(a_guid, new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), a_bCheckVersionAndStatus, new object[] {a_callback, a_tag} );
			                                                           }));
		}
		/// <summary>
		/// Receives completion from the wrapped object with the packed tag and delivers it to the
		/// original caller: beginReadCompleteDevice(cb, "x") passes {cb, "x"}, and on completion cb
		/// receives (result, converted, "x").
		/// </summary>
		private void invokingAsyncCommunicationCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
		{
			// The cast requires an object[]; this class only passes such arrays, built by its own
			// begin* methods.
			object[] tagArray = (object[])a_tag;
			
			asyncCommunicationDelegate callback = (asyncCommunicationDelegate)tagArray[0];
			// The caller's own tag is taken out, so the caller never sees the packing array.
			object tag = tagArray[1];
			
			// When the caller passed no callback, completion is dropped here without any invoke
			// call.
			if (callback != null)
			{
				// The argument array follows the delegate's order (result, version-converted flag,
				// tag), and the call is dispatched through invokeObject like every other outbound
				// call.
				m_wrappedInterface.invokeObject.invoke(callback, new object[] { a_result, a_bVersionConverted, tag });
			}
		}

		/// <summary>
		/// Uses the same callback swap and tag packing as beginConnectToDevice.
		/// </summary>
		public void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginDisconnectFromDevice(" + a_guid + "," + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   // Only the wrapping callback reaches the wrapped
																		   // object; the caller's delegate stays inside the tag
																		   // array.
																		   m_wrappedInterface.beginDisconnectFromDevice(a_guid, new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Callback swapped and tag packed as in beginConnectToDevice; completion comes back
		/// through invokingAsyncCommunicationCallback.
		/// </summary>
		public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginReadCompleteDevice(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginReadCompleteDevice(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// The tag array here has a third element, a_bAlwaysConfirmCompleteWrite;
		/// invokingAsyncCommunicationCallback reads only indexes 0 and 1, so the caller still gets
		/// its own tag back.
		/// </summary>
		public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginWriteCompleteDevice(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   // The confirm flag is also passed as its own
																		   // argument, after the packed tag.
																		   m_wrappedInterface.beginWriteCompleteDevice(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag, a_bAlwaysConfirmCompleteWrite}, a_bAlwaysConfirmCompleteWrite);
			                                                           }));
		}

		/// <summary>
		/// Same wrapping as the other begin* calls.
		/// </summary>
		public void beginReadCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginReadCurrentDirectory(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
			                                                               m_wrappedInterface.beginReadCurrentDirectory(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Same wrapping as the other begin* calls.
		/// </summary>
		public void beginWriteCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginWriteCurrentDirectory(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginWriteCurrentDirectory(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
										                           }));
		}

		/// <summary>
		/// Same wrapping; the nodes read are whatever the wrapped object considers selected when
		/// the delegate runs.
		/// </summary>
		public void beginReadCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginReadCurrentSelectedTreeNodes(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginReadCurrentSelectedTreeNodes(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Same wrapping as beginReadCurrentSelectedTreeNodes.
		/// </summary>
		public void beginWriteCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginWriteCurrentSelectedTreeNodes(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginWriteCurrentSelectedTreeNodes(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// The trace spans several lines: the method name, one "\t" line per node id, then a line
		/// of flags starting with a comma; two nodes give four lines.
		/// </summary>
		public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginReadTreeNodes(");
			                                                               // Every node's id is read for the trace, so
			                                                               // a_treeNodes must be non-null and contain no null
			                                                               // entries.
			                                                               foreach (IBaseTreeNode node in a_treeNodes)
			                                                               {
			                                                                   System.Diagnostics.Trace.WriteLine("\t" + node.id);
			                                                               }
			                                                               System.Diagnostics.Trace.WriteLine("," + a_bIncludeChildren + "," + a_bShowProgress + "," + a_bCheckStatus + "," + a_bIgnoreCommExceptions + "," + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   // The node list and flags are forwarded unchanged;
																		   // only the callback and tag are replaced.
																		   m_wrappedInterface.beginReadTreeNodes(a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// a_bCheckInvalidValues sits between the callback and the tag in both signatures; the
		/// trace prints it last.
		/// </summary>
		public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginWriteTreeNodes(");
			                                                               foreach (IBaseTreeNode node in a_treeNodes)
			                                                               {
			                                                                   System.Diagnostics.Trace.WriteLine("\t" + node.id);
			                                                               }
			                                                               System.Diagnostics.Trace.WriteLine("," + a_bIncludeChildren + "," + a_bShowProgress + "," + a_bCheckStatus + "," + a_bIgnoreCommExceptions + "," + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + "," + a_bCheckInvalidValues + ")");
																		   // Tag packing is the same two-element layout as
																		   // beginReadTreeNodes.
																		   m_wrappedInterface.beginWriteTreeNodes(a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), a_bCheckInvalidValues, new object[] {a_callback, a_tag} );
			                                                           }));
		}
#endregion
		


#region IApplicationControlWrapper

		/// <summary>
		/// isOnlineMode is read directly from the wrapped object, while this call goes through
		/// invoke.
		/// </summary>
		public void goOnline()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:goOnline()");
																			m_wrappedInterface.goOnline();
																		}));
		}

		/// <summary>
		/// Forwarded like goOnline.
		/// </summary>
		public void goOffline()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:goOffline()");
																			m_wrappedInterface.goOffline();
																		}));
		}

		/// <summary>
		/// pause and resume are separate marshalled calls; the wrapper keeps no count of how often
		/// each was called.
		/// </summary>
		public void pauseDatabaseProcessing()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:pauseDatabaseProcessing()");
																			m_wrappedInterface.pauseDatabaseProcessing();
																		}));
		}

		/// <summary>
		/// Forwarded independently of pauseDatabaseProcessing.
		/// </summary>
		public void resumeDatabaseProcessing()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:resumeDatabaseProcessing()");
																			m_wrappedInterface.resumeDatabaseProcessing();
																		}));
		}

		/// <summary>
		/// The node's id is read for the trace, so a null node fails inside the delegate before the
		/// wrapped call.
		/// </summary>
		public void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:addDirectoryToOnlineMode(" + a_directoryTreeNode.id + ")");
																			m_wrappedInterface.addDirectoryToOnlineMode(a_directoryTreeNode);
																		}));
		}

		/// <summary>
		/// Same null requirement as addDirectoryToOnlineMode.
		/// </summary>
		public void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:removeDirectoryFromOnlineMode(" + a_directoryTreeNode.id + ")");
																			m_wrappedInterface.removeDirectoryFromOnlineMode(a_directoryTreeNode);
																		}));
		}

		/// <summary>
		/// a_method is forwarded unchanged, unlike async callbacks, so this class does not route
		/// its execution back through invokeObject; it must be non-null for the trace's ToString
		/// call.
		/// </summary>
		public void beginExecuteDelegateInCommunicationThread(Delegate a_method, params object[] a_args)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginExecuteDelegateInCommunicationThread(" + a_method.ToString() + ",...)");
																			// a_args is passed on as the same params array.
																			m_wrappedInterface.beginExecuteDelegateInCommunicationThread(a_method, a_args);
																		}));
		}

		/// <summary>
		/// Dialog completions use the same callback swap and tag packing as the begin*
		/// communication calls.
		/// </summary>
		public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginShowConnectionDialog(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginShowConnectionDialog(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Same wrapping as beginShowConnectionDialog.
		/// </summary>
		public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginShowAddressingDialog(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
			                                                               m_wrappedInterface.beginShowAddressingDialog(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Same wrapping as beginShowConnectionDialog.
		/// </summary>
		public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:beginShowServerDialog(" + ((a_callback != null) ? a_callback.ToString() : "{NULL}") + ")");
																		   m_wrappedInterface.beginShowServerDialog(new asyncCommunicationDelegate(invokingAsyncCommunicationCallback), new object[] {a_callback, a_tag} );
			                                                           }));
		}

		/// <summary>
		/// Returns the wrapped result captured inside invoke; false also when the delegate did not
		/// run.
		/// </summary>
		public bool openDirectory(IBaseDirectoryTreeNode a_directory)
		{
			bool bRet = false;

			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:openDirectory(" + a_directory.id + ")");
																			bRet = m_wrappedInterface.openDirectory(a_directory);
																		}));
			
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet);
			
			return bRet;
		}

		/// <summary>
		/// Void variant taking an ITV4DirectoryTreeNode; nothing is read back.
		/// </summary>
		public void previewOpenDirectory(ITV4DirectoryTreeNode a_directory)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:previewOpenDirectory(" + a_directory.id + ")");
																			m_wrappedInterface.previewOpenDirectory(a_directory);
																		}));
		}

		/// <summary>
		/// Works on the wrapped object's current selection as it stands when the delegate runs.
		/// </summary>
		public void editCurrentSelectedTreeNodes()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:editCurrentSelectedTreeNodes()");
																			m_wrappedInterface.editCurrentSelectedTreeNodes();
																		}));
		}

		/// <summary>
		/// Default, min and max for the selection are three separate forwards with no shared logic
		/// here.
		/// </summary>
		public void setCurrentSelectedTreeNodesToDefault()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToDefault()");
																			m_wrappedInterface.setCurrentSelectedTreeNodesToDefault();
																		}));
		}

		/// <summary>
		/// Forwarded like setCurrentSelectedTreeNodesToDefault.
		/// </summary>
		public void setCurrentSelectedTreeNodesToMin()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToMin()");
																			m_wrappedInterface.setCurrentSelectedTreeNodesToMin();
																		}));
		}

		/// <summary>
		/// Forwarded like setCurrentSelectedTreeNodesToDefault.
		/// </summary>
		public void setCurrentSelectedTreeNodesToMax()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToMax()");
																			m_wrappedInterface.setCurrentSelectedTreeNodesToMax();
																		}));
		}

		/// <summary>
		/// Acts on the wrapped object's current directory when the delegate runs.
		/// </summary>
		public void setCurrentDirectoryToDefault()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setCurrentDirectoryToDefault()");
																			m_wrappedInterface.setCurrentDirectoryToDefault();
																		}));
		}

		/// <summary>
		/// Traces the method name, each node id on its own line, then ")"; an empty list traces
		/// just the opening and closing lines.
		/// </summary>
		public void setTreeNodesToMin(IList<IBaseTreeNode> a_treeNodes)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToMin(");
																			foreach (IBaseTreeNode node in a_treeNodes)
																			{
																				System.Diagnostics.Trace.WriteLine("\t" + node.id);
																			}
																			System.Diagnostics.Trace.WriteLine(")");
																			m_wrappedInterface.setTreeNodesToMin(a_treeNodes);
																		}));
		}

		/// <summary>
		/// Same trace layout as setTreeNodesToMin.
		/// </summary>
		public void setTreeNodesToMax(IList<IBaseTreeNode> a_treeNodes)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToMax(");
																			foreach (IBaseTreeNode node in a_treeNodes)
																			{
																				System.Diagnostics.Trace.WriteLine("\t" + node.id);
																			}
																			System.Diagnostics.Trace.WriteLine(")");
																			m_wrappedInterface.setTreeNodesToMax(a_treeNodes);
																		}));
		}

		/// <summary>
		/// Same trace layout as setTreeNodesToMin.
		/// </summary>
		public void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToDefault(");
																			foreach (IBaseTreeNode node in a_treeNodes)
																			{
																				System.Diagnostics.Trace.WriteLine("\t" + node.id);
																			}
																			System.Diagnostics.Trace.WriteLine(")");
																			m_wrappedInterface.setTreeNodesToDefault(a_treeNodes);
			                                               }));
		}

		/// <summary>
		/// Returns the wrapped result and fills all three out flags from values captured inside
		/// invoke.
		/// </summary>
		public bool convertVersion(int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted)
		{
			// take a copy of the event arguments from the other thread, so they can be returned
			bool bRet = false;
			// C# does not allow out parameters inside an anonymous method, so the delegate writes
			// to these locals and they are copied out after invoke returns.
			bool bCurrentDirectoryConverted = false;
			bool bSelectedTreeNodesConverted = false;
			bool bCurrentCommTreeNodesConverted = false;


			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:convertVersion(" + a_nVersionNr + ")");
																		   bRet = m_wrappedInterface.convertVersion(a_nVersionNr, out bCurrentDirectoryConverted, out bSelectedTreeNodesConverted, out bCurrentCommTreeNodesConverted);
			                                                           }));
			
			// Traced on the caller's thread after invoke, with the captured result and flags.
			System.Diagnostics.Trace.WriteLine("\treturn " + bRet + " (a_bCurrentDirectoryConverted=" + bCurrentDirectoryConverted + ",a_bSelectedTreeNodesConverted=" + bSelectedTreeNodesConverted + ",a_bCurrentCommTreeNodesConverted" + bCurrentCommTreeNodesConverted + ")");
			
			// Out parameters must be assigned before return; if the delegate never ran, all three
			// stay false.
			a_bCurrentDirectoryConverted = bCurrentDirectoryConverted;
			a_bSelectedTreeNodesConverted = bSelectedTreeNodesConverted;
			a_bCurrentCommTreeNodesConverted = bCurrentCommTreeNodesConverted;


			return bRet;

		}

		/// <summary>
		/// Forwarded through invoke; the defaultsLoadedEvent forwarder is how subscribers hear of
		/// the result.
		/// </summary>
		public void loadDefaults()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:loadDefaults()");
			                                                   m_wrappedInterface.loadDefaults();
			                                               }));
		}

		/// <summary>
		/// The node's id is read for the trace, so a_directoryTreeNode must not be null.
		/// </summary>
		public void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:printDirectory(" + a_directoryTreeNode.id + ")");
																			m_wrappedInterface.printDirectory(a_directoryTreeNode);
			                                               }));
		}

		/// <summary>
		/// Same null requirement as printDirectory.
		/// </summary>
		public void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:printViewContent(" + a_directoryTreeNode.id + ")");
																		m_wrappedInterface.printViewContent(a_directoryTreeNode);
			                                               }));
		}

		/// <summary>
		/// The element is concatenated via ToString; a null element traces as an empty argument and
		/// is still forwarded.
		/// </summary>
		public void printFrameworkElement(object a_frameworkElement)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:printFrameworkElement(" + a_frameworkElement + ")");
																		m_wrappedInterface.printFrameworkElement(a_frameworkElement);
			                                               }));
		}

		/// <summary>
		/// Leaves the file choice to the wrapped object; exportFile below takes the name from the
		/// caller.
		/// </summary>
		public void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
																		System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:exportFileDialog(" + a_directoryTreeNode.id + ")");
																		m_wrappedInterface.exportFileDialog(a_directoryTreeNode);
			                                               }));
		}


		/// <summary>
		/// Filename and node are forwarded unchanged.
		/// </summary>
		public void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:exportFile(" + a_strFilename + "," + a_directoryTreeNode.id + ")");
			                                                               m_wrappedInterface.exportFile(a_strFilename, a_directoryTreeNode);
			                                                           }));
		}


		/// <summary>
		/// Result captured in invoke and traced afterwards as "\treturn{null}" or "\treturn " plus
		/// its id.
		/// </summary>
		public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType)
		{
			ITV4DirectoryTreeNode ret = null;
			
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:createVirtualDirectory(" + a_ParentDirectoryTreeNode.id + "," + a_directoryType + ")");
			                                                               ret = m_wrappedInterface.createVirtualDirectory(a_ParentDirectoryTreeNode, a_directoryType);
			                                                           }));

			// The null branch is needed because the other branch reads ret.id.
			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret.id);
			
			return ret;
			
		}

		/// <summary>
		/// Same capture and trace pattern as createVirtualDirectory.
		/// </summary>
		public ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode)
		{
			ITV4TreeNode ret = null;
			
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:createVirtualSeparator(" + a_ParentDirectoryTreeNode.id + ")");
																		   ret = m_wrappedInterface.createVirtualSeparator(a_ParentDirectoryTreeNode);
			                                                           }));

			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret.id);

			return ret;
			
		}

		/// <summary>
		/// a_nDesiredParameterID defaults to 0 here and is always passed on explicitly, so the
		/// wrapped method's own default for it never applies; only name, parent id and flags are
		/// traced.
		/// </summary>
		public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0)																		
		{

			ITV4TreeNode ret = null;
			
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:createVirtualValueParameter(" + a_strName + "," + a_ParentTreeNode.id + "," + a_treeItemFlags + ",...)");
			                                                               ret = m_wrappedInterface.createVirtualValueParameter(a_strName, a_ParentTreeNode, a_treeItemFlags, a_strShortName, a_strComment, a_strEdit, a_strUnit, a_fMinValue, a_fMaxValue, a_fDefaultValue, a_strCommunicationID, a_nDesiredParameterID);
			                                                           }));

			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret.id);

			return ret;
		}

		/// <summary>
		/// a_bCommit is forwarded and traced; both node ids are read for the trace, so neither may
		/// be null.
		/// </summary>
		public ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_NewParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit)
		{
			ITV4TreeNode ret = null;
			
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:addVirtualTreeNode(" + a_NewParentTreeNode.id + "," + a_OriginalTreeNode.id + "," + a_directoryType + "," + a_bCommit + ")");
			                                                               ret = m_wrappedInterface.addVirtualTreeNode(a_NewParentTreeNode, a_OriginalTreeNode, a_directoryType, a_bCommit);
			                                                           }));

			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret.id);
			
			return ret;
		}

		/// <summary>
		/// The trace lists the parent id, the count of originals and the directory type, then after
		/// invoke a "\treturn" line and one "\t\t" line per returned node id.
		/// </summary>
		public IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType)
		{
			IList<ITV4TreeNode> ret = null;
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:addVirtualTreeNodesWithSubParameters(" + a_ParentDirectoryTreeNode.id + "," + a_OriginalTreeNodes.Count + "," + a_directoryType + ")");
														   	   ret = m_wrappedInterface.addVirtualTreeNodesWithSubParameters(a_ParentDirectoryTreeNode, a_OriginalTreeNodes, a_directoryType);
			                                               }));
			System.Diagnostics.Trace.WriteLine("\treturn");
			foreach (IBaseTreeNode node in ret)
			{
				System.Diagnostics.Trace.WriteLine("\t\t" + node.id);
			}
			
			return ret;
		}

		/// <summary>
		/// Forwarded through invoke; the node's id must be readable for the trace.
		/// </summary>
		public void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:deleteVirtualTreeNode(" + a_TreeNodeToDelete.id + ")");
			                                                   m_wrappedInterface.deleteVirtualTreeNode(a_TreeNodeToDelete);
			                                               }));
		}

		/// <summary>
		/// The insert position node is traced via ToString, not id, so a null position traces as an
		/// empty argument and is still forwarded.
		/// </summary>
		public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:reorderVirtualTreeNodes(" + a_VirtualTreeNodes.Count + "," + a_InsertAtVirtualTreeNode + ")");
															   m_wrappedInterface.reorderVirtualTreeNodes(a_VirtualTreeNodes, a_InsertAtVirtualTreeNode);
			                                               }));
		}

		/// <summary>
		/// The dataset itself is shown as "..." in the trace; only the directory type is printed.
		/// </summary>
		public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                                           {
			                                                               System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:saveVirtualTreeToDataset(...," + a_dirType + ")");
			                                                               m_wrappedInterface.saveVirtualTreeToDataset(a_dataset, a_dirType);
			                                                           }));
		}

		/// <summary>
		/// Mirrors saveVirtualTreeToDataset with the same trace layout.
		/// </summary>
		public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:loadVirtualTreeFromDataset(...," + a_dirType + ")");
															   m_wrappedInterface.loadVirtualTreeFromDataset(a_dataset, a_dirType);
			                                               }));
			
		}


		/// <summary>
		/// Source and operation are traced via ToString and the nodes only by count.
		/// </summary>
		public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:doDragNDrop(" + a_source + "," + a_nodes.Count + "," + a_operation + ")");
																			m_wrappedInterface.doDragNDrop(a_source, a_nodes, a_operation);
																		}));
		}

		/// <summary>
		/// Two fireEvents overloads forwarded separately; the parameterless one is not routed
		/// through the bool overload here.
		/// </summary>
		public void fireEvents()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:fireEvents()");
																			m_wrappedInterface.fireEvents();
																		}));
		}

		/// <summary>
		/// a_bForce is traced and forwarded unchanged.
		/// </summary>
		public void fireEvents(bool a_bForce)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:fireEvents(" + a_bForce + ")");
																			m_wrappedInterface.fireEvents(a_bForce);
																		}));
		}

		/// <summary>
		/// Suspend and resume are separate invoke calls; the wrapper's own forwarders are
		/// unaffected and keep passing on whatever the wrapped object raises.
		/// </summary>
		public void suspendEventSystem()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:suspendEventSystem()");
																			m_wrappedInterface.suspendEventSystem();
																		}));
		}

		/// <summary>
		/// Forwarded independently of suspendEventSystem; no nesting count is kept here.
		/// </summary>
		public void resumeEventSystem()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:resumeEventSystem()");
																			m_wrappedInterface.resumeEventSystem();
																		}));
		}

		/// <summary>
		/// Traced and forwarded with no arguments.
		/// </summary>
		public void invalidateAll()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
			                                               {
			                                                   System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:invalidateAll()");
			                                                   m_wrappedInterface.invalidateAll();
			                                               }));
		}

		/// <summary>
		/// The node's id is read for the trace; the built items are then visible through
		/// treeViewContextMenuItems, a direct read.
		/// </summary>
		public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:createTreeViewContextMenuItems(" + a_Node.id + "," + a_bOnline + ")");
																			m_wrappedInterface.createTreeViewContextMenuItems(a_Node, a_bOnline);
																		}));
		}

		/// <summary>
		/// Count&lt;CFlashInfo&gt;() enumerates the sequence once for the trace, and the wrapped
		/// call receives the same enumerable and enumerates it again.
		/// </summary>
		public void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:flashTreeNodes(" + a_ItemsToFlash.Count<CFlashInfo>()  + "," + a_callerGUID + ")");
																			m_wrappedInterface.flashTreeNodes(a_ItemsToFlash, a_callerGUID);
																		}));
		}

		/// <summary>
		/// Only the number of names is traced; the list is forwarded unchanged.
		/// </summary>
		public void flashGUIElements(IList<string> a_GUIElementsToFlash)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:flashGUIElements(" + a_GUIElementsToFlash.Count + ")");
																			m_wrappedInterface.flashGUIElements(a_GUIElementsToFlash);
																		}));
		}

		/// <summary>
		/// Returned as object; its ToString is traced after invoke, or "{null}" when nothing came
		/// back.
		/// </summary>
		public object getGUIElementRect(string a_strGUIElementName)
		{
			object ret = null;
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:getGUIElementRect(" + a_strGUIElementName + ")");
																			ret = m_wrappedInterface.getGUIElementRect(a_strGUIElementName);	
																		}));
			
			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret);

			return ret;
		}

		/// <summary>
		/// Same pattern as getGUIElementRect, keyed by tree node instead of element name.
		/// </summary>
		public object getTreeNodeRect(IBaseTreeNode a_treeNode)
		{
			object ret = null;
			
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:getTreeNodeRect(" + a_treeNode.id + ")");
																			ret = m_wrappedInterface.getTreeNodeRect(a_treeNode);
																		}));
			
			if (ret == null)
				System.Diagnostics.Trace.WriteLine("\treturn{null}");
			else
				System.Diagnostics.Trace.WriteLine("\treturn " + ret);


			return ret;
		}

		/// <summary>
		/// Caller-driven counterpart of the resetLayoutEvent forwarder, marshalled like every other
		/// call.
		/// </summary>
		public void resetLayout()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:resetLayout()");
																			m_wrappedInterface.resetLayout();
																		}));
		}

		/// <summary>
		/// a_ExecuteCallback is forwarded as is; unlike asyncCommunicationDelegate callbacks, this
		/// class does not wrap it to route its later execution through invokeObject.
		/// </summary>
		public void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:registerCommand(" + a_strCommandName + "," + a_ExecuteCallback + ")");
																			m_wrappedInterface.registerCommand(a_strCommandName, a_ExecuteCallback);
																		}));
		}

		/// <summary>
		/// Arguments are forwarded but not traced, only the command name.
		/// </summary>
		public void executeCommand(string a_strCommandName, params Object[] a_args)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:executeCommand(" + a_strCommandName + ",...)");
																			m_wrappedInterface.executeCommand(a_strCommandName, a_args);
																		}));
		}
	
		/// <summary>
		/// The node's id is read for the trace before the wrapped call.
		/// </summary>
		public void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:ensureVisibilityOfTreeNode(" + a_treeNode.id + ")");
																			m_wrappedInterface.ensureVisibilityOfTreeNode(a_treeNode);
																		}));
		}

		/// <summary>
		/// Same null requirement as ensureVisibilityOfTreeNode.
		/// </summary>
		public void focusTreeNode(IBaseTreeNode a_treeNode)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:focusTreeNode(" + a_treeNode.id + ")");
																			m_wrappedInterface.focusTreeNode(a_treeNode);
																		}));
		}

		/// <summary>
		/// Inbound call forwarded through invoke; sender and args are traced via ToString.
		/// </summary>
		public void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args)
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:onContextMenuPopup(" + a_sender + "," + a_args + ")");
																			m_wrappedInterface.onContextMenuPopup(a_sender, a_args);
																		}));
		}

		/// <summary>
		/// Result captured in invoke; a null result traces as "\treturn " with nothing after it,
		/// since concatenation turns null into an empty string.
		/// </summary>
		public CTV4VersionInfo getVersionInfo()
		{
			CTV4VersionInfo retVer = null;
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:getVersionInfo()");
																			retVer = m_wrappedInterface.getVersionInfo();																					
																		}));
			System.Diagnostics.Trace.WriteLine("\treturn " + retVer);
			
			return retVer;
		}
		
		/// <summary>
		/// isGoBackPossible is read directly, so callers checking it first still reach goBack
		/// through a separate invoke.
		/// </summary>
		public void goBack()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:goBack()");
																			m_wrappedInterface.goBack();
																		}));
		}
		/// <summary>
		/// Forwarded under the same spelling the wrapped interface uses.
		/// </summary>
		public void goForeward()
		{
			m_wrappedInterface.invokeObject.invoke(new MethodInvoker(delegate()
																		{
																			System.Diagnostics.Trace.WriteLine("IApplicationRemoteControl:goForeward()");
																			m_wrappedInterface.goForeward();
																		}));
		}

#endregion
	}
}
