// Stand-in for Jigfdt.COMInterop: the classic COM persistence interfaces IPersist, IPersistPropertyBag,
// IPersistStreamInit, IPropertyBag and IErrorLog under their UCOM* names, with the members DtmBo and the DTM core use.
using System.Runtime.InteropServices;

namespace Jigfdt.COMInterop
{
	[Guid("0000010C-0000-0000-C000-000000000046")]
	public interface UCOMIPersist
	{
	}

	[Guid("55272A00-42CB-11CE-8135-00AA004BB851")]
	public interface UCOMIPropertyBag
	{
		/// <summary>Value of the named property; throws when the bag does not hold it.</summary>
		void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog);
		void Write(string pszPropName, ref object pVar);
	}

	[Guid("3127CA40-446E-11CE-8135-00AA004BB851")]
	public interface UCOMIErrorLog
	{
	}

	[Guid("37D84F60-42CB-11CE-8135-00AA004BB851")]
	public interface UCOMIPersistPropertyBag
	{
		void InitNew();
		void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog);
		void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties);
	}

#pragma warning disable 618 // UCOMIStream is the obsolete name of IStream that DtmBo uses
	[Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
	public interface UCOMIPersistStreamInit
	{
		void GetSizeMax(out long pcbSize);
		void InitNew();
		int IsDirty();
		void Load(UCOMIStream pStm);
		void Save(UCOMIStream pStm, bool fClearDirty);
	}
#pragma warning restore 618
}
