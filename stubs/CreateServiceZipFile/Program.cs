// Stand-in for CreateServiceZipFile.exe, the vendor's external tool that packs a service record.
// Its argument (MainView.ZipServiceRecord) is "<folder>\;<record name>;<extension>;<extension>...":
// every file <folder>/<record name><extension> that exists goes into <folder>/<record name>.zip.
using System;
using System.IO;
using System.IO.Compression;

namespace CreateServiceZipFile
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string[] parts = string.Join(" ", args).Trim('"').Split(';');
			if (parts.Length < 2)
				return 1;
			string folder = parts[0].TrimEnd('\\', '/');
			string name = parts[1];
			using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, name + ".zip"), ZipArchiveMode.Create))
				for (int i = 2; i < parts.Length; i++)
				{
					string file = Path.Combine(folder, name + parts[i]);
					if (parts[i] != "" && File.Exists(file))
						zip.CreateEntryFromFile(file, name + parts[i]);
				}
			return 0;
		}
	}
}
