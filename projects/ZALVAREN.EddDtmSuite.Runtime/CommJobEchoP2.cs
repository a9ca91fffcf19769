/*
 * Runs an echo curve and false signal job as a state machine that the base job advances one step
 * per doJob call. The constructor turns the request flags into an ordered list of variables to
 * write, with the request values to put into them, and a list of variables to read. doJob then
 * sends an optional download packet, then an upload packet, and on success copies the read values
 * into an EchoShot that GetSpecificData serializes. send builds both packets from each variable's
 * VVO transaction, and answered polls the shared packet and turns a bad status into doneError. The
 * state, the current packet and its item list are shared between these calls, and Release frees
 * whichever packet is current.
 */
using System;
using System.Collections;

using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Echo curve and false signal job of the plics (P2) sensors (RequestEchoCurves in
	/// SpecificData). The curves and echo lists are variables of the device description (EchoCurve,
	/// EchoData, EchoCurveRw, EchoCurveRwLin, FalseSignal, FalseSignalSuppression ...) and are
	/// read and written through their VVO2 transactions:
	/// - FalseSignal (create) / FalseSignalEdit write the request values into the parameters of
	///   the same name (FalseSignalMode, FalseSignalStart, ... FalseSignalEditAmp) first;
	/// - FalseSignalDownload writes FalseSignal and FalseSignalSuppression;
	/// - the upload flags read their curves. The result is an EchoShot (XML) built from the data
	///   as the documentation does.
	/// </summary>
	public class CommJobEchoP2 : CommJob
	{
		/// <summary>
		/// The states run notStarted, write, waitWrite, read, waitRead, doneOK; write is skipped
		/// when nothing is to be written, and any state can move to doneError. The int values of
		/// waitWrite and waitRead double as progress step ids.
		/// </summary>
		private enum States
		{
			notStarted,
			write,
			waitWrite,
			read,
			waitRead,
			doneOK,
			doneError
		}

		private States state;
		/// <summary>
		/// Last communication status, reported as the error code by GetSpecificData and set to 0 on
		/// success.
		/// </summary>
		private int commStatus;
		private InstanceVariables devData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		private CommPacket comm;
		private RequestEchoCurves request;
		/// <summary>
		/// Item list of the packet last built by send; its order matches the comm indexes 0, 1, 2 …
		/// given to the packet.
		/// </summary>
		private ArrayList items;
		/// <summary>
		/// Names to download, in packet order; setValue entries come before FalseSignal and
		/// FalseSignalSuppression.
		/// </summary>
		private ArrayList writeNames = new ArrayList();
		/// <summary>
		/// Request values as strings keyed by variable name; they reach the data only when send
		/// builds the download packet.
		/// </summary>
		private Hashtable writeValues = new Hashtable();
		/// <summary>
		/// Names to upload; buildShot also uses this list, with writeNames, to decide which shot
		/// slots to fill.
		/// </summary>
		private ArrayList readNames = new ArrayList();
		private EchoShot shot;

		public CommJobEchoP2(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, DtmContext context,
			Parameters parList, Transactions transactionsList, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = initData.JobType;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			// A null or empty SpecificData gives a fresh RequestEchoCurves instead of being
			// deserialized.
			request = initData.SpecificData != null && initData.SpecificData != "" ? RequestEchoCurves.DeSerializeXml(initData.SpecificData) : new RequestEchoCurves();

			if (request.FalseSignal)
			{
				setValue("FalseSignalMode", request.FalseSignalMode.ToString());
				// Start and end are formatted with the invariant culture, so ValueStr gets a
				// decimal point whatever the local culture is.
				setValue("FalseSignalStart", request.FalseSignalStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
				setValue("FalseSignalEnd", request.FalseSignalEnd.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (request.FalseSignalEdit)
			{
				setValue("FalseSignalEditStart", request.FalseSignalEditStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
				setValue("FalseSignalEditEnd", request.FalseSignalEditEnd.ToString(System.Globalization.CultureInfo.InvariantCulture));
				setValue("FalseSignalEditAmp", request.FalseSignalEditAmp.ToString());
			}
			// These two names follow any parameter names added above, so the settings precede the
			// curves in the one download packet.
			if (request.FalseSignalDownload)
			{
				writeNames.Add("FalseSignal");
				writeNames.Add("FalseSignalSuppression");
			}

			if (request.EchoCurveUpload)
				readNames.AddRange(new string[] { "EchoCurve", "EchoCurveDistance", "EchoCurveApproval", "EchoCurveRangeLimitStart",
					"EchoCurveRangeLimitEnd", "EchoCurvePercent", "EchoCurveDistance2", "EchoCurveApprovalInterface" });
			if (request.EchosUpload)
				readNames.Add("EchoData");
			if (request.RwCurveUpload)
				readNames.Add("EchoCurveRw");
			if (request.RwLinCurveUpload)
				readNames.Add("EchoCurveRwLin");
			// Create or edit also reads back the suppression curve and the list, so the shot holds
			// the device's state after the write.
			if (request.BlpCurveUpload || request.FalseSignalUpload || request.FalseSignal || request.FalseSignalEdit)
				readNames.Add("FalseSignalSuppression");
			if (request.FalseSignalUpload || request.FalseSignal || request.FalseSignalEdit)
				readNames.AddRange(new string[] { "FalseSignal", "GradientFSTFront", "GradientFSTback" });
		}

		/// <summary>
		/// A name the data set lacks is ignored; otherwise its value is kept for send and the name
		/// is queued for writing.
		/// </summary>
		private void setValue(string name, string value)
		{
			InstanceVariable v = devData.GetVariable(name);
			if (v == null) return;
			writeValues[name] = value;
			writeNames.Add(name);
		}

		/// <summary>
		/// The false signal curve has to be read when the change counter of its group differs.
		/// </summary>
		public override bool UploadRequired(ChangeCounterArrayList changeCounters)
		{
			// True only when FalseSignal exists, has a non-empty ChangeCounterGroup, that group is
			// in the list and its counter is not IsEqual; a missing parameter, list or group gives
			// false.
			Parameter par = parList.Items.GetItemByName("FalseSignal");
			if (par == null || changeCounters == null) return false;
			string group = (string)par.GetPropertyValue("ChangeCounterGroup", "");
			int ccIndex = group == "" ? -1 : changeCounters.IndexOf(new ChangeCounter(group));
			return ccIndex >= 0 && !((ChangeCounter)changeCounters[ccIndex]).IsEqual();
		}

		/// <summary>One packet with the transactions of the named variables the description has.</summary>
		private void send(NetCommWrapper.Command command, ArrayList names)
		{
			// Each call starts a new item list and packet, so items and comm always describe the
			// latest send.
			items = new ArrayList();
			comm = commServer.NewCommPacket(command);
			foreach (string name in names)
			{
				InstanceVariable v = devData.GetVariable(name);
				Parameter par = parList.Items.GetItemByName(name);
				// A name is skipped when the variable, the parameter or a VvoTransaction is
				// missing, so items can be shorter than names or empty; callers check items.Count.
				VvoTransaction tx = par == null || v == null ? null : transactionsList.Items.GetItemByName(par.TransactionName) as VvoTransaction;
				if (tx == null) continue;
				// the request's values go into the data when they are written: the data set may
				// have been merged over since the job was created
				if (writeValues.ContainsKey(name))
					v.ValueStr = (string)writeValues[name];
				// Each index slot comes from the data for a VvoIndexRef, is fixed for a
				// VvoIndexConst and is 0 otherwise; for example [const 5, ref] gives [5,
				// referenced value].
				int[] index = new int[tx.IndexList.Length];
				for (int i = 0; i < index.Length; i++)
				{
					VvoIndex ind = tx.IndexList[i];
					index[i] = ind is VvoIndexRef ? (ind as VvoIndexRef).GetData(v, devData) : ind is VvoIndexConst ? (ind as VvoIndexConst).IndexValue : 0;
				}
				// The comm index is the item's position, taken before it is added, so it runs 0,
				// 1, 2 ….
				upDownloadItem item = new upDownloadItem(items.Count, tx, index);
				items.Add(item);
				comm.AddParameter(item.CommIndex, tx.Number, tx.Escape == 1, index);
				if (command == NetCommWrapper.Command.download)
					item.SetDownloadData(comm, devData, parList);
			}
		}

		private bool answered()
		{
			// False while pending. OK and VVOErrorCode both count as answered, and per-parameter
			// status is checked later. Any other status, say 5, sets lastError to "E5" plus the
			// error text, moves to doneError and returns false, so the caller leaves the state as
			// set.
			if (!comm.PollAsync()) return false;
			commStatus = comm.GetCommStatus();
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode) return true;
			lastError = "E" + commStatus + "\n" + comm.GetErrorText();
			state = States.doneError;
			return false;
		}

		protected override void doJob()
		{
			// Checked before the switch, so a cancel reaches the doneError case in the same call.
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
					// Progress is split 30 to write and 70 to read, keyed by the wait states that
					// report it.
					progressData.AddStep((int)States.waitWrite, 30, dictionary.Text("5400"));
					progressData.AddStep((int)States.waitRead, 70, dictionary.Text("5400"));
					state = writeNames.Count > 0 ? States.write : States.read;
					break;

				case States.write:
					send(NetCommWrapper.Command.download, writeNames);
					// No write name resolved to a transaction, so there is nothing to send.
					if (items.Count == 0)
					{
						lastError = dictionary.Text("104");
						state = States.doneError;
					}
					else
						state = States.waitWrite;
					break;

				case States.waitWrite:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (answered())
					{
						foreach (upDownloadItem item in items)
						{
							// Each item's variable is looked up by its transaction's first content
							// parameter; only items with parameter status 0 are marked fully
							// loaded, and the rest keep their status.
							InstanceVariable v = devData.GetVariable(item.LinkedTransaction.Content[0].ParameterName);
							if (v != null && comm.GetParameterStatus(item.CommIndex) == 0)
								v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
						}
						state = States.read;
					}
					break;

				case States.read:
					send(NetCommWrapper.Command.upload, readNames);
					// With no readable names the job finishes at once, and the shot then holds
					// little more than the scan rate.
					state = items.Count > 0 ? States.waitRead : States.doneOK;
					break;

				case States.waitRead:
					progress = progressData.GetProgressInfo((int)state, comm.GetProgress(), jobType);
					if (answered())
					{
						foreach (upDownloadItem item in items)
							item.SetVariables(comm, devData, context, dictionary, parList);
						state = States.doneOK;
					}
					break;

				case States.doneOK:
					// The shot is built before Success is set, and GetSpecificData relies on it
					// existing.
					buildShot();
					commStatus = 0;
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

		/// <summary>
		/// Returns the empty string for a variable the data set lacks.
		/// </summary>
		private string value(string name)
		{
			InstanceVariable v = devData.GetVariable(name);
			return v == null ? "" : v.ValueStr;
		}

		private void addItem(EchoShot.EchoShotItems type, string name)
		{
			// Only names that took part in the job fill a slot; other slots stay as the new
			// EchoShot left them.
			if (readNames.Contains(name) || writeNames.Contains(name))
				shot.Items[(int)type] = new EchoShotItem(type, value(name));
		}

		/// <summary>The shot from the data, with the same slots as the documentation uses.</summary>
		private void buildShot()
		{
			shot = new EchoShot();
			shot.DateValue = DateTime.Now.ToOADate();
			addItem(EchoShot.EchoShotItems.Echokurve, "EchoCurve");
			addItem(EchoShot.EchoShotItems.Echos, "EchoData");
			addItem(EchoShot.EchoShotItems.Stoerechokurve, "FalseSignalSuppression");
			addItem(EchoShot.EchoShotItems.Stoerechos, "FalseSignal");
			addItem(EchoShot.EchoShotItems.MB_Ende, "EchoCurveRangeLimitEnd");
			addItem(EchoShot.EchoShotItems.Distanz, "EchoCurveDistance");
			addItem(EchoShot.EchoShotItems.Echo_vermessen, "EchoCurveApproval");
			addItem(EchoShot.EchoShotItems.Percent, "EchoCurvePercent");
			addItem(EchoShot.EchoShotItems.Distanz_2, "EchoCurveDistance2");
			addItem(EchoShot.EchoShotItems.Echo_vermessen_2, "EchoCurveApprovalInterface");
			addItem(EchoShot.EchoShotItems.St_Steigung_a, "GradientFSTFront");
			addItem(EchoShot.EchoShotItems.St_Steigung_e, "GradientFSTback");
			// With the linearized curve, it takes the Rohwertkurve slot and EchoCurveRw moves to
			// log_Echokurve; otherwise EchoCurveRw takes Rohwertkurve.
			if (request.RwLinCurveUpload)
			{
				addItem(EchoShot.EchoShotItems.Rohwertkurve, "EchoCurveRwLin");
				addItem(EchoShot.EchoShotItems.log_Echokurve, "EchoCurveRw");
			}
			else
				addItem(EchoShot.EchoShotItems.Rohwertkurve, "EchoCurveRw");
			if (request.BlpCurveUpload)
				addItem(EchoShot.EchoShotItems.B_Leerprofil, "FalseSignalSuppression");
			// The scan rate is always stored, whatever flags were set.
			shot.Items[(int)EchoShot.EchoShotItems.AufzeichnungsRaster] = new EchoShotItem(EchoShot.EchoShotItems.AufzeichnungsRaster, request.ScanRate.ToString());
			if (readNames.Contains("EchoCurveRangeLimitStart"))
				shot.MB_Start = DtmMethodsBase.DoubleParse(value("EchoCurveRangeLimitStart"));
		}

		public override InstanceVariables GetVariables()
		{
			return devData;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// On success the shot is returned; otherwise the error carries commStatus and
			// lastError.
			if (Success)
				res.SpecificData = shot.SerializeXml();
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}
	}
}
