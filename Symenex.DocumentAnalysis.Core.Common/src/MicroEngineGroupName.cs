using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
	/// <summary>
	/// Microengine group
	/// </summary>
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class MicroEngineGroupName
	{
		/// <summary>
		///  Initializes a new instance of the <see cref="MicroEngineGroupName"/> class.
		/// </summary>
		/// <param name="group">Indicates the Micro-Group</param>
		/// <param name="groupNameId">Indicates the group's string resource name indicator, such as "PatternMatch"</param>
		/// <param name="groupId">Indicates the group's unique numeric identifier.</param>
		/// <param name="wdColor">The color used for this group when highlighted in a Word document</param>
		public MicroEngineGroupName(string abrGroupName, string engineName, EGroupName group, string groupNameId,
			int groupId, string wdColor, EGroup processingGroup = EGroup.None)
		{
			AbrGroupName = abrGroupName;
			Group = group;
			GroupNameId = groupNameId;
			WdColor = wdColor;
			ProcessingGroup = processingGroup;
			// Stored zero-padded to three digits, so 7 becomes "007"; values of 1000 or more keep
			// all their digits and are not truncated.
			GroupId = groupId.ToString().PadLeft(3, '0');
			EngineName = engineName;
		}

		/// <summary>
		/// Indicates the Micro-Group
		/// </summary>
		[DataMember]
		public EGroupName Group { get; private set; }

		/// <summary>
		/// Gets or sets the user-friendly group name.  Depending on how the microengine result is constructed, this may or may not be filled
		/// in when the microengine result is returned.
		/// </summary>
		[DataMember]
		public string GroupName { get; set; }

		/// <summary>
		/// Indicates the group's string resource name indicator, such as "PatternMatch"
		/// </summary>
		[DataMember]
		public string GroupNameId { get; set; }

		/// <summary>
		/// The color used for this group when highlighted in a Word document
		/// </summary>
		public string WdColor { get; private set; }

		/// <summary>
		/// Gets or sets the group to which this group name belongs.
		/// </summary>
		public EGroup ProcessingGroup { get; set; }

		/// <summary>
		/// Indicates the group's unique numeric identifier.
		/// </summary>
		[DataMember]
		public string GroupId { get; private set; }

		/// <summary>
		/// Engine name
		/// </summary>
		[DataMember]
		public string EngineName { get; set; }

		/// <summary>
		/// Abreviated group name.
		/// </summary>
		[DataMember]
		public string AbrGroupName { get; private set; }

		/// <summary>
		/// Round-trips GroupId through int.Parse, which drops the padding and re-applies it in the
		/// constructor. GroupName is not passed to the constructor, so the copy has a null
		/// GroupName.
		/// </summary>
		public MicroEngineGroupName GetCopy()
		{
			// int.Parse throws if GroupId is not numeric; that can only happen if a deserialized
			// GroupId was not produced by the constructor.
			return new MicroEngineGroupName(AbrGroupName, EngineName, Group, GroupNameId, int.Parse(GroupId), WdColor, ProcessingGroup);
		}
	}
}
