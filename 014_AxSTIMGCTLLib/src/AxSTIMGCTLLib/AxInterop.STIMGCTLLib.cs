/*
 * Receives event callbacks from the STIMGCTLLib COM control and forwards them to an AxSTImgCtl
 * wrapper. Each callback copies its arguments into a matching event object and calls the parent's
 * raise method, naming the parent rather than the sink as sender. The delegates at the end give
 * handlers their signatures.
 */
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Windows.Forms;



namespace AxSTIMGCTLLib {
	/// <summary>
	/// ClassInterfaceType.None exposes the class to COM only through the interfaces it implements,
	/// here the event interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class AxSTImgCtlEventMulticaster : STIMGCTLLib._DSTImgCtlEvents {
		/// <summary>
		/// Set once by the constructor; every callback dereferences it, so a null parent makes each
		/// one throw.
		/// </summary>
		private AxSTImgCtl parent;
		public AxSTImgCtlEventMulticaster(AxSTImgCtl parent) {
			this.parent = parent;
		}

		public virtual void MarkEnd(int xPos1,int yPos1,int xPos2,int yPos2)
		{
			_DSTImgCtlEvents_MarkEndEvent e = new _DSTImgCtlEvents_MarkEndEvent(xPos1,yPos1,xPos2,yPos2);
			// Passing parent as sender lets handlers see the wrapper control, not this sink.
			parent.RaiseOnMarkEnd(parent, e);
		}

		public virtual void UpdatePage(short nPage)
		{
			_DSTImgCtlEvents_UpdatePageEvent e = new _DSTImgCtlEvents_UpdatePageEvent(nPage);
			parent.RaiseOnUpdatePage(parent, e);
		}

		/// <summary>
		/// nPos comes first, ahead of the four coordinates, in both the callback and the event
		/// object.
		/// </summary>
		public virtual void MarkChange(short nPos,int xPos1,int yPos1,int xPos2,int yPos2)
		{
			_DSTImgCtlEvents_MarkChangeEvent e = new _DSTImgCtlEvents_MarkChangeEvent(nPos,xPos1,yPos1,xPos2,yPos2);
			parent.RaiseOnMarkChange(parent, e);
		}

		public virtual void FormFieldClicked(int nType,int nIndex,int nSubIndex)
		{
			_DSTImgCtlEvents_FormFieldClickedEvent e = new _DSTImgCtlEvents_FormFieldClickedEvent(nType,nIndex,nSubIndex);
			parent.RaiseOnFormFieldClicked(parent, e);
		}

		public virtual void FormFieldTouched(int nType,int nIndex,int nSubIndex)
		{
			_DSTImgCtlEvents_FormFieldTouchedEvent e = new _DSTImgCtlEvents_FormFieldTouchedEvent(nType,nIndex,nSubIndex);
			parent.RaiseOnFormFieldTouched(parent, e);
		}

	}
	public delegate void _DSTImgCtlEvents_FormFieldClickedEventHandler(object sender, _DSTImgCtlEvents_FormFieldClickedEvent e);
	public delegate void _DSTImgCtlEvents_FormFieldTouchedEventHandler(object sender, _DSTImgCtlEvents_FormFieldTouchedEvent e);
	public delegate void _DSTImgCtlEvents_MarkChangeEventHandler(object sender, _DSTImgCtlEvents_MarkChangeEvent e);
	public delegate void _DSTImgCtlEvents_MarkEndEventHandler(object sender, _DSTImgCtlEvents_MarkEndEvent e);
	public delegate void _DSTImgCtlEvents_UpdatePageEventHandler(object sender, _DSTImgCtlEvents_UpdatePageEvent e);

}
