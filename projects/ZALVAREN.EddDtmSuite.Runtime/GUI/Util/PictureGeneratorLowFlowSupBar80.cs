namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// generates the low flow suppression picture displayed in the dtm virtual instrument
	/// </summary>
	public class PictureGeneratorLowFlowSupBar80 : PictureGenerator 
    {
		/// <summary>
		/// creates a new picturegenerator
		/// </summary>
        public PictureGeneratorLowFlowSupBar80()
        {
        }

		/// <summary>
		/// gets the picture for the standard picture type or null if the picturetyp "Others" is asked for
		/// </summary>
		/// <param name="selectedItem">the current selected item of the master combobox, when someone exists</param>
		/// <returns>bitmat of the picture</returns>
	    protected override System.Drawing.Bitmap getPicture(string selectedItem)
        {
			string Name = "PgBR_Schleichmenge.png";
			if (instData != null)
			{
				// Only curve type 10 has its own picture; every other value, including when
				// instData is null, uses the standard one.
				switch (instData.GetVariable("LinearisationTypeSel").ValueInt)
				{
					case 3:
						Name = "PgBR_Schleichmenge.png";
						break;
					case 10:
						Name = "PgBR_Schleichmenge_BI.png";
						break;
					default:
						Name = "PgBR_Schleichmenge.png";
						break;
				}
			}
			this.pictureFilename = Name;
            return PictureGenerator.LoadPictureFile(pictPath, @"pages\" + Name);
        }
    }
}
