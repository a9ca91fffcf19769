/*
 * Builds blocks in the instance data from block definition objects. CreateBlock maps the class of
 * the definition to a block type code, finds or creates the BlockGroup for that type, and drops
 * any block with the same number. The new block first gets a variable for every described
 * parameter of that type, set from Default, and an array when the Array property yields a length.
 * The definition's own entries then overwrite those values, filtered by the SubDeviceType
 * variable. SetMstDefaultValues writes the standard function block values back into an existing FB
 * block.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Creates a block (EB, FB, AB, MB, TB, CB, LT, PB) in the instance data: one variable for
    /// each parameter of the device description with that BlockType, set to its Default, then
    /// the values of the block definition on top.
    /// </summary>
    public class BlockBuilder
    {
        /// <summary>
        /// Receives the new blocks through its Groups collection.
        /// </summary>
        public InstanceVariables variables;
        /// <summary>
        /// Parameter descriptions of the device. When this is null, a block holds only the entries
        /// of its definition.
        /// </summary>
        private Parameters parameters;

        public BlockBuilder(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateBlock(int blockNo, object blockDef)
        {
            // Uses the defaultData status, so the new block is not marked modified.
            CreateBlock(blockNo, blockDef, InstanceVariables.InstanceDataStatusTypes.defaultData);
        }

        /// <summary>
        /// Replaces block blockNo of the definition's block type by a new one whose variables get
        /// the given status; any status but defaultData marks them modified.
        /// </summary>
        public void CreateBlock(int blockNo, object blockDef, InstanceVariables.InstanceDataStatusTypes status)
        {
            string blockType;
            BlockParameterCollection items;
            // A derived definition such as BlockDefFbDifference matches the branch of its base
            // type, and BlockDefFBC6X is filed as FB as well. Any other object, null included,
            // throws before the instance data is touched.
            if (blockDef is BlockDefEB) { blockType = "EB"; items = ((BlockDefEB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefFB) { blockType = "FB"; items = ((BlockDefFB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefFBC6X) { blockType = "FB"; items = ((BlockDefFBC6X)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefAB) { blockType = "AB"; items = ((BlockDefAB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefMB) { blockType = "MB"; items = ((BlockDefMB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefTB) { blockType = "TB"; items = ((BlockDefTB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefCB) { blockType = "CB"; items = ((BlockDefCB)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefLT) { blockType = "LT"; items = ((BlockDefLT)blockDef).GetBlockParameter(); }
            else if (blockDef is BlockDefPB) { blockType = "PB"; items = ((BlockDefPB)blockDef).GetBlockParameter(); }
            else throw new ArgumentException("No block definition: " + (blockDef == null ? "null" : blockDef.GetType().Name));

            BlockGroup group = variables.Groups.GetItemByType(blockType);
            if (group == null)
            {
                group = new BlockGroup(blockType);
                variables.Groups.Add(group);
            }
            // Blocks are keyed by their number as text, so creating the same number twice replaces
            // the block instead of duplicating it. For example, a second CreateBlock(3, ...) for
            // FB removes the first block 3 together with all its values.
            Block old = group.Blocks.GetItemByName(blockNo.ToString());
            if (old != null) group.Blocks.Remove(old);

            Block block = new Block(blockNo);
            block.BlockType = blockType;
            if (parameters != null)
            {
                foreach (Parameter par in parameters.Items)
                {
                    // The block type is read without context and falls back to "none", so a
                    // parameter without a BlockType never joins any block.
                    if ((string)par.GetPropertyValue("BlockType", null, null, null, "", 0, "none") != blockType) continue;
                    InstanceVariable v;
                    // The Array property is evaluated for this block number, so its length may
                    // differ between blocks. Its text must parse as an integer, or int.Parse
                    // throws.
                    object arrayLength = par.GetPropertyValue("Array", null, variables, null, blockType, blockNo, null);
                    if (arrayLength != null)
                    {
                        v = new InstanceVariableArray(par.Name, par.DtmDataType);
                        v.BlockNo = blockNo;
                        v.BlockType = blockType;
                        ((InstanceVariableArray)v).InitVariableArray(int.Parse(arrayLength.ToString()));
                    }
                    else
                        v = new InstanceVariable(par.Name, par.DtmDataType, blockNo, blockType);
                    // Default is evaluated in the context of this block and stored as text, ""
                    // when absent.
                    v.ValueStr = par.GetPropertyValue("Default", null, variables, null, blockType, blockNo, "").ToString();
                    block.Variables.Add(v);
                }
            }

            // SubDeviceType is read outside any block. Without it the device type is "", which
            // matches only items marked "*" and items whose type list has an empty entry.
            string deviceType = variables.GetVariable("SubDeviceType") == null ? "" : variables.GetVariable("SubDeviceType").ValueStr;
            foreach (BlockParameter item in items)
            {
                // DeviceTypes is either "*" for every device or a list split on commas and
                // semicolons. For example, "A;B" keeps the item for SubDeviceType "B" but not for
                // "C". Entries are compared exactly, so a space next to a name prevents the match.
                if (item.DeviceTypes != "*" && Array.IndexOf(item.DeviceTypes.Split(',', ';'), deviceType) < 0) continue;
                InstanceVariable v = block.Variables.GetItemByID(item.Name);
                // A definition entry with no matching described parameter is still added, as an
                // Ascii variable.
                if (v == null)
                {
                    v = new InstanceVariable(item.Name, InstanceVariables.InstanceDataTypes.Ascii, blockNo, blockType);
                    block.Variables.Add(v);
                }
                // The value from the definition overrides the Default set above.
                v.ValueStr = item.DefaultValue;
            }
            // The status is applied once all values are written, so it covers description and
            // definition entries alike.
            block.SetStatus(status, status != InstanceVariables.InstanceDataStatusTypes.defaultData);
            // The block is added to its group only after it is fully built.
            group.Blocks.Add(block);
        }

        /// <summary>
        /// Sets the adjustment and value selection of measuring point blockNo back to the
        /// defaults of a standard measuring point; type, source and tag stay.
        /// </summary>
        public static void SetMstDefaultValues(int blockNo, InstanceVariables variables)
        {
            // A new standard FB definition supplies the reference values on every call.
            foreach (BlockParameter item in new BlockDefFbStandard(1, 0, "").GetBlockParameter())
            {
                if (item.Name == "FbType" || item.Name == "FbTag" || item.Name == "FbSourceBlock" || item.Name == "FbSourceType") continue;
                InstanceVariable v = variables.GetVariable(item.Name, "FB", blockNo);
                // Missing variables and values already at their default are skipped, so
                // SetOfflineChanged marks only values that actually change.
                if (v == null || v.ValueStr == item.DefaultValue) continue;
                v.ValueStr = item.DefaultValue;
                v.SetOfflineChanged();
            }
        }
    }
}
