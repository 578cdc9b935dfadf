using System;

namespace Minerex.ClientFunctionality {
	/// <summary>
	/// This delegate would be notified whenever an update occurred in TOA
	/// </summary>
	/// <param name="sender">sender of the event</param>
	/// <param name="e">event arguments</param>
	public delegate void TOAListUpdate (object sender, EventArgs e);
}
