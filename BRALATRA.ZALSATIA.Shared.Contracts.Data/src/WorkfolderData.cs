using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
	/// <summary>
	/// Workfolder data structure
	/// </summary>
	[DataContract(Name = "WorkFolderData", Namespace = "")]
	public class WorkFolderData
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets title of folder
		/// </summary>
		[DataMember(Name = "FolderTitle", Order = 2)]
		public string FolderTitle { get; set; }

		/// <summary>
		/// Gets or sets path of folder
		/// </summary>
		[DataMember(Name = "FolderPath", Order = 3)]
		public string FolderPath { get; set; }

		/// <summary>
		/// Gets or sets parent path of the folder
		/// </summary>
		[DataMember(Name = "ParentFolderPath", Order = 4)]
		public string ParentFolderPath { get; set; }

		/// <summary>
		/// Gets or sets is folder owner flag
		/// </summary>
		[DataMember(Name = "IsOwner", Order = 5)]
		public bool IsOwner { get; set; }

		/// <summary>
		/// Gets or sets folder permission
		/// </summary>
		[DataMember(Name = "PermissionList", Order = 6)]
		public List<string> PermissionList { get; set; }


	}

	/// <summary>
	/// Workfolder Item data structure
	/// </summary>
	[DataContract(Name = "WorkFolderItemData", Namespace = "")]
	public class WorkFolderItemData : System.IEquatable<WorkFolderItemData>
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets title of folder
		/// </summary>
		[DataMember(Name = "FolderTitle", Order = 2)]
		public string FolderTitle { get; set; }

		/// <summary>
		/// Gets or sets last modified date
		/// </summary>
		[DataMember(Name = "ModifiedDate", Order = 3)]
		public string ModifiedDate { get; set; }

		/// <summary>
		/// Gets or sets item type
		/// </summary>
		[DataMember(Name = "ItemType", Order = 4)]
		public string ItemType { get; set; }

		/// <summary>
		/// Gets or sets matter name
		/// </summary>
		[DataMember(Name = "Matter", Order = 5)]
		public string Matter { get; set; }

		/// <summary>
		/// Gets or sets parent folder path of current folder/item
		/// </summary>
		[DataMember(Name = "ParentFolderPath", Order = 6)]
		public string ParentFolderPath { get; set; }

		/// <summary>
		/// Gets or sets core data item
		/// </summary>
		[DataMember(Name = "CoreDataItem", Order = 7)]
		public string CoreDataItem { get; set; }

		/// <summary>
		/// Gets or sets the shared flag of item
		/// </summary>
		[DataMember(Name = "IsShared", Order = 8)]
		public bool IsShared { get; set; }

		/// <summary>
		/// Gets or sets the owner flag of item
		/// </summary>
		[DataMember(Name = "IsOwner", Order = 9)]
		public bool IsOwner { get; set; }

		/// <summary>
		/// Gets or sets folder permission
		/// </summary>
		[DataMember(Name = "PermissionList", Order = 10)]
		public List<string> PermissionList { get; set; }


		/// <summary>
		/// Equal check
		/// </summary>
		/// <param name="input">inputer</param>
		/// <returns>equal result</returns>
		public bool Equals(WorkFolderItemData input)
		{
			// A null argument is never equal. This also keeps the comparison below from reading
			// FolderId on a null reference.
			if (input == null)
			{
				// Return false rather than throw, so lists that contain null entries can still be
				// searched.
				return false;
			}

			// Equality depends on FolderId alone; title, path, flags and permissions are ignored.
			// The comparison ignores case under the invariant culture, so "ab12" equals "AB12".
			// Two items whose FolderId is null also compare as equal. List Contains and IndexOf
			// use this method through IEquatable.
			return string.Compare(this.FolderId, input.FolderId, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
		}
	}

	/// <summary>
	/// Workfolder Metadata data structure
	/// </summary>
	[DataContract(Name = "WorkFolderMetaData", Namespace = "")]
	public class WorkFolderMetaData
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets etag of folder
		/// </summary>
		[DataMember(Name = "ETAG", Order = 2)]
		public string ETAG { get; set; }
	}

	/// <summary>
	/// Clause Bank Folder data structure
	/// </summary>
	[DataContract(Name = "ClauseBankFolderData", Namespace = "")]
	public class ClauseBankFolderData
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets title of folder
		/// </summary>
		[DataMember(Name = "FolderTitle", Order = 2)]
		public string FolderTitle { get; set; }

		/// <summary>
		/// Gets or sets path of folder
		/// </summary>
		[DataMember(Name = "FolderPath", Order = 3)]
		public string FolderPath { get; set; }

		/// <summary>
		/// Gets or sets parent path of the folder
		/// </summary>
		[DataMember(Name = "ParentFolderPath", Order = 4)]
		public string ParentFolderPath { get; set; }

		/// <summary>
		/// Gets or sets is folder owner flag
		/// </summary>
		[DataMember(Name = "IsOwner", Order = 5)]
		public bool IsOwner { get; set; }

		/// <summary>
		/// Gets or sets folder permission
		/// </summary>
		[DataMember(Name = "PermissionList", Order = 6)]
		public List<string> PermissionList { get; set; }


	}

	/// <summary>
	/// Clause Bank item data structure
	/// </summary>
	[DataContract(Name = "ClauseBankFolderItemData", Namespace = "")]
	public class ClauseBankFolderItemData : System.IEquatable<ClauseBankFolderItemData>
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets title of folder
		/// </summary>
		[DataMember(Name = "FolderTitle", Order = 2)]
		public string FolderTitle { get; set; }

		/// <summary>
		/// Gets or sets last modified date
		/// </summary>
		[DataMember(Name = "ModifiedDate", Order = 3)]
		public string ModifiedDate { get; set; }

		/// <summary>
		/// Gets or sets item type
		/// </summary>
		[DataMember(Name = "ItemType", Order = 4)]
		public string ItemType { get; set; }

		/// <summary>
		/// Gets or sets matter name
		/// </summary>
		[DataMember(Name = "Matter", Order = 5)]
		public string Matter { get; set; }

		/// <summary>
		/// Gets or sets parent folder path of current folder/item
		/// </summary>
		[DataMember(Name = "ParentFolderPath", Order = 6)]
		public string ParentFolderPath { get; set; }

		/// <summary>
		/// Gets or sets core data item
		/// </summary>
		[DataMember(Name = "CoreDataItem", Order = 7)]
		public string CoreDataItem { get; set; }

		/// <summary>
		/// Gets or sets the shared flag of item
		/// </summary>
		[DataMember(Name = "IsShared", Order = 8)]
		public bool IsShared { get; set; }

		/// <summary>
		/// Gets or sets the owner flag of item
		/// </summary>
		[DataMember(Name = "IsOwner", Order = 9)]
		public bool IsOwner { get; set; }

		/// <summary>
		/// Gets or sets folder permission
		/// </summary>
		[DataMember(Name = "PermissionList", Order = 10)]
		public List<string> PermissionList { get; set; }


		/// <summary>
		/// Equal check
		/// </summary>
		/// <param name="input">inputer</param>
		/// <returns>equal result</returns>
		public bool Equals(ClauseBankFolderItemData input)
		{
			// A null argument is never equal, and the FolderId access below is only reached with a
			// non-null item.
			if (input == null)
			{
				// Return false rather than throw, matching WorkFolderItemData.Equals.
				return false;
			}

			// Only FolderId decides equality, compared case-insensitively under the invariant
			// culture. For example, "x1" matches "X1", and two null ids are equal. Every other
			// member is ignored.
			return string.Compare(this.FolderId, input.FolderId, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
		}
	}

	/// <summary>
	/// Clause Bank Metadata data structure
	/// </summary>
	[DataContract(Name = "ClauseBankMetaData", Namespace = "")]
	public class ClauseBankMetaData
	{
		/// <summary>
		/// Gets or sets id of folder
		/// </summary>
		[DataMember(Name = "FolderId", Order = 1)]
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets etag of folder
		/// </summary>
		[DataMember(Name = "ETAG", Order = 2)]
		public string ETAG { get; set; }
	}

	/// <summary>
	/// Workflow utility Workfolder data structure
	/// </summary>
	[DataContract(Name = "WorkFolderDeliveryRequest", Namespace = "")]
	public class WorkFolderDeliveryRequest
	{

	}
}
