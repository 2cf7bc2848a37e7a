/*
 * Abstract source of paged controls: subclasses give a count and the control at each index, and
 * NotifyChanged raises Changed so listeners rebuild.
 */
using System;
using System.Windows.Forms;
namespace Dialogs
{
	// DataSourceBase
	///////////////////////////////////////////////////////////////////
	//
	//	Represents the source of the controls shown in the PageNavigator
	//
	internal abstract class DataSourceBase
	{
		public event Action<DataSourceBase> Changed;

		public abstract int GetCount();

		public abstract Control GetItem(int index);

		public void NotifyChanged()
		{
			this.RaiseChanged();
		}

		protected virtual void RaiseChanged()
		{
			// Reading the delegate once keeps the null check and the call on the same subscriber
			// list.
			Action<DataSourceBase> action = this.Changed;
			if (action != null)
			{
				action(this);
			}
			GC.Collect();
		}
	}
}
