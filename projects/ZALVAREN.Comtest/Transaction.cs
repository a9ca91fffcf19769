/*
 * Describes one transaction's data layout, read from XML definitions, as an ordered array of typed
 * fields for the normal content and an optional upload-request array. Each field is a
 * TransactionContent whose VVODataTypes value fixes its byte size. AddRequestData appends a
 * field's value to an outgoing byte array. ReadResponseData decodes a field from a received buffer
 * and advances a shared index, so fields can be read one after another. ParseContent turns user or
 * XML text into the boxed native type that AddRequestData later unboxes. Parse and lookup failures
 * during construction are reported through LastError, except ParseContent exceptions, which
 * propagate to the caller.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Forms;

using UnsafeOperations;


namespace ZALVAREN.Comtest
{
		[Serializable]
		public class Transaction
		{
				public enum VVODataTypes
				{
						VS8 = 0, VU8, VS16, VU16, VS32, VU32, VFLT32, VCHAR, BYTEARRAY
				}
				#region fields
				private string name;
				private string protocol;
				private string lastError;
				/// <summary>
				/// The XmlArrayItem attributes let XmlSerializer write and read the string, array
				/// and enum subclasses inside Content as well as the base type.
				/// </summary>
				[XmlArrayItem (typeof(TransactionContentString)),
				XmlArrayItemAttribute (typeof(TransactionContent)),
				XmlArrayItemAttribute (typeof(TransactionContentArray)),
				XmlArrayItemAttribute (typeof(TransactionContentEnum))]
			public TransactionContent[] Content;
				public TransactionContent[] ContentUploadRequest;
				#endregion
				#region constructors
				public Transaction ()
				{
						lastError = "";
						name = "";
						protocol = "";
						Content = new TransactionContent[0];
						ContentUploadRequest = new TransactionContent[0];
				}
				#endregion

				/// <summary>
				/// Build errors from unknown element names or missing enum definitions end
				/// construction early and leave a message in LastError, so callers must check it.
				/// Slots of Content not reached by then stay null.
				/// </summary>
				public Transaction (XmlElement structure, XmlElement structureUploadRequest, string strVersion,
                        XmlNode enumList)
				{
						string 	filter;
						
						if (strVersion == "0")
								filter = "Elements/*";
						else {
								filter = "Elements[@Version=\"1\"";
								for (int i = 2; i <= int.Parse (strVersion); i++)
										filter += " or @Version=\"" + i.ToString () + "\"";
								filter += "]/*";
						}
						
						lastError = "";
						
						// The array is sized from the full node count up front and filled in
						// document order through iContentIndex.
						Content = new TransactionContent[structure.SelectNodes (filter).Count];
						int iContentIndex = 0;
						
						foreach (XmlNode ChildNode in structure.SelectNodes(filter))
						{
								switch(ChildNode.Name)
								{
								case "Element": //standardelement
									{
											TransactionContent TrContentTmp;
											string sType = ChildNode.Attributes.GetNamedItem("DataType").Value;
							
											// A scalar VCHAR becomes a one-character string field.
											// Constructing it with the length first means the
											// DataType setter computes sizeOfType as 1.
											TrContentTmp = sType == "VCHAR" ? new TransactionContentString(1) : new TransactionContent();
											TrContentTmp.DataType = StringToTypeEnum(sType);
							
											TrContentTmp.ParameterName =
													ChildNode.Attributes.GetNamedItem("Name").Value;
											Content[iContentIndex++] = TrContentTmp;					
									}
									break;

								case "ElementArray": //Array
								case "ElementAdjustableArray": //adjustable
									{
											string sType = ChildNode.Attributes.GetNamedItem("DataType").Value;
											int iNumberOfElements = 0;
							
											// Without a NumberOfElements attribute the field is
											// created with zero elements.
											if(ChildNode.Attributes.GetNamedItem("NumberOfElements") != null)	
											{
													iNumberOfElements= int.Parse(
															ChildNode.Attributes.GetNamedItem(
															"NumberOfElements").Value);							
											}
					
											TransactionContent TrContentTmp;
											if (sType == "VCHAR") {
							
										 		TransactionContentString TrContentStrTmp = 
														new TransactionContentString(iNumberOfElements);
												TrContentTmp = TrContentStrTmp;
						
											} else {
													TrContentTmp = new TransactionContentArray
															(iNumberOfElements);									
											}
											TrContentTmp.DataType = StringToTypeEnum(sType);

											TrContentTmp.ParameterName  = 
											ChildNode.Attributes.GetNamedItem("Name").Value;
											Content[iContentIndex++] = TrContentTmp;
						
									}
									break;

								case "ElementEnum":
								case "ElementBitEnum":
									{
											//Enum
											string enumName = ChildNode.Attributes.GetNamedItem("EnumType").Value;
											// The enum definition is looked up by its Name
											// attribute among the direct children of enumList, and
											// its own DataType decides the field's wire type.
											XmlElement xml = (XmlElement)enumList.SelectSingleNode("*[@Name=\"" + enumName + "\"]");
											if (xml == null) {
													lastError = "VVO3enum nicht vorhanden:" + enumName;
													return;
											}
											var enm = new TransactionContentEnum();
											enm.IsBitEnum = ChildNode.Name == "ElementBitEnum";
											enm.DataType = StringToTypeEnum(xml.GetAttribute("DataType"));
											enm.ParameterName = ChildNode.Attributes.GetNamedItem("Name").Value;
											// The first pass counts only element children,
											// skipping comments and text nodes, so the Items array
											// can be sized exactly before the second pass fills
											// it.
											int i = 0;
											foreach (XmlNode item in xml.ChildNodes)
												if (item.NodeType == XmlNodeType.Element)
													i++;
											enm.Items = new TransactionContentEnumItem[i];
											i = 0;
											foreach (XmlNode item in xml.ChildNodes)
												if (item.NodeType == XmlNodeType.Element) {
													// Each item's Value attribute must parse as a long,
													// otherwise the constructor throws.
													enm.Items[i++] =
										new TransactionContentEnumItem(long.Parse(item.Attributes.GetNamedItem("Value").Value),
										item.Attributes.GetNamedItem("String").Value);
												}
											Content[iContentIndex++] = enm;
									}
									break;

								default:
									lastError = "unbekanntes Element in VVO3structure:" + structure.GetAttribute("Name")
											+ "/" + ChildNode.Name;
									return;
								}								
					}
						//same for upload request structure
						if(structureUploadRequest != null)
						{
								ContentUploadRequest = new TransactionContent[structureUploadRequest.SelectNodes(
										filter).Count];
								iContentIndex = 0;
						
								foreach (XmlNode ChildNode in structureUploadRequest.SelectNodes(filter))
								{
										switch(ChildNode.Name)
										{
										
										case "Element": //standardelement
											{	
													TransactionContent TrContentTmp;
													string sType = ChildNode.Attributes.GetNamedItem("DataType").Value;
							
													TrContentTmp = sType == "VCHAR" ? new TransactionContentString(1) : new TransactionContent();
													TrContentTmp.DataType = StringToTypeEnum(sType);
							
													TrContentTmp.ParameterName =
															ChildNode.Attributes.GetNamedItem("Name").Value;
													// ParseContent stores its result in Data itself and
													// throws on bad text. That exception is not caught
													// here and escapes the constructor.
													if(ChildNode.Attributes.GetNamedItem("DataValue") != null)
															TrContentTmp.Data = TrContentTmp.ParseContent(
																	ChildNode.Attributes.GetNamedItem("DataValue").
																	Value);
													ContentUploadRequest[iContentIndex++] = TrContentTmp;					
											}
											break;
       

										case "ElementArray": //Array
										case "ElementAdjustableArray": //adjustable
											{
													string sType = ChildNode.Attributes.GetNamedItem(
															"DataType").Value;
													int iNumberOfElements = 0;
							
													if(ChildNode.Attributes.GetNamedItem("NumberOfElements") != null)	
													{
															iNumberOfElements= int.Parse(
																	ChildNode.Attributes.GetNamedItem(
																	"NumberOfElements").Value);							
													}
					
													TransactionContent TrContentTmp;
													if (sType == "VCHAR") {
							
										 				TransactionContentString TrContentStrTmp = 
																new TransactionContentString(iNumberOfElements);
														TrContentTmp = TrContentStrTmp;
						
											} else {
													TrContentTmp = new TransactionContentArray
															(iNumberOfElements);									
											}
											TrContentTmp.DataType = StringToTypeEnum(sType);

											TrContentTmp.ParameterName  = 
											ChildNode.Attributes.GetNamedItem("Name").Value;
											if(ChildNode.Attributes.GetNamedItem("DataValue") != null)
												 TrContentTmp.Data = TrContentTmp.ParseContent(
														ChildNode.Attributes.GetNamedItem("DataValue").Value);
											ContentUploadRequest[iContentIndex++] = TrContentTmp;
						
											}
											break;


											case "ElementEnum":
											case "ElementBitEnum":
                                        {
                                                // Enum
                                                string enumName = ChildNode.Attributes.GetNamedItem("EnumType").Value;
                                                XmlElement xml = (XmlElement)enumList.SelectSingleNode(
                                                                "*[@Name=\"" + enumName + "\"]");
                                                if (xml == null)
                                                {
                                                        lastError = "VVO3enum nicht vorhanden:" + enumName;
                                                        return;
                                                }
                                                var enm = new TransactionContentEnum();
                                                enm.IsBitEnum = ChildNode.Name == "ElementBitEnum";
                                                enm.DataType = StringToTypeEnum(xml.GetAttribute("DataType"));
                                                enm.ParameterName = ChildNode.Attributes.GetNamedItem("Name").Value;
                                                int i = 0;
                                                foreach (XmlNode item in xml.ChildNodes)
                                                        if (item.NodeType == XmlNodeType.Element)
                                                                i++;
                                                enm.Items = new TransactionContentEnumItem[i];
                                                i = 0;
                                                foreach (XmlNode item in xml.ChildNodes)
                                                        if (item.NodeType == XmlNodeType.Element)
                                                        {
                                                                enm.Items[i++] =
                                        new TransactionContentEnumItem(
                                        long.Parse(item.Attributes.GetNamedItem("Value").Value),
                                        item.Attributes.GetNamedItem("String").Value);
                                                        }
                                                // Default values for enum fields go through the enum
                                                // class's own ParseContent override.
                                                if (ChildNode.Attributes.GetNamedItem("DataValue") != null)
                                                        enm.Data = enm.ParseContent(
                                                        ChildNode.Attributes.GetNamedItem("DataValue").Value);
                                                ContentUploadRequest[iContentIndex++] = enm;
                                        }
                                        break;


                                default:
										lastError = "unbekanntes Element in VVO3structure:" +
												structureUploadRequest.GetAttribute("Name")
												+ "/" + ChildNode.Name;
										return;
								}								
					}
						}
				}
				#region methods

				/// <summary>
				/// The copy gets a new Content array with each field cloned, so Data can be changed
				/// per copy. ContentUploadRequest, Name and Protocol are still shared with the
				/// original through the memberwise copy.
				/// </summary>
				public Transaction Clone ()
				{
						Transaction newTrans = (Transaction)MemberwiseClone ();

						TransactionContent[] newTransContent = new TransactionContent[newTrans.Content.Length];
						for (int i = 0; i < newTrans.Content.Length; i++) {
								newTransContent[i] = newTrans.Content[i].Clone ();
						}
						newTrans.Content = newTransContent;

						return newTrans;
				}

				#endregion
				#region properties
				public string Name 
				{
						get	{ return name; } 
						set	{ name = value;}
				}
				public string Protocol 
				{
						get	{ return protocol; } 
						set	{ protocol = value;}
				}
				public string LastError 
				{
						get { return lastError; }
				}
				#endregion
				
				/// <summary>
				/// Any text not listed, including the empty string that GetAttribute returns for a
				/// missing attribute, maps to VU8. BYTEARRAY is never produced.
				/// </summary>
				public static VVODataTypes StringToTypeEnum(string sType) {
						switch (sType) {
								case "VS8": return Transaction.VVODataTypes.VS8;
								case "VU8": return Transaction.VVODataTypes.VU8;
								case "VS16": return Transaction.VVODataTypes.VS16;
								case "VU16": return Transaction.VVODataTypes.VU16;
								case "VS32": return Transaction.VVODataTypes.VS32;
								case "VU32": return Transaction.VVODataTypes.VU32;
								case "VFLT32": return Transaction.VVODataTypes.VFLT32;
								case "VCHAR": return Transaction.VVODataTypes.VCHAR;
								default: return Transaction.VVODataTypes.VU8;
						}
				}

		}
		[Serializable]
		public class TransactionContent
		{
				protected string parameterName;
				protected Transaction.VVODataTypes vvoDataType;
				/// <summary>
				/// Byte count of one value on the bus. For VCHAR it equals the string field's
				/// Length, so ReadResponseData can bounds-check every type the same way.
				/// </summary>
				protected int sizeOfType;
				
				public object Data; //actual data

				public TransactionContent ()
				{
						parameterName = "";
				}

				/// <summary>
				/// MemberwiseClone keeps the runtime type, so a string or enum field is copied as
				/// that subclass with its Length or Items reference.
				/// </summary>
				public TransactionContent Clone ()
				{
						TransactionContent newTrans = (TransactionContent)MemberwiseClone ();

						return newTrans;
				}

				[XmlAttribute]
				public string ParameterName 
				{
						get	{ return parameterName; } 
						set	{ parameterName = value;}
				}
				
				[XmlAttribute]
				public Transaction.VVODataTypes DataType 
				{
						get	{ return vvoDataType; } 
						// sizeOfType is recomputed here and when Length of a string field changes.
						set	{ vvoDataType = value;
								sizeOfType = SizeOfType();
						}
				}
				/// <summary>
				/// BYTEARRAY and any other unlisted type yield 0. A VCHAR field that is not a
				/// string subclass counts as one byte.
				/// </summary>
				protected int SizeOfType()
				{	
			 		int returnvalue = 0;
			
				 	switch (DataType) {
					case Transaction.VVODataTypes.VS32:
					case Transaction.VVODataTypes.VU32:
       				case Transaction.VVODataTypes.VFLT32:
            				returnvalue = 4;
            				break;

                    			case Transaction.VVODataTypes.VS16:
                    			case Transaction.VVODataTypes.VU16:
            				returnvalue = 2;
             				break;

                  			case Transaction.VVODataTypes.VS8:
                     			case Transaction.VVODataTypes.VU8:
            				returnvalue = 1;
             				break;

					case Transaction.VVODataTypes.VCHAR:
        				if (this is TransactionContentString)
                  				returnvalue = (this as TransactionContentString).Length;
               				else
                  				returnvalue = 1;
               				break;
     				}
					return returnvalue;
				}
				
				/// <summary>
				/// Returns null and leaves idx unchanged when fewer than sizeOfType bytes remain
				/// from idx. Otherwise it decodes with the bus byte-order helpers and advances idx
				/// by the field size, so consecutive calls walk a response in field order.
				/// </summary>
				public virtual object ReadResponseData(byte[] data, ref int idx)
				{
						object returnvalue = null;
						
						if(idx + sizeOfType > data.Length)
								return returnvalue;
						
						switch (vvoDataType) {

								case Transaction.VVODataTypes.VS8:
								returnvalue = (sbyte) data[idx];
								idx++;
								break;

								case Transaction.VVODataTypes.VU8:
								returnvalue = (byte) data[idx];
								idx++;
								break;

							case Transaction.VVODataTypes.VFLT32:
								returnvalue = CopyOperations.BusBytesToFloat(data, idx);
								idx += 4;
								break;

							case Transaction.VVODataTypes.VS32:
								returnvalue = CopyOperations.BusBytesToLong(data, idx);
								idx += 4;
								break;

							case Transaction.VVODataTypes.VU32:
								returnvalue = CopyOperations.BusBytesToULong(data, idx);
								idx += 4;
								break;

							case Transaction.VVODataTypes.VU16:
								returnvalue = CopyOperations.BusBytesToUWord(data, idx);
								idx += 2;
								break;

							case Transaction.VVODataTypes.VS16:
								returnvalue = CopyOperations.BusBytesToWord(data, idx);
								idx += 2;
								break;

							case Transaction.VVODataTypes.VCHAR:
								string sTmp = string.Empty;
								// Characters are taken byte by byte until the first zero byte. For
								// example, with Length 4 and bytes 'A','B',0,'X' the result is
								// "AB".
								for (int i = idx; i < idx + (this as TransactionContentString).Length; i++) {
										if (data[i] > 0) {
												char cStmp= (char)data[i];
												sTmp += cStmp;
										} else {
												break;
										}
								}

								// idx always advances by the full Length, not by the number of
								// characters read, so the next field starts at the right offset.
								idx += (this as TransactionContentString).Length;
								returnvalue = sTmp;
								break;

						}
						return returnvalue;
				}
				
				/// <summary>
				/// AddArray's result replaces data, so callers must keep the returned array. The
				/// casts unbox, so requestData must be exactly the boxed type ParseContent produces
				/// for the field, for example int for VS32 and uint for VU32. Any other type throws
				/// InvalidCastException.
				/// </summary>
				public virtual byte[] AddRequestData(byte[] data, object requestData)
				{
						switch (vvoDataType) {

								case Transaction.VVODataTypes.VS8:
								data = ArrayFunctions.AddArray (data, CopyOperations.SByteToBusBytes((sbyte)requestData));
								break;

								case Transaction.VVODataTypes.VU8:
								data = ArrayFunctions.AddArray (data, (byte)requestData);
								break;

							case Transaction.VVODataTypes.VFLT32:
								data = ArrayFunctions.AddArray (data, CopyOperations.FloatToBusBytes((float)requestData));
								break;

							case Transaction.VVODataTypes.VS32:
								data = ArrayFunctions.AddArray (data, CopyOperations.LongToBusBytes((int)requestData));
								break;

							case Transaction.VVODataTypes.VU32:
								data = ArrayFunctions.AddArray (data, CopyOperations.ULongToBusBytes((uint)requestData));
								break;

							case Transaction.VVODataTypes.VU16:
								data = ArrayFunctions.AddArray (data, CopyOperations.UWordToBusBytes((ushort)requestData));
								break;

							case Transaction.VVODataTypes.VS16:
								data = ArrayFunctions.AddArray (data, CopyOperations.WordToBusBytes((short)requestData));
								break;

							case Transaction.VVODataTypes.VCHAR:
							// The string is written as exactly Length bytes, padded with zeros,
							// and each char is narrowed to its low byte.
							if (this is TransactionContentString) {
									char[] cTmp = (requestData as string).ToCharArray();
									byte[] bTmp = new byte[(this as TransactionContentString).Length];
									for (int i = 0; i < bTmp.Length; i++) {
											if (i < cTmp.Length) {
													bTmp[i] = (byte)cTmp[i];
											} else {
													bTmp[i] = 0;
											}
									}
									// The last byte is always forced to zero, so at most Length-1
									// characters are sent. For example, with Length 4, "ABCDE" is
									// sent as 'A','B','C',0.
									bTmp[bTmp.Length - 1] = 0;
									data = ArrayFunctions.AddArray(data, bTmp);
							}
							break;

				}
						return data;
				}

				/// <summary>
				/// The ParseContent-Routine converts an String to the desired native-Type.
				/// It throws an Exception if the Input can't be parsed.
				/// </summary>
				public virtual object ParseContent (string input) {
						// Any problem is collected in sException and thrown as one message after
						// the try block. On a throw, Data keeps its previous value.
						object objTmp = null;
						string sException = "";

						switch (DataType) {
								case Transaction.VVODataTypes.VS8:
								case Transaction.VVODataTypes.VU8:
								case Transaction.VVODataTypes.VS16:
								case Transaction.VVODataTypes.VU16:
								case Transaction.VVODataTypes.VS32:
								case Transaction.VVODataTypes.VU32: 
								{
										// For integer types only the text before the first space
										// is parsed. For example, "3 (Auto)", the format of
										// TransactionContentEnumItem.ToString, yields "3". A value
										// without a space is passed on untrimmed.
										string inputstr = input.Trim();
										int tmpsplit = inputstr.IndexOf (' ');
										if (tmpsplit > 0)
												input = inputstr.Substring (0, tmpsplit);
								}
								break;
				}


						try {
								switch (vvoDataType) {

										case Transaction.VVODataTypes.VCHAR:
										// Text longer than Length is rejected, but the exception
										// is raised only after the try block.
										if (input.Length > (this as TransactionContentString).Length)
												sException = "String too long in <" + parameterName + "> Max-Len="
												+ (this as TransactionContentString).Length.ToString();
										objTmp = input;
										break;

										case Transaction.VVODataTypes.VS8:
										objTmp = SByte.Parse(input);
										break;

										case Transaction.VVODataTypes.VU8:
										objTmp = Byte.Parse(input);
										break;

										case Transaction.VVODataTypes.VFLT32:
										// Both '.' and ',' are turned into the current culture's
										// decimal separator, so "1.5" and "1,5" parse alike under
										// either a comma or a point culture.
										string sSeparator = System.Windows.Forms.Application.CurrentCulture.
												NumberFormat.NumberDecimalSeparator;
										string inputstr = input;
										inputstr = inputstr.Replace(".", sSeparator);
										inputstr= inputstr.Replace(",", sSeparator);
										objTmp = Single.Parse(inputstr);
										break;

										case Transaction.VVODataTypes.VS32:
										objTmp = Int32.Parse(input);
										break;

										case Transaction.VVODataTypes.VU32:
										objTmp = UInt32.Parse(input);
										break;

										case Transaction.VVODataTypes.VU16:
										objTmp = UInt16.Parse(input);
										break;

										case Transaction.VVODataTypes.VS16:
										objTmp = Int16.Parse(input);
										break;
								}
						} catch {
								sException = "Invalid value in <" + parameterName + ">";
						}
						if (sException != "") {
								throw new Exception(sException);
						}

						Data = objTmp;
						return objTmp;
				}
				
				/// <summary>
				/// Null Data is shown as an empty string. Any other value uses its ToString, so a
				/// float follows the current culture.
				/// </summary>
				public virtual string FormattedData 
				{
						get	{ string sTmp = "";
			
								if (Data == null) {
										sTmp = "";
										return sTmp;
								}
				
								sTmp = Data.ToString();
									return sTmp;
						}
				}
		}

		[Serializable]
		public class TransactionContentString : TransactionContent
		{
				/// <summary>
				/// Maximum characters on the bus, including the terminating zero that
				/// AddRequestData writes.
				/// </summary>
				private int length;
				/// <summary>
				/// The parameterless constructor used by XmlSerializer starts with 16 characters
				/// until a Length attribute is applied.
				/// </summary>
				public TransactionContentString ()
				{
						length = 16;
				}

				public TransactionContentString (int length)
				{
						this.length = length;
				}

				[XmlAttribute]
				public int Length 
				{
						get	{ return length; } 
						// Recomputing sizeOfType here keeps it correct whether Length is assigned
						// before or after DataType, for example during deserialization.
						set	{ length= value; sizeOfType = SizeOfType();}
				}
		}

		// Inhalt für Enumerationen
		[Serializable]
		public class TransactionContentEnumItem
		{
				/// <summary>
				/// Numeric value of the enum entry. It is held as a long so that every signed and
				/// unsigned 32-bit value fits.
				/// </summary>
				private long value;
				private string name;

				public TransactionContentEnumItem() {
						value = 0;
						name = string.Empty;
				}

				public TransactionContentEnumItem(long val, string name) {
						value = val;
						this.name = name;
				}


				[XmlAttribute]
				public long Value {
						get {
							return value;
						}
						set {
							this.value = value;
						}
				}

				[XmlAttribute]
				public string Name {
						get {
							return name;
						}
						set {
							name = value;
						}
				}

				/// <summary>
				/// Produces the form "value (name)". For example, 3 and "Auto" give "3 (Auto)",
				/// which ParseContent cuts back to "3" for integer fields.
				/// </summary>
				public override string ToString() {
						return value.ToString() + " (" + name + ")";
				}
		}
}
