using System;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// UpdateStatusDelegate
    /// </summary>
    [global::System.CLSCompliant(false)]
    public delegate void UpdateStatusDelegate(object sender, Common.SignInStatusEventArgs e);
}
