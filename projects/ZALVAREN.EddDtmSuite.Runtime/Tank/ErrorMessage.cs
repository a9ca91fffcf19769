/*
 * Pairs the identifier of an input value with a message about it; tank definitions collect these
 * while validating and look them up by identifier through GetError.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public class ErrorMessage
	{
		private string valueId;
		private string messageText;

		public ErrorMessage()
		{
			valueId = string.Empty;
			messageText = string.Empty;
		}

		public ErrorMessage(string valueId, string messageText)
		{
			this.valueId = valueId;
			this.messageText = messageText;
		}

		public string ValueId
		{
			get
			{
				return valueId;
			}
			set
			{
				valueId = value;
			}
		}

		public string MessageText
		{
			get
			{
				return messageText;
			}
			set
			{
				messageText = value;
			}
		}
	}
}
