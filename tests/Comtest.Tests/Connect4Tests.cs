using System;
using Xunit;
using ZALVAREN.Comtest;

namespace Comtest.Tests
{
	public class Connect4Tests : IDisposable
	{
		public Connect4Tests()
		{
			// Adapter list of the VvoUsbComm stand-in: "serial,vendorId,productId;..."
			Environment.SetEnvironmentVariable("VVOUSBCOMM_CONNECTS", "12345678,6383,4660;87654321,6383,4661");
		}

		public void Dispose()
		{
			// Clears the variable so no later test sees this adapter list.
			Environment.SetEnvironmentVariable("VVOUSBCOMM_CONNECTS", null);
		}

		[Fact]
		public void AdapterWithAskedSerialNumberOpensWithItsIds()
		{
			Connect4 connect = new Connect4(87654321);
			Assert.Equal("", connect.LastError);
			Assert.Equal(87654321, connect.ActualSerialNumber);
			Assert.Equal((ushort)6383, connect.usbVendorId);
			Assert.Equal((ushort)4661, connect.usbProductId);
			connect.Close();
		}

		[Fact]
		public void NoAdapterGivesNoConnectFound()
		{
			Environment.SetEnvironmentVariable("VVOUSBCOMM_CONNECTS", null);
			// Errors are reported through LastError rather than thrown.
			Assert.Equal("No CONNECT found", new Connect4(0).LastError);
		}

		[Fact]
		public void OpenAdapterIsInUseUntilClosed()
		{
			Connect4 first = new Connect4(12345678);
			Assert.Equal("CONNECT in use", new Connect4(12345678).LastError);
			first.Close();
			Connect4 again = new Connect4(12345678);
			Assert.Equal("", again.LastError);
			again.Close();
		}
	}
}
