/*
 * Holds one edge's colour, width and style. Every setter first raises Changing, stores the value
 * only if no handler set Cancel, then raises Changed. Setters do not compare with the old value,
 * so assigning the same value still raises both events.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Brinotro.DocumentModel
{
	public class BorderEdge
	{
		private Color _color = Color.Empty;
		private float _width = 0.5f;
		private BorderEdgeStyle _edgeStyle;

		public event CancelEventHandler Changing;
		public event EventHandler Changed;
		public void OnChanged(EventArgs e)
		{
			if(Changed != null)
			{
				Changed(this, e);
			}
		}
		protected void InvokeChanged()
		{
			OnChanged(EventArgs.Empty);
		}
		public void OnChanging(CancelEventArgs e)
		{
			if(Changing != null)
			{
				Changing(this,e);
			}
		}
		/// <summary>
		/// A new CancelEventArgs starts with Cancel false, so with no handler attached this returns
		/// true and the setter goes ahead.
		/// </summary>
		protected bool InvokeChanging()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnChanging(e);
			return !e.Cancel;
		}


		public Color	Color
		{
			get
			{
				return _color;
			}
			set
			{
				if(InvokeChanging())
				{
					_color = value;
					InvokeChanged();
				}
			}
		}

		public float	Width
		{
			get
			{
				return _width;
			}
			set
			{
				if(InvokeChanging())
				{
					_width = value;
					InvokeChanged();
				}
			}
		} 

		public BorderEdgeStyle Style
		{
			get
			{
				return _edgeStyle;
			}
			set
			{
				if(InvokeChanging())
				{
					_edgeStyle = value;
					InvokeChanged();
				}
			}
		}
		/// <summary>
		/// Assigns the fields directly, so neither Changing nor Changed fires and no handler can
		/// veto the copy.
		/// </summary>
		public void CopyFrom(BorderEdge borderEdge)
		{
			_color = borderEdge._color;
			_width = borderEdge._width;
			_edgeStyle = borderEdge._edgeStyle;
		}
	}
}
