/*
 * Defines the common form of a linearization curve, which is a set of x/y point pairs with a point
 * count, and its XML round trip. The XmlInclude list lets one XmlSerializer built for the abstract
 * base write and read each listed derived type. Reading goes through DeSerialize or
 * ReadObjectFromXml, and both call Initialize on the result so derived types can rebuild state
 * that is not kept in XML.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	[Serializable()]
	[XmlInclude(typeof(SimpleLinCurve))]
	[XmlInclude(typeof(TankDefinitionBase))]
	[XmlInclude(typeof(TankDefinitionSt))]
	[XmlInclude(typeof(TankDefinitionLy))]
	[XmlInclude(typeof(TankDefinitionSegment))]
	[XmlInclude(typeof(TankDefinitionSphere))]
	public abstract class LinCurveDefinition
	{
		/// <summary>
		/// Derived constructors set this from ToString, which by default gives the runtime type's
		/// full name.
		/// </summary>
		public string TypeId ;

		public LinCurveDefinition()
		{
        }

		virtual public void Initialize()
		{
		}

		public string Serialize()
		{
			XmlSerializer SerializerObj = new XmlSerializer (typeof(LinCurveDefinition));
			StringWriter SWriter = new StringWriter();
			SerializerObj.Serialize(SWriter, this);
			return SWriter.ToString();
		}

		static public LinCurveDefinition DeSerialize(string content)
		{
			try
			{
				XmlSerializer SerializerObj = new XmlSerializer (typeof(LinCurveDefinition));
				StringReader SReader = new StringReader(content);
				// Any exception, including malformed XML, yields null instead of a curve.
				LinCurveDefinition def = (LinCurveDefinition)SerializerObj.Deserialize(SReader);
				def.Initialize();
				return def;
			}
			catch
			{
				return null;
			}
		}

		public static bool SaveObjectAsXml(LinCurveDefinition obj, string path)
		{
			TextWriter writer = new StreamWriter(path);
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(LinCurveDefinition));
				serializer.Serialize(writer, obj);
				writer.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static LinCurveDefinition ReadObjectFromXml(string path)
		{
			// The reader is opened before the try, so a missing or unreadable file throws to the
			// caller instead of returning null.
			TextReader reader = new StreamReader(path);
			XmlSerializer serializer = new XmlSerializer(typeof(LinCurveDefinition));

			try
			{
				LinCurveDefinition obj = (LinCurveDefinition)serializer.Deserialize(reader);
				obj.Initialize();
				reader.Close();
				return obj;
			}
			catch
			{
				reader.Close();
				return null;
			}
		}

		[XmlIgnore]
		public abstract double[] Xp
		{
			set;
			get;
		}

		[XmlIgnore]
		public abstract double[] Yp
		{
			set;
			get;
		}

		[XmlIgnore]
		public abstract int Np
		{
			get;
		}

	}

	[Serializable()]
	public class SimpleLinCurve : LinCurveDefinition
	{
		/// <summary>
		/// The serializer does not write these arrays, because they are private and Xp/Yp are
		/// marked XmlIgnore.
		/// </summary>
		private double[]				xp;
		private double[]				yp;

		private int						iSelectedIndex=-1;

		private double					dMin = 0;
		private double					dMax = 100;
		private bool					bShowAllValues = false;

		/// <summary>
		/// Starts as the straight line from (0,0) to (100,100); the other 32 slots stay zero.
		/// </summary>
		public						SimpleLinCurve()
		{
			this.TypeId = this.ToString();
			this.xp = new double[34];
			this.yp = new double[34];
			this.xp[0] = dMin;
			this.yp[0] = dMin;
			this.xp[1] = dMax;
			this.yp[1] = dMax;
		}

		

		[XmlIgnore]
		public override double[] Xp
		{
			set
			{
				this.xp = value;
			}
			get
			{
				return this.xp;
			}
		}

		[XmlIgnore]
		public override double[] Yp
		{
			set
			{
				this.yp = value;
			}
			get
			{
				return this.yp;
			}

		}

		/// <summary>
		/// Counts the usable points. Normally it counts up to and including the first x that rounds
		/// to dMax or more; otherwise it stops before the first x smaller than the one before it.
		/// With the default arrays (x = 0, 100, 0, …), Np is 2 either way, because with
		/// ShowAllValues the drop at index 2 ends the count.
		/// </summary>
		[XmlIgnore]
		public override int Np
		{
			get
			{
				double dLast = double.MinValue;
				int iNp = xp.Length;
				for (int i = 0; i < xp.Length; i++)
				{
					if (!bShowAllValues && Math.Round(xp[i],6) >= dMax)
					{
						iNp = i + 1;
						break;
					}
					else if (xp[i] < dLast)
					{
						iNp = i;
						break;
					}
					dLast = xp[i];
				}
				return iNp;
			}
		}

		/// <summary>
		/// dMin is read only in the constructor, so a later Min changes nothing here; Max changes
		/// where Np stops counting.
		/// </summary>
		public double					Min
		{
			set
			{
				dMin = value;
			}
		}

		public double					Max
		{
			set
			{
				dMax = value;
			}
		}

		public int						SelectedIndex
		{
			set
			{
				iSelectedIndex = value;
			}
			get
			{
				return iSelectedIndex;
			}
		}

		public bool						ShowAllValues
		{
			set
			{
				bShowAllValues = value;
			}
			get
			{
				return bShowAllValues;
			}
		}
	}
}
