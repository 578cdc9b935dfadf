using System;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.ZALSATIA.Manager.Doctools
{
    /// <summary>
    /// This class handles all the WorkFolder functionalities within the application
    /// </summary>
    public class WorkFolderManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WorkFolderManager()
        {

        }

        /// <summary>
        /// this method will send folderItemId and return the CourierJobId within the application
        /// </summary>
        /// <param name="folderItemId"></param>
        /// <param name="coreDataItem"></param>
        /// <returns></returns>
        public string GetCourierJobId(string folderItemId, string coreDataItem)
        {
            try
            {
                var request = new WorkFolderItemRequest();
                var WorkFolderServiceClient = new WorkFolderServiceClient();
                // The request is marked with the same client name as the other services.
                request.ClientUsed = "VSTO Client";
                request.FolderItemId = folderItemId;
                request.CoreDataItem = coreDataItem;
                return WorkFolderServiceClient.GetCourierJobId(request);
            }
            catch (Exception ex)
            {
                // Any failure is logged and gives an empty string, so callers cannot tell a failed
                // lookup from an empty id.
                AddInTrace.WriteException(ex);
                return String.Empty;
            }
        }
    }
}
