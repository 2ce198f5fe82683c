/*
 * Groups four BorderEdge objects into one border with its own Changing and Changed events. The
 * constructor subscribes to every edge. The handlers re-raise each edge event from the Border,
 * passing the same argument object on. So a Border listener that sets Cancel also stops the edge
 * change. CopyFrom copies edge values field by field and raises no event.
 */
using System;
using System.ComponentModel;

namespace Brinotro.DocumentModel
{
	public class Border
	{
		private BorderEdge _left = new BorderEdge();
		private BorderEdge _right = new BorderEdge();
		private BorderEdge _top = new BorderEdge();
		private BorderEdge _bottom = new BorderEdge();

		public Border()
		{
			_bottom.Changed += new EventHandler(Edge_Changed);
			_top.Changed += new EventHandler(Edge_Changed);
			_left.Changed += new EventHandler(Edge_Changed);
			_right.Changed += new EventHandler(Edge_Changed);
			_bottom.Changing += new CancelEventHandler(Edge_Changing);
			_top.Changing += new CancelEventHandler(Edge_Changing);
			_left.Changing += new CancelEventHandler(Edge_Changing);
			_right.Changing += new CancelEventHandler(Edge_Changing);
		}
		private void Edge_Changing(object sender, CancelEventArgs e)
		{
			OnChanging(e);
		}
		private void Edge_Changed(object sender, EventArgs e)
		{
			OnChanged(e);
		}

		public event CancelEventHandler Changing;
		public event EventHandler Changed;
		public void OnChanged(EventArgs e)
		{
			if(Changed != null)
			{
				Changed(this, e);
			}
		}
		public void OnChanging(CancelEventArgs e)
		{
			if(Changing != null)
			{
				Changing(this,e);
			}
		}
		/// <summary>
		/// True only if all four edges have style None. Colour and width are ignored, so an edge 2
		/// wide with style None still counts as empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return _left.Style == BorderEdgeStyle.None 
							 && _right.Style == BorderEdgeStyle.None 
							 && _top.Style == BorderEdgeStyle.None
							 && _bottom.Style == BorderEdgeStyle.None;
			}
		}
		public BorderEdge Left
		{
			get
			{
				return _left;
			}
		}
		public BorderEdge Right
		{
			get
			{
				return _right;
			}
		}
		public BorderEdge Top
		{
			get
			{
				return _top;
			}
		}
		public BorderEdge Bottom
		{
			get
			{
				return _bottom;
			}
		}
		/// <summary>
		/// A null border throws at the first edge, before any edge is copied.
		/// </summary>
		public void CopyFrom(Border border)
		{
			_left.CopyFrom(border.Left);
			_right.CopyFrom(border.Right);
			_top.CopyFrom(border.Top);
			_bottom.CopyFrom(border.Bottom);
		}
	} 
}
