using Telbeno.Zalsatia.Common;
using Microsoft.Office.Core;
using System;

namespace Telbeno.Zalsatia.Ribbon
{
    public partial class WordRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
    }
}
