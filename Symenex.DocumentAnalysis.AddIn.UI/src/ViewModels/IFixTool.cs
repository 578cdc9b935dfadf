/*
 * A tool that runs a fix asynchronously and returns a bool.
 */
using System.Threading.Tasks;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public interface IFixTool
    {
        Task<bool> Fix();
    }
}
