/*
 * Describes device transactions for XML serialization. Each transaction carries an absolute
 * address index, an optional sub-index, a version and a HART command, block type or communication
 * type. The constructors turn a relative block index or a HART command number into the absolute
 * index by adding a base address. DataLength adds up the byte sizes of the parameters in the
 * inherited Content. Transactions holds the list that is serialized and finds an entry by name
 * with a linear search.
 */
namespace ZALVAREN.Comtest
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    public class Vvo3Transaction : Transaction
    {
        /// <summary>
        /// Absolute address. For a HART transaction it is the command number plus the base address.
        /// </summary>
        private int index;
        /// <summary>
        /// Zero means the whole transaction. A value n greater than zero selects only Content[n -
        /// 1] when DataLength is computed.
        /// </summary>
        private int subIndex;

        private int version;

        private string hartCommand;

        private string blockType;

        private string commType;

        public Vvo3Transaction()
        {
            // XmlSerializer needs this parameterless constructor to build instances when reading.
            // Version is left at 0.
            this.index = 0;
            this.subIndex = 0;

            this.hartCommand = "";
            this.blockType = "";
            this.commType = "";
        }

        public Vvo3Transaction(int index, XmlElement structure, string strVersion, XmlNode enumList)
            : base(structure, null, strVersion, enumList)
        {
            this.index = index;
            // int.Parse throws FormatException if the version text is not an integer.
            this.version = int.Parse(strVersion);
        }

        public Vvo3Transaction(string hartCommand, int baseVVO3AddressForHartCommands, XmlElement structure, XmlElement structureUploadRequest, string strVersion, XmlNode enumList)
            : base(structure, structureUploadRequest, strVersion, enumList)
        {
            int intHartCommand = int.Parse(hartCommand);

            // Example: hartCommand "3" with base address 1000 gives an index of 1003.
            this.index = intHartCommand + baseVVO3AddressForHartCommands;

            this.hartCommand = hartCommand;

            this.version = int.Parse(strVersion);

            // Only this constructor sets the HART communication type. The block constructor takes
            // commType from its caller.
            this.commType = "HART";
        }

        public Vvo3Transaction(string commType, string blockType, int relIndex, int baseVVO3AddressForThisBlock, XmlElement structure, string strVersion, XmlNode enumList)
            : base(structure, null, strVersion, enumList)
        {
            // Example: relIndex 5 in a block whose base address is 200 gives an index of 205.
            this.index = relIndex + baseVVO3AddressForThisBlock;

            this.blockType = blockType;

            this.version = int.Parse(strVersion);

            this.commType = commType;
        }

        [XmlAttribute()]
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        [XmlAttribute()]
        public string HartCommand
        {
            get
            {
                return this.hartCommand;
            }
            set
            {
                this.hartCommand = value;
            }
        }

        [XmlAttribute()]
        public int SubIndex
        {
            get
            {
                return this.subIndex;
            }
            set
            {
                this.subIndex = value;
            }
        }

        [XmlAttribute()]
        public int Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Byte length of the addressed data. It adds 1 for 8-bit types, 2 for 16-bit types, 4 for
        /// 32-bit and float types, and a string's own Length for VCHAR. Data types not in the
        /// switch add nothing.
        /// </summary>
        public int DataLength
        {
            get
            {
                int dataLength = 0;

                int beginOfForLoop;
                int endOfForLoop;

                if (SubIndex == 0)
                {
                    // If SubIndex is equal to zero, sum up all parameters.
                    beginOfForLoop = 0;
                    // If Content is empty, the end bound is -1, so the loop does not run and the
                    // length is 0.
                    endOfForLoop = Content.Length - 1;
                }
                else
                {
                    // Just calculate the data length for the parameter that is addressed
                    // by the sub-index.
                    beginOfForLoop = SubIndex - 1;
                    // Begin and end are equal, so the loop runs once. A SubIndex greater than
                    // Content.Length makes Content[i] throw.
                    endOfForLoop = SubIndex - 1;
                }

                for (int i = beginOfForLoop; i <= endOfForLoop; i++)
                {
                    switch (Content[i].DataType)
                    {
                        case Transaction.VVODataTypes.VS8:
                        case Transaction.VVODataTypes.VU8:
                            dataLength += 1;
                            break;
                        case Transaction.VVODataTypes.VS16:
                        case Transaction.VVODataTypes.VU16:
                            dataLength += 2;
                            break;
                        case Transaction.VVODataTypes.VS32:
                        case Transaction.VVODataTypes.VU32:
                        case Transaction.VVODataTypes.VFLT32:
                            dataLength += 4;
                            break;
                        case Transaction.VVODataTypes.VCHAR:
                            // A VCHAR entry is expected to be a TransactionContentString, which
                            // carries the string length.
                            TransactionContentString content = Content[i] as TransactionContentString;
                            dataLength += content.Length;
                            break;
                    }
                }

                return dataLength;
            }
        }
    }

    /// <summary>
    /// Class for serialized Transaction type lists.
    /// </summary>
    public class Transactions
    {
        /// <summary>
        /// Both item types are listed so that the serializer can write and read derived
        /// Vvo3Transaction entries in the base-typed list.
        /// </summary>
        [XmlArrayItem(typeof(Transaction))]
        [XmlArrayItem(typeof(Vvo3Transaction))]
        public List<Transaction> Items;

        /// <summary> Constructor of class. </summary>
        public Transactions()
        {
            Items = new List<Transaction>();
        }

        /// <summary>
        /// Get trasaction by name.
        /// </summary>
        /// <param name="name">Name of the transaction</param>
        public Transaction Item(string name)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Returns the first entry whose name matches, so later duplicates are never found.
                // Returns null if nothing matches.
                if (Items[i].Name == name)
                    return Items[i];
            }
            return null;
        }
    }
}
