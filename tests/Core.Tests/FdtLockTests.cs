/*
 * Checks how FdtLock asks the frame for the data set lock and how it records which sources asked
 * for it.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Core.Tests
{
    public class FdtLockTests
    {
        [Fact]
        public void LockIsTakenFromAndGivenBackToTheFrame()
        {
            FakeFrame frame = new FakeFrame();
            FdtLock fdtLock = new FdtLock(frame, "tag1");
            Assert.True(fdtLock.GetLock(FdtLock.LockSrc.lockedByUpload));
            Assert.True(fdtLock.GetLock(FdtLock.LockSrc.ApplicationInterface));
            // Both sources are recorded together as 0x0005, yet the frame was asked only once, as
            // the single Lock call shows.
            Assert.Equal(0x0005, fdtLock.LockedBy);
            Assert.True(fdtLock.UnlockData());
            Assert.False(fdtLock.DataLocked);
            // Unlocking clears DataLocked and hands the lock back to the frame once.
            Assert.Equal(new[] { "Lock tag1", "Unlock tag1" }, frame.Calls.ToArray());
        }

        // A refused lock keeps the data unlocked but still records who asked.
        [Fact]
        public void RefusedLockRecordsTheSource()
        {
            FakeFrame frame = new FakeFrame { GrantLock = false };
            FdtLock fdtLock = new FdtLock(frame, "tag1");
            Assert.False(fdtLock.GetLock(FdtLock.LockSrc.lockedByDownload));
            Assert.False(fdtLock.DataLocked);
            // Even though refused, the asking source is recorded as 0x0002.
            Assert.Equal(0x0002, fdtLock.LockedBy);
            Assert.True(fdtLock.UnlockData());
            // Unlocking after a refused lock returns true without calling the frame's
            // UnlockDataSet, so Calls holds only the Lock.
            Assert.Single(frame.Calls);
        }
    }
}
