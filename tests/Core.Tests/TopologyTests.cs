using System;
using System.Collections.Generic;
using Jigfdt.Fdt100;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

namespace Core.Tests
{
    public class TopologyTests
    {
        // Frame whose topology has one parent DTM above "child".
        class Topology : FakeFrame, IFdtTopology
        {
            /// <summary>
            /// Returned for the tag usb1; null when not set, as in ChildrenOfAChannel.
            /// </summary>
            public IDtm Parent;
            /// <summary>
            /// Every released system tag is recorded, so a test can check the borrowed parent DTM
            /// was given back.
            /// </summary>
            public List<string> Released = new List<string>();
            /// <summary>
            /// For child the parent list holds one node, usb1; any other tag gets an empty FDT
            /// element.
            /// </summary>
            public string GetParentNodes(string systemTag) { return systemTag == "child" ? "<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmNodes><DtmNode fdt:systemTag=\"usb1\"/></DtmNodes></FDT>" : "<FDT/>"; }
            public IDtm GetDtmForSystemTag(string systemTag) { return systemTag == "usb1" ? Parent : null; }
            public bool ReleaseDtmForSystemTag(string systemTag) { Released.Add(systemTag); return true; }
            public string CreateChild(string deviceType, string channelPath) { throw new NotSupportedException(); }
            public bool DeleteChild(string systemTag, string channelPath) { throw new NotSupportedException(); }
            public string GetChildNodes(string systemTag, string channelPath)
            {
                // Any other path, such as usb1/HART, gets a list without children.
                return channelPath != "usb1/VVOCommunication" ? "<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"/>" :
                    "<FDT xmlns=\"x-schema:DTMSystemTagListSchema.xml\"><DtmChildList><DtmSystemTagList><DtmSystemTag systemTag=\"s1\"/><DtmSystemTag systemTag=\"s2\"/></DtmSystemTagList></DtmChildList></FDT>";
            }
            public string GetDtmInfoList() { throw new NotSupportedException(); }
            public bool MoveChild(string systemTag, string destinationchannelPath) { throw new NotSupportedException(); }
        }

        // A USB communication DTM as parent.
        class UsbDtm : IDtm, IDtmInformation
        {
            /// <summary>
            /// Its information gives manufacturer 98 and device type 240000; every other member of
            /// IDtm answers with a constant.
            /// </summary>
            public string GetInformation() { return "<FDT><DtmInfo><DtmDeviceTypes><fdt:DtmDeviceType xmlns:fdt=\"x\" manufacturerId=\"98\" deviceTypeId=\"240000\"/></DtmDeviceTypes></DtmInfo></FDT>"; }
            public bool Config(string userInfo) { return true; }
            public bool Environment(string systemTag, IFdtContainer container) { return true; }
            public string GetFunctions(string operationState) { return ""; }
            public bool InitNew(string deviceType) { return true; }
            public bool InvokeFunctionRequest(string invokeId, string functionCall) { return false; }
            public bool PrepareToDelete() { return true; }
            public bool PrepareToRelease() { return true; }
            public bool PrepareToReleaseCommunication() { return true; }
            public bool PrivateDialogEnabled(bool enabled) { return true; }
            public bool ReleaseCommunication() { return true; }
            public bool SetCommunication(IFdtCommunication communication) { return true; }
            public bool SetLanguage(int languageId) { return true; }
        }

        [Fact]
        public void DeviceTypeOfTheParentComesFromItsInformation()
        {
            Topology frame = new Topology { Parent = new UsbDtm() };
            DtmContext context = new DtmContext();
            context.FdtContainer = frame;
            context.DtmSystemTag = "child";

            // The parent is found through GetParentNodes for the context's system tag child.
            string parent = ParentDtm.GetParentDtmSystemTag(context);
            uint manufacturer, deviceType;
            string subType;
            // Fetches the parent DTM from the frame by its tag, reads its information and parses
            // the device type attributes into the out values.
            ParentDtm.GetParentDtmDeviceTypeId(context, parent, out manufacturer, out deviceType, out subType);

            Assert.Equal("usb1", parent);
            Assert.Equal(98u, manufacturer);
            // 0x3A980 is 240000 in hex, the deviceTypeId in UsbDtm's information.
            Assert.Equal(0x3A980u, deviceType);
            // The information has no sub type, which gives an empty string.
            Assert.Equal("", subType);
            // The parent fetched for the device type is released exactly once afterwards.
            Assert.Equal(new[] { "usb1" }, frame.Released.ToArray());
            Assert.Contains("deviceTypeId=\"240000\"", ParentDtm.GetInfoXml(context));
        }

        // The children of a channel are asked for with the channel path "systemTag/channelId".
        [Fact]
        public void ChildrenOfAChannel()
        {
            DtmContext context = new DtmContext();
            context.FdtContainer = new Topology();
            // The path built from usb1 and VVOCommunication is the one Topology answers with s1
            // and s2, in that order.
            Assert.Equal(new[] { "s1", "s2" }, new FdtChildList("usb1", "VVOCommunication", context).ChildList);
            // For HART the path matches nothing and the child list is empty rather than null.
            Assert.Empty(new FdtChildList("usb1", "HART", context).ChildList);
        }
    }
}
