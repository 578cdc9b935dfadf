using System;

namespace Minerex.ClientFunctionality {
	/// <summary>
	/// This delegate would be notified whenever an update occurred in the cite list
	/// </summary>
	/// <param name="sender">sender of the event</param>
	/// <param name="e">event arguments</param>
	public delegate void CiteListUpdate (object sender, EventArgs e);
}
