/*
 * Event data for a data change: the binding it concerns and a message.
 */
using System;

namespace DataControls
{
	public class fcDataChangedArgs : EventArgs
	{
		public fcBinding binding;
		public string message;
	}
}
