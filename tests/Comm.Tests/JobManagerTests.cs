/*
 * Runs a one-parameter upload through JobManager against the DeviceStandIn bus. Two jobs are
 * queued, and the one already due is selected and polled until it is done. Its result is read back
 * as callback XML, and removing it leaves the other job queued. ReadJob keeps no state except its
 * packet: the first doJob call sends it and later calls only poll it, so the manager has to call
 * the job repeatedly.
 */
using DeviceStandIn;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Comm.Tests
{
    public class JobManagerTests
    {
        // A one-parameter read, polled the way the CommJob state machines are.
        private class ReadJob : CommJob
        {
            /// <summary>
            /// Null until the first doJob call; Release and GetSpecificData both use it, so they
            /// only work after the job has started.
            /// </summary>
            private CommPacket comm;

            public ReadJob(JobRequestData request, NetCommWrapper server) : base(request, server, null)
            {
                jobType = JobTypes.singleVvoParameterUpload;
            }

            protected override void doJob()
            {
                if (comm == null)
                {
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Asks for VVO 93 at index "0", which the test stores on the device as "20".
                    comm.AddParameter(0, 93, false, IndexBytes("0"));
                    comm.SendAsync();
                }
                else if (comm.PollAsync())
                {
                    // Only status 0 counts as success; any other status still ends the job, but
                    // unsuccessfully.
                    Success = comm.GetCommStatus() == 0;
                    jobDone = true;
                }
            }

            public override void Release()
            {
                comm.Release();
            }

            public override void GetSpecificData(ref CommServiceResult res)
            {
                res.SpecificData = new CsrSingleParameterUpload { Data = comm.GetDataString(0) };
            }
        }

        [Fact]
        public void QueuedJobRunsToDoneAndReportsItsResult()
        {
            DeviceBus bus = new DeviceBus();
            Device device = new Device { Address = "5" };
            device.SetVvo(false, 93, "0", "UBYTE", "20");
            bus.Devices.Add(device);
            InstanceVariables devData = new InstanceVariables(true);
            devData.Variables.Add(new InstanceVariable("TargetAddress", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "5" });
            NetCommWrapper server = new NetCommWrapper(new DtmContext(), "DE", devData, "", new TextProvider(""));
            server.SetCommunication(bus);

            JobManager jobs = new JobManager();
            // Ticks + 1 lies in the future, so this job is not due at selection. The job with
            // start time 1 is long due, and it sits at index 1 because it was added second.
            ReadJob later = new ReadJob(new JobRequestData { GuiId = "gui" }, server) { NextStartTime = System.DateTime.Now.Ticks + 1 };
            ReadJob first = new ReadJob(new JobRequestData { OwnerId = "owner", GuiId = "gui" }, server) { NextStartTime = 1 };
            jobs.Add(later);
            jobs.Add(first);

            // the job due first is selected, the one not yet due is left waiting
            Assert.Equal(1, jobs.SelectNextJob());
            // Bounded to ten rounds, so a stuck state machine fails the assertion below instead of
            // hanging the test.
            for (int i = 0; i < 10 && jobs.State != JobManager.JobManagerStates.jobDone; i++)
                jobs.DoJobs();
            Assert.Equal(JobManager.JobManagerStates.jobDone, jobs.State);

            CommServiceResult result = CommServiceResult.DeSerialize(jobs.GetServiceCallbackXml(jobs.CurrentJobIndex));
            Assert.Equal(1, result.Success);
            Assert.Equal("owner", result.OwnerId);
            Assert.Equal("20", ((CsrSingleParameterUpload)result.SpecificData).Data);

            // a one-shot job is not re-armed; removing it leaves the other one queued
            Assert.False(jobs.Suspend(0));
            // Suspend returned false for the one-shot job, so Remove drops it, the manager goes
            // back to noJobSelected and the waiting job moves to index 0.
            jobs.Remove();
            Assert.Equal(JobManager.JobManagerStates.noJobSelected, jobs.State);
            Assert.Same(later, jobs.Items[0]);
        }
    }
}
