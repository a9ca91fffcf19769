namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
	/// <summary>
	/// Document content plus its read and connection flags.
	/// </summary>
	public interface IDocument
	{
        /// <summary>
        /// document
        /// </summary>
        string Document
        {
            get;
            set;
        }
        /// <summary>
        /// document readed
        /// </summary>
        bool DocumentReaded
        {
            get;
            set;
        }
        /// <summary>
        /// connected
        /// </summary>
        bool Connected
        {
            get;
            set;
        }
    }
}
