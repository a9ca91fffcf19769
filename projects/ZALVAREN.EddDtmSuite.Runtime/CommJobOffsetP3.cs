/*
 * Corrects a device's offset so that its measured distance matches a distance given in the request
 * XML, or puts back offsets from an earlier result when the mode is cancel. The constructor parses
 * the request, and the caller then polls doJob, which moves a state machine one step per call. In
 * start mode one upload reads offset, electronics offset, distance and user offset, then a
 * download writes the computed offset with user offset zero. Cancel mode goes straight to that
 * download, and GetSpecificData reports the offsets that a later cancel request can send back.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// P3 offset correction (assistant OffsetCorrection): the device's offset is changed so that
	/// the measured distance equals the distance the user entered. Request
	/// &lt;OffsetCorrection mode="start" newOffset="distance in m"/&gt;; result
	/// &lt;OffsetCorrection oldOffset=".." userOffset=".."/&gt;. mode="cancel" writes the
	/// oldOffset and userOffset of that result back. The VVO3 indexes and the formula are those of
	/// the offset sequence of CommJobHwExchangeP3: 156 offset, 157 electronics offset, 130
	/// distance (value, unit, status), 137/1 user offset.
	/// </summary>
	public class CommJobOffsetP3 : CommJob
	{
		/// <summary>
		/// These indexes are shared by the read and write packets, and the user offset is always
		/// addressed at sub-index 1.
		/// </summary>
		private const int IdxOffset = 156, IdxElectronicOffset = 157, IdxDistance = 130, IdxUserOffset = 137;

		private enum States
		{
			notStarted,
			waitRead,
			waitWrite,
			doneOk,
			doneError
		}

		private States state;
		private int commStatus;
		private CommPacket comm;
		private InstanceVariables devData;
		private DtmContext context;
		private string mode;
		private double newDistance;
		/// <summary>
		/// In cancel mode this comes from the request, and in start mode from the device read;
		/// GetSpecificData reports it either way.
		/// </summary>
		private float oldOffset;
		private float userOffset;
		private float electronicOffset;
		private float distance;
		private int distanceUnit;

		public CommJobOffsetP3(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.offsetCorrection;
			state = States.notStarted;
			this.devData = devData;
			this.context = context;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(initData.SpecificData);
			mode = doc.DocumentElement.GetAttribute("mode");
			// The newOffset attribute is parsed in both modes but only used in start mode.
			newDistance = DtmMethodsBase.DoubleParse(doc.DocumentElement.GetAttribute("newOffset"));
			if (mode == "cancel")
			{
				oldOffset = DtmMethodsBase.FloatParse(doc.DocumentElement.GetAttribute("oldOffset"));
				userOffset = DtmMethodsBase.FloatParse(doc.DocumentElement.GetAttribute("userOffset"));
			}
		}

		/// <summary>
		/// A null value gives a template that GetDataStructG3 fills on read, while a number gives
		/// the data to send on write.
		/// </summary>
		private static CommPacket.VvoStructElement[] floatValue(object value)
		{
			return new CommPacket.VvoStructElement[] { new CommPacket.VvoStructElement("offset", "FLOAT", value) };
		}

		/// <summary>
		/// Replaces comm with a download packet and moves to waitWrite, so the next doJob call
		/// polls this write.
		/// </summary>
		private void write(float offset, float user)
		{
			comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
			CommPacket.VvoStructElement[] vse = floatValue(offset);
			comm.AddParameterG3(1, IdxOffset);
			comm.SetDataStructG3(1, ref vse);
			vse = floatValue(user);
			comm.AddParameterG3(2, IdxUserOffset, 1);
			comm.SetDataStructG3(2, ref vse);
			state = States.waitWrite;
		}

		protected override void doJob()
		{
			// The state is set before the switch, so the same call reaches the doneError case and
			// finishes the job at once.
			if (releaseRequest)
			{
				lastError = "Canceled";
				state = States.doneError;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					// The step keys are the numeric state values 1 and 2, which match the
					// (int)state passed to GetProgressInfo later.
					progressData.AddStep((int)States.waitRead, 50, dictionary.Text("author3_sId_2"));
					progressData.AddStep((int)States.waitWrite, 50, dictionary.Text("author3_sId_2"));
					if (mode == "cancel")
					{
						// Restore: the offset and the user offset as they were before the correction.
						write(oldOffset, userOffset);
						break;
					}
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					comm.AddParameterG3(1, IdxOffset);
					comm.AddParameterG3(2, IdxElectronicOffset);
					comm.AddParameterG3(3, IdxDistance);
					comm.AddParameterG3(4, IdxUserOffset, 1);
					state = States.waitRead;
					break;

				case States.waitRead:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Any nonzero status aborts the job before anything is written to the
						// device.
						if (commStatus != 0)
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
							break;
						}
						CommPacket.VvoStructElement[] vse = floatValue(null);
						comm.GetDataStructG3(1, ref vse);
						oldOffset = vse[0].GetDataFloat;
						vse = floatValue(null);
						comm.GetDataStructG3(2, ref vse);
						electronicOffset = vse[0].GetDataFloat;
						vse = new CommPacket.VvoStructElement[]
						{
							new CommPacket.VvoStructElement("distance", "FLOAT"),
							new CommPacket.VvoStructElement("unit", "UWORD"),
							new CommPacket.VvoStructElement("status", "UBYTE")
						};
						comm.GetDataStructG3(3, ref vse);
						distance = vse[0].GetDataFloat;
						distanceUnit = vse[1].GetDataUInt16;
						// An invalid measurement gives no usable offset.
						if (vse[2].GetDataByte != 0)
						{
							lastError = dictionary.Text("author2_sId_353");
							state = States.doneError;
							break;
						}
						vse = floatValue(null);
						comm.GetDataStructG3(4, ref vse);
						userOffset = vse[0].GetDataFloat;

						// The assistant passes the distance in metres (HART unit 45).
						UnitList units = new UnitList(context.TypeData.UnitTableSelection);
						// The entered value is converted into the unit reported with the distance,
						// so the subtraction below compares like units.
						double entered = units.ConvertUnit(newDistance, UnitList.HART_M, distanceUnit);
						// Example: entered 5.0, distance 4.8, oldOffset 0.1 and userOffset 0.05
						// give 0.35; with electronicOffset -0.2 the sum 0.15 exceeds zero, so
						// offset becomes 0.2.
						double offset = entered - distance + oldOffset + userOffset;
						// The sum with the electronics offset must not exceed zero.
						if (offset + electronicOffset > 0)
							offset = -electronicOffset;
						// The old user offset is folded into the new offset, so it is written as 0.
						write((float)offset, 0f);
					}
					break;

				case States.waitWrite:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						// Only status 0 counts as success here; any other status ends in doneError
						// with text 104.
						if (commStatus == 0)
							state = States.doneOk;
						else
						{
							lastError = dictionary.Text("104");
							state = States.doneError;
						}
					}
					break;

				case States.doneOk:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
			}
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (Success)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<OffsetCorrection/>");
				// Invariant culture keeps the decimal point fixed, so the values parse back the
				// same way when returned in a cancel request.
				doc.DocumentElement.SetAttribute("oldOffset", oldOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
				doc.DocumentElement.SetAttribute("userOffset", userOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
				res.SpecificData = doc.InnerXml;
			}
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			// comm stays null if doJob never ran, so there is no packet to release.
			if (comm != null)
				comm.Release();
		}
	}
}
