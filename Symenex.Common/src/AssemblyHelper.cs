/*
 * Reports assembly version strings: the parameterless overload gives the version of the assembly
 * holding this helper, and the other gives the version of the assembly that defines the given
 * type.
 */
using System;

namespace Symenex.Common {

  public class AssemblyHelper {

    //-----------------------------------------------------------------------------------------------

    public static string Version() {
      return Version(typeof(AssemblyHelper));
    }

    public static string Version(Type type) {
      return type.Assembly.GetName().Version.ToString();
    }

    //-----------------------------------------------------------------------------------------------

  }

}
