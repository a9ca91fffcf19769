/*
 * Groups Block entries under one block-type string, serializing the list as Block elements and the
 * type as an XML attribute.
 */
using System.Xml;
using System.Xml.Serialization;
namespace ZALVAREN.EddDtmSuite.Runtime.Variables
{
	public class BlockGroup
	{
		[ XmlArrayItem(typeof(Block)) ]
		public BlockList Blocks;

		private string blockType;

		public BlockGroup()
		{
			Blocks = new BlockList();
			// XmlSerializer needs this parameterless constructor; it starts the type empty, not
			// null.
			blockType = "";
		}

		public BlockGroup(string blockType)
		{
			Blocks = new BlockList();
			this.blockType = blockType;
		}

		/// <summary>
		/// the Block's type
		/// </summary>
		[ XmlAttribute() ]
		public string BlockType
		{
			get
			{
				return blockType;
			}
			set
			{
				blockType = value;
			}
		}
	}
}
