/*
 * Checks how IndexRangeTable maps a VVO3 index to a slot and index for PB_DPV1, to an index for
 * FF, or to a command number for HART, using the ranges given by AddItem.
 */
using Xunit;
using ZALVAREN.Comtest;

namespace Comtest.Tests
{
	public class IndexRangeTableTests
	{
		[Fact]
		public void Vvo3IndexMapsToPbFfAndHart()
		{
			IndexRangeTable pb = new IndexRangeTable("PB_DPV1");
			pb.AddItem("PB-PB", 400, 1, 16);
			pb.GetSlotIndex(410, out int slot, out int index);
			// 410 lies 10 above the range start 400, and that is added to the slot's first index
			// 16, giving slot 1, index 26.
			Assert.Equal((1, 26), (slot, index));

			IndexRangeTable ff = new IndexRangeTable("FF");
			ff.AddItem("TB1", 1000, 2000);
			ff.GetFFIndex(1005, out int ffIndex);
			Assert.Equal(2005, ffIndex);

			IndexRangeTable hart = new IndexRangeTable("HART");
			hart.AddItem("VVO3", 0);
			hart.AddItem("HART-CMD", 2000);
			hart.GetHartCmd(2003, out int cmd, out bool isCmd);
			Assert.True(isCmd);
			Assert.Equal(3, cmd);
			hart.GetHartCmd(100, out cmd, out isCmd);
			Assert.False(isCmd);
		}

		[Fact]
		public void PbRangesAddedOutOfOrderAndIndexWrapsToNextSlot()
		{
			IndexRangeTable pb = new IndexRangeTable("PB_DPV1");
			pb.AddItem("PB-TB", 600, 2, 100);
			pb.AddItem("PB-PB", 400, 1, 16);
			pb.GetSlotIndex(599, out int slot, out int index);
			// Ranges are matched by their start index whatever order they were added in: 599 - 400
			// + 16 = 215 in slot 1.
			Assert.Equal((1, 215), (slot, index));
			pb.GetSlotIndex(800, out slot, out index);
			// 800 - 600 + 100 = 300 overflows the slot, and the expected 45 in slot 3 equals 300 -
			// 255 carried into the next slot.
			Assert.Equal((3, 45), (slot, index));
		}

		[Fact]
		public void FfRangeWithListedParametersMapsOnlyThose()
		{
			IndexRangeTable ff = new IndexRangeTable("FF");
			ff.AddItem("TB1", 1000, 2000);
			ff.AddItem("TB2", 1500, 3000, "1510,1520");
			Assert.True(ff.ChkFFIndexDirectlyAccessable(1520));
			ff.GetFFIndex(1520, out int ffIndex);
			// Only listed indexes map, each to its position in the list after 3000; 1520 is second
			// in the list, so it maps to 3001.
			Assert.Equal(3001, ffIndex);
			Assert.False(ff.ChkFFIndexDirectlyAccessable(1515));
		}

		[Fact]
		public void HartCommandsFrom256AreNotCommands()
		{
			IndexRangeTable hart = new IndexRangeTable("HART");
			hart.AddItem("HART-CMD", 2000);
			hart.GetHartCmd(2256, out int cmd, out bool isCmd);
			// 2256 - 2000 = 256 is outside the command numbers, so isCmd is false.
			Assert.False(isCmd);
		}
	}
}
