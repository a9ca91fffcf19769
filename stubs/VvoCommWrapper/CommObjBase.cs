// Stands in for the common part of the packet objects of the native COM communication wrapper
// VvoCommWrapper: a packet is turned into one or more request telegrams, sent by its cWrapperClass
// through the parent's IFdtCommunication (connecting first if needed) on the first SendAsync or
// PollAsync, and filled from the answers. Communication status codes (NetCommWrapper.VVOCommState):
// 0 OK, 1 device reports an error, 2 busy, 3 response format, 4 no response, 5 request format,
// 6 unconnected.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace VvoCommWrapper
{
	public abstract class CommObjBase
	{
		internal const short StatusOk = 0, StatusDeviceError = 1, StatusRespFormat = 3, StatusNoResp = 4, StatusUnconnected = 6;

		internal readonly cWrapperClass Server;
		/// <summary>Invoke id of the telegram on its way, null when none is.</summary>
		internal string InvokeId;

		private List<XElement> telegrams;
		private int telegram;
		private bool started;
		private volatile bool done;
		private short commStatus;
		private string errDescriptor = "";
		private short retryLimit = 2, retries;
		private short responseTimeout = 5000;
		private DateTime deadline;
		private string subAddr = "";

		internal CommObjBase(cWrapperClass server)
		{
			Server = server;
		}

		/// <summary>Starts the transfer (once; PollAsync starts it as well).</summary>
		public void SendAsync()
		{
			if (started)
				return;
			started = true;
			telegrams = BuildTelegrams();
			if (telegrams.Count == 0)
				Finish(StatusOk, "");
			else
				Server.Submit(this);
		}

		/// <summary>True once the transfer has ended (see GetCommStatus).</summary>
		public bool PollAsync()
		{
			SendAsync();
			if (!done && InvokeId != null && DateTime.Now > deadline)
				Server.TimedOut(this);
			return done;
		}

		public short GetCommStatus()
		{
			return commStatus;
		}

		public string GetErrDescriptor()
		{
			return errDescriptor;
		}

		/// <summary>How often a telegram without answer is sent again.</summary>
		public void SetRetryLimit(short retryLimit)
		{
			this.retryLimit = retryLimit;
		}

		/// <summary>Time to wait for an answer, in milliseconds.</summary>
		public void SetResponseTimeout(short responseTimeout)
		{
			this.responseTimeout = responseTimeout;
		}

		/// <summary>Address of a device below the connected one (cascade, HART polling or long address).</summary>
		public void SetSubAddr(string addr)
		{
			subAddr = addr ?? "";
		}

		/// <summary>Share of telegrams answered, 0..1.</summary>
		public double GetProgress()
		{
			return telegrams == null ? 0.0 : (double)telegram / telegrams.Count;
		}

		/// <summary>Stops the transfer; a late answer is dropped.</summary>
		public void Cancel()
		{
			Server.Withdraw(this);
			started = true;
			done = true;
		}

		internal string CurrentTelegram()
		{
			XElement t = new XElement(telegrams[telegram]);
			if (subAddr != "")
				t.SetAttributeValue("subAddr", subAddr);
			return t.ToString();
		}

		internal void Sent(string invokeId)
		{
			InvokeId = invokeId;
			deadline = DateTime.Now.AddMilliseconds(responseTimeout);
		}

		/// <summary>True if the telegram may be sent again after a timeout.</summary>
		internal bool Retry()
		{
			InvokeId = null;
			return retries++ < retryLimit;
		}

		/// <summary>Takes the answer to the current telegram; true if another telegram is to be sent.</summary>
		internal bool TakeResponse(string response)
		{
			InvokeId = null;
			XElement answer;
			short status;
			try
			{
				answer = XElement.Parse(response);
				status = (short)(int)answer.Attribute("status");
			}
			catch (Exception)
			{
				Finish(StatusRespFormat, Server.Text(StatusRespFormat));
				return false;
			}
			if (status > StatusDeviceError)
			{
				Finish(status, Server.Text(status));
				return false;
			}
			ApplyResponse(telegrams[telegram], answer);
			if (status == StatusDeviceError)
			{
				commStatus = StatusDeviceError;
				errDescriptor = Server.Text(StatusDeviceError);
			}
			retries = 0;
			if (++telegram < telegrams.Count)
				return true;
			Finish(commStatus, errDescriptor);
			return false;
		}

		internal void Finish(short status, string text)
		{
			InvokeId = null;
			commStatus = status;
			errDescriptor = text;
			done = true;
			Finished();
		}

		/// <summary>The request telegrams of the packet.</summary>
		protected abstract List<XElement> BuildTelegrams();

		/// <summary>Takes the data of an answer (status 0 or 1) to one telegram.</summary>
		protected abstract void ApplyResponse(XElement request, XElement response);

		/// <summary>Called when the transfer has ended.</summary>
		protected virtual void Finished()
		{
		}

		internal static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}

		internal static byte[] Bytes(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			return bytes;
		}

		internal static byte[] Bytes(Array data)
		{
			byte[] bytes = new byte[data.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(data.GetValue(i));
			return bytes;
		}
	}
}
