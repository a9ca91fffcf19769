using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Opens keys below a vendor-named branch of the registry. The vendor string given to the
	/// constructor is placed into most paths by getRegPath, so the same enum value leads to a
	/// different key for each vendor.
	/// </summary>
	public class DtmRegistry
	{
		private string vendor;

		public DtmRegistry(string vendorKey)
		{
			vendor = vendorKey;
		}

		/// <summary>
		/// List of the ZALVAREN registry paths
		/// </summary>
		public enum RegPath
		{
			VEGADTM,
			VEGADTM2,
			PreferenceTypes,
			VvoComm
		}

		/// <summary>
		/// Open a RegistryKey using the RegPath and the local registry root
		/// </summary>
		/// <param name="p">RegPath for the RegistryKey</param>
		/// <param name="writable">bool writable</param>
		/// <returns>RegistryKey</returns>
		public RegistryKey OpenRegKeyLm(RegPath p, bool writable)
		{
			return OpenRegKey(p, Registry.LocalMachine, writable);
		}
		/// <summary>
		/// Open a RegistryKey using the RegPath and the user registry root
		/// </summary>
		/// <param name="p">RegPath for the RegistryKey</param>
		/// <param name="writable">bool writable</param>
		/// <returns>RegistryKey</returns>
		public RegistryKey OpenRegKeyUser(RegPath p, bool writable)
		{
			return OpenRegKey(p, Registry.CurrentUser, writable);
		}
		/// <summary>
		/// Open a RegistryKey using the RegPath and the registry root
		/// </summary>
		/// <param name="p">RegPath for the RegistryKey</param>
		/// <param name="root">registry root</param>
		/// <param name="writable">bool writable</param>
		/// <returns>RegistryKey</returns>
		private RegistryKey OpenRegKey(RegPath p, RegistryKey root, bool writable)
		{

			// An enum value without a case gives an empty path, which opens the root key itself.
			string path = getRegPath(p);

			RegistryKey _reg = null; 
			try
			{
				// A failure to open, for example missing rights, returns null at once and is not
				// followed by an attempt to create.
				_reg = root.OpenSubKey(path, writable );
			}
			catch
			{
				Debug.WriteLine("Error opening RegistryKey:" + path, "ZALVAREN DTM");
				return null;
			}
			if(_reg == null) 
			{
				// Not exist, create
				try 
				{
					// CreateSubKey returns the key writable, so the key is opened again to give
					// the caller the access it asked for. The first handle is dropped without
					// Close.
					_reg = root.CreateSubKey(path);
					_reg = root.OpenSubKey(path, writable); 
				}
				catch
				{
					Debug.WriteLine("Error opening RegistryKey:" + path, "ZALVAREN DTM");
					// Close is only reached when the second open threw after the create had
					// already returned a key.
					if(_reg != null) _reg.Close();
					return null;
				}
			}
			return _reg;
		}

		/// <summary>
		/// Write a value to a RegistryKey
		/// </summary>
		/// <param name="reg">RegistryKey Object</param>
		/// <param name="name">value name</param>
		/// <param name="val">value</param>
		/// <returns>ok</returns>
		private bool WriteRegValue(RegistryKey reg, string name, object val)
		{
			// A null key returns false, so callers can pass the result of OpenRegKey straight in.
			if(reg == null) return false;
			try 
			{
				reg.SetValue(name, val); 
			}
			catch 
			{
			  	Debug.WriteLine("Error writing RegistryKey:" + reg.Name + ":" + name, "ZALVAREN DTM");
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Registry Values in the VEGADTM2 Path in the User Registry
		/// </summary>
		public enum RegValuesUser
		{
			language,
			DebugMode,
		}
		/// <summary>
		/// Read an string value from a VEGADTM2 Path in the User Registry
		/// </summary>
		/// <param name="p">RegPath</param>
		/// <param name="rv">Value</param>
		/// <param name="defaultValue">default</param>
		/// <returns>value</returns>
		public string ReadRegValueUser(RegPath p, RegValuesUser rv, string defaultValue)
		{
			return ReadRegValueUser(p,rv.ToString(), defaultValue);
		}
		/// <summary>
		/// Read an string value from the VEGADTM2 Path in the User Registry
		/// </summary>
		/// <param name="p">RegPath</param>
		/// <param name="valName">value name</param>
		/// <param name="defaultValue">default</param>
		/// <returns>value</returns>
		public string ReadRegValueUser(RegPath p, string valName, string defaultValue)
		{
			// Each call opens and closes its own key, so the caller never owns a handle. When the
			// key cannot be opened, the default is returned.
			string sValName = valName;
			RegistryKey reg = OpenRegKeyUser(p, false);
			if(reg == null) return defaultValue;
			string v = ReadRegValue(reg, sValName, defaultValue);
			reg.Close();
			return v;
		}
		/// <summary>
		/// Write an string value into a VEGADTM2 Path in the User Registry
		/// </summary>
		/// <param name="p">RegPath</param>
		/// <param name="rv">Value name</param>
		/// <param name="val">value</param>
		/// <returns>ok</returns>
		public bool WriteRegValueUser(RegPath p, RegValuesUser rv, object val)
		{
			return WriteRegValueUser(p,rv.ToString(), val);
		}
		/// <summary>
		/// Write an string value into a VEGADTM2 Path in the User Registry
		/// </summary>
		/// <param name="p">RegPath</param>
		/// <param name="valName">value name</param>
		/// <param name="val">value</param>
		/// <returns>ok</returns>
		public bool WriteRegValueUser(RegPath p, string valName, object val)
		{
			string sValName =  valName;
			// Opening for writing creates the key when it is missing, so the first write also
			// creates the path.
			RegistryKey reg = OpenRegKeyUser(p, true);
			if(reg == null) return false;
			bool written = WriteRegValue(reg, sValName, val);
			reg.Close();
			return written;
		}

		/// <summary>
		/// Read an string value from a RegistryKey
		/// </summary>
		/// <param name="reg">RegistryKey Object</param>
		/// <param name="name">value name</param>
		/// <param name="defaultValue">default</param>
		/// <returns>value</returns>
		public string ReadRegValue(RegistryKey reg, string name, string defaultValue)
		{
			// A missing value returns the default. Values that are not strings are turned into
			// text by ToString, so a DWORD of 1 comes back as "1".
			string r = defaultValue;
			if(reg == null) return r;
			try 
			{
				object v = reg.GetValue(name);
				if(v != null) r = v.ToString();
			}
			catch 
			{
				Debug.WriteLine("Error reading RegistryKey:" + reg.Name + ":" + name, "ZALVAREN DTM");		
				return r;
			}
			return r ;
		}

		private string getRegPath(RegPath p)
		{
			switch(p)
			{
				case RegPath.VEGADTM:
					// {0} is used twice. For the vendor "X" the path becomes Software\X\XDTM.
					return string.Format("Software\\{0}\\{0}DTM",vendor);
				case RegPath.VEGADTM2:
					return string.Format("Software\\{0}\\{0}DTM2",vendor);
				case RegPath.PreferenceTypes:
					return String.Format("Software\\{0}\\{0}DTM2\\PreferenceTypes", vendor);
				case RegPath.VvoComm:
					// This path is fixed and does not depend on the vendor.
					return "Software\\vvo\\comm";
				default:
					return "";
			}

		}
	}
}
