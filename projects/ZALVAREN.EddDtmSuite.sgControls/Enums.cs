namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Indent of the label: the tab position it starts at (0, 1 or 2).
	/// </summary>
	public enum Indent
	{
		Left,
		Normal,
		Right
	}

	/// <summary>
	/// Width of the edit part; the numbers are the EditSize values of the page descriptions
	/// (default 1).
	/// </summary>
	public enum EditSize
	{
		Small = 0,
		Normal = 1,
		Large = 2
	}

	/// <summary>
	/// Input format of a text box; the numbers are the Format values of the parameter
	/// descriptions. FormatInfo gives the maximal length (String, Integer, Hex) or the
	/// decimals (Float).
	/// </summary>
	public enum Format
	{
		None = 0,
		Integer = 1,
		String = 2,
		Exp = 3,
		Float = 4,
		Hex = 5
	}

	/// <summary>
	/// State of the value, shown as icon in front of the edit part
	/// </summary>
	public enum State
	{
		Normal,
		ValidModified,
		InvalidModified,
		Protected,
		Insecure
	}

	/// <summary>
	/// Type of a sgNote, selects its icon
	/// </summary>
	public enum ErrorType
	{
		None,
		Note,
		Warning,
		Error
	}

	/// <summary>
	/// Status symbol of a measured value, shown at the right end of the row
	/// </summary>
	public enum MeasValueStatusSymbol
	{
		NoSymbol,
		Ok,
		Warning
	}
}
