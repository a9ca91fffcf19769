// Stand-in for the VVOInterfaceLib COM interop: the private interface that the vendor's DTMs offer
// each other beside FDT (a parent or child DTM object obtained through IFdtTopology.GetDtmForSystemTag
// is asked for it), e.g. "get_usbdevice_list", "get_parameters", "set_parameters".
namespace VVOInterfaceLib
{
	public interface IVVOParent
	{
		/// <summary>Runs the named function with the given arguments; the answer (mostly an XML string) or null.</summary>
		object VVOFunction(string functionName, ref object[] args);
	}
}
