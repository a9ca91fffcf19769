namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// Output block (AB) of the given type fed by the given source block. Types: 1 relay,
    /// 3 current, 5 discrete, 6 failure signal, 8 relay pulse, 10 current pulse, 13 relay tendency.
    /// </summary>
    public class BlockDefAB
    {
        /// <summary>Output types (AbType) of the relay, power, current, pulse and PFM outputs.</summary>
        public enum ABTypes { Relais = 1, Power = 2, Current = 3, Impuls = 8, PFM = 10 }

        /// <summary>Current output modes (AbCurrentModeSel); 33 is the standard 4-20 mA.</summary>
        public enum AbOutputModes { Normal_4_20 = 33, Reverse_20_4 = 34, Normal_0_20 = 35, Reverse_20_0 = 36, Extended_02_5_to_21_5 = 37, Extended_21_5_to_02_5 = 38 }

        /// <summary>Failure signal of an output (AbFalseSignalSel); 1 is 22 mA and 5 is 20.5 mA.</summary>
        public enum AbFailureSignalModes { LastValue = 0, ZSTrenn = 2, Low = 3, Low1_8 = 4, High1_8 = 6 }

        /// <summary>Value an output follows (AbValueSel).</summary>
        public enum AbValueModes { FailureSignal = 0, Scaled = 1, SIL = 2 }

        /// <summary>Relay modes (AbRelaisModeSel); 5 is the tendency, 12 the pulse and 13 on the pump modes.</summary>
        public enum AbRelaisModes
        {
            Failure = 0, Direct = 1, AboveThreshold = 2, MinimumTime = 3, MaximumTime = 4, LevelIndependent0_100 = 6,
            LevelIndependent100_0 = 7, Inside = 8, Outside = 9, FunctionTest = 10, AlwaysOn = 11, OverFillproof05 = 30, OverFillproof20 = 31
        }

        /// <summary>Value a display output shows.</summary>
        public enum DisplayValues { Value = 0, Scaled = 1, Height = 2, ThresholdDistance = 3, SIL = 4 }

        protected BlockParameterCollection Items;

        public BlockDefAB(string abType, string source)
        {
            Items = new BlockParameterCollection();
            Items.Add(new BlockParameter("AbType", abType));
            Items.Add(new BlockParameter("AbSourceBlock", source));
        }

        public BlockParameterCollection GetBlockParameter()
        {
            return Items;
        }
    }
}
