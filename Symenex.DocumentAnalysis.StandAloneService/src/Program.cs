/*
 * Entry point that hands one AnalysisEngineService instance to the Windows service control
 * manager.
 */
using System.ServiceProcess;

namespace Symenex.DocumentAnalysis.StandAloneService
{
    static class Program
    {

        static void Main()
        {
            ServiceBase.Run
            (
                new AnalysisEngineService()
            );
        }
    }
}
