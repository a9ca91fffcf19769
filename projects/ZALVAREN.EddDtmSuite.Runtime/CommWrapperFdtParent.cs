using System;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	#region CommWrapperFdtParent

	/// <summary>
	/// Fake class, wrapper around the DtmContext
	/// </summary>
	public class CommWrapperFdtParent : IFdtContainer, IDtmEvents, IFdtTopology, IFdtDialog
	{
        /// <summary>
        /// Every member except the lock flag reads through SpecificFunctionContext, so that must be
        /// non-null before these interfaces are used.
        /// </summary>
        private DtmContext context;

        /// <summary>
        /// Initialises a new instance of the <see cref="CommWrapperFdtParent"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CommWrapperFdtParent(DtmContext context)
        {
            this.context = context;
        }

        #region IFdtContainer Members

        /// <summary>
        /// Implementation of <see cref="IFdtContainer.SaveRequest"/>.
        /// </summary>
        public bool SaveRequest(string systemTag)
		{
			return false;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtContainer.LockDataSet"/>.
		/// </summary>
		public bool LockDataSet(string systemTag)
		{
			// Only the flag on the context changes; false is returned even though the flag was
			// set.
			context.FdtLock = true;
			return false;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtContainer.UnlockDataSet"/>.
		/// </summary>
		public bool UnlockDataSet(string systemTag)
        {
            // Clears the same flag LockDataSet sets; false is returned here too.
            context.FdtLock = false;
			return false;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtContainer.GetXmlSchemaPath"/>.
		/// </summary>
		public string GetXmlSchemaPath()
		{
			// No null check, unlike the topology members, so a missing FdtContainer raises an
			// exception.
			return context.SpecificFunctionContext.FdtContainer.GetXmlSchemaPath();
		}

		#endregion

		#region IDtmEvents

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnApplicationClosed"/>.
		/// </summary>
		public void OnApplicationClosed(string invokeId)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnParameterChanged"/>.
		/// </summary>
		public void OnParameterChanged(string systemTag, string parameter)
		{
		}

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnScanResponse"/>.
        /// </summary>
        public void OnScanResponse(string invokeId, string response)
        {
        }

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnOnlineStateChanged"/>.
        /// </summary>
        public void OnOnlineStateChanged(string systemTag, bool onlineState)
        {
        }

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnChannelFunctionChanged"/>.
        /// </summary>
        public void OnChannelFunctionChanged(string systemTag, string channelPath)
        {
        }

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnFunctionChanged"/>.
        /// </summary>
        public void OnFunctionChanged(string systemTag)
        {
        }

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnPrint"/>.
        /// </summary>
        public void OnPrint(string systemTag, string functionCall)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnProgress"/>.
		/// </summary>
		public void OnProgress(string systemTag, string title, short percent, bool show)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnNavigation"/>.
		/// </summary>
		public void OnNavigation(string systemTag)
        {
        }

        /// <summary>
        /// Implementation of <see cref="IDtmEvents.OnErrorMessage"/>.
        /// </summary>
        public void OnErrorMessage(string systemTag, string errorMessage)
		{
			// Of the IDtmEvents members, only this one and OnPreparedToReleaseCommunication are
			// forwarded; all the others are ignored.
			context.SpecificFunctionContext.OnError(errorMessage);
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnInvokedFunctionFinished"/>.
		/// </summary>
		public void OnInvokedFunctionFinished(string invokeId, bool success)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnPreparedToRelease"/>.
		/// </summary>
		public void OnPreparedToRelease(string systemTag)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnUploadFinished"/>.
		/// </summary>
		public void OnUploadFinished(string invokeId, bool success)
		{
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnPreparedToReleaseCommunication"/>.
		/// </summary>
		public void OnPreparedToReleaseCommunication(string systemTag)
		{
			try
			{
                // Errors from the forwarded event are caught and logged so they don't reach the
                // frame application that raised it.
                context.SpecificFunctionContext.DtmEvents.OnPreparedToReleaseCommunication(systemTag);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("+MainView ->DtmEvents.OnPreparedToReleaseCommunication Error:" + ex.Message);
			}
		}

		/// <summary>
		/// Implementation of <see cref="IDtmEvents.OnDownloadFinished"/>.
		/// </summary>
		public void OnDownloadFinished(string invokeId, bool success)
		{
		}

		#endregion

		#region IFdtTopology

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.DeleteChild"/>.
		/// </summary>
		public bool DeleteChild(string systemTag, string channelPath)
		{
			// With no topology, every topology member returns a neutral value (false, empty string
			// or null) instead of throwing.
			if (context.SpecificFunctionContext.FdtTopology == null)
				return false;
			return context.SpecificFunctionContext.FdtTopology.DeleteChild(systemTag, channelPath);
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.MoveChild"/>.
		/// </summary>
		public bool MoveChild(string systemTag, string destinationchannelPath)
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return false;
			return context.SpecificFunctionContext.FdtTopology.MoveChild(systemTag, destinationchannelPath);
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.CreateChild"/>.
		/// </summary>
		public string CreateChild(string deviceType, string channelPath)
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return "";
			return context.SpecificFunctionContext.FdtTopology.CreateChild(deviceType, channelPath);
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.GetParentNodes"/>.
		/// </summary>
		public string GetParentNodes(string systemTag)
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return "";
			return context.SpecificFunctionContext.FdtTopology.GetParentNodes(systemTag); ;
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.GetDtmForSystemTag"/>.
		/// </summary>
		public IDtm GetDtmForSystemTag(string systemTag)
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return null;
			return context.SpecificFunctionContext.FdtTopology.GetDtmForSystemTag(systemTag); 
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.GetChildNodes"/>.
		/// </summary>
		public string GetChildNodes(string systemTag, string channelPath)
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return "";
			return context.SpecificFunctionContext.FdtTopology.GetChildNodes(systemTag, channelPath);
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.GetDtmInfoList"/>.
		/// </summary>
		public string GetDtmInfoList()
		{
			if (context.SpecificFunctionContext.FdtTopology == null)
				return "";
			return context.SpecificFunctionContext.FdtTopology.GetDtmInfoList();
		}

		/// <summary>
		/// Implementation of <see cref="IFdtTopology.ReleaseDtmForSystemTag"/>.
		/// </summary>
		public bool ReleaseDtmForSystemTag(string systemTag)
		{
			// With no topology, release reports success (true), unlike the other members, which
			// report failure.
			if (context.SpecificFunctionContext.FdtTopology == null)
				return true;
            return context.SpecificFunctionContext.FdtTopology.ReleaseDtmForSystemTag(systemTag);
		}

		#endregion

		#region IFdtDialog

		/// <summary>
		/// Implementation of <see cref="IFdtDialog.UserDialog"/>.
		/// </summary>
		public string UserDialog(string systemTag, string userMessage)
		{
			// The dialog goes through the container only if it also implements IFdtDialog;
			// otherwise the answer is an empty string.
			IFdtDialog fdtDialog=context.SpecificFunctionContext.FdtContainer as IFdtDialog;
			if (fdtDialog == null)
				return ""; 
			return fdtDialog.UserDialog(systemTag, userMessage);
		}

		#endregion
	}

	#endregion
}
