// Stands in for the enum CommCommand of the VvoCommWrapper type library (native COM communication
// wrapper): the VVO command a packet runs, as given to cWrapperClass.CreateComObject.
namespace VvoCommWrapper
{
	public enum CommCommand
	{
		/// <summary>'J': write the parameters of the packet.</summary>
		Download = 74,
		/// <summary>'K': read the parameters of the packet.</summary>
		Upload = 75,
	}
}
