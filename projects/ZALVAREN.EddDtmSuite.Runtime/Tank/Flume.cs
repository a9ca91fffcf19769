/*
 * Loads a list of flow channels from XML and lets each channel work in a chosen flow unit. Each
 * Flume keeps its constants as strings from XML attributes. SelectUnit passes the coefficient and
 * minimum height for the chosen unit to DoubleParse and stores them, and Name, MinHeight, Formula,
 * FlowValue and CalcLinTable then read that selection. FlowValue and CalcLinTable hand the work to
 * FlowCalculator, passing the selected minimum height as the suppression height. FlowChannelList
 * applies one unit to every flume and builds selection lists from them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
    [Serializable()]
    public class FlowChannelList
    {
        /// <summary>
        /// Filled by the XML reader; it starts empty so the list methods still work on a list that
        /// was never loaded.
        /// </summary>
        public Flume[] Flumes;

        public FlowChannelList()
        {
            Flumes = new Flume[] { };
        }

        public void SelectUnit(FlowUnit selFlowUnit)
        {
            foreach (Flume f in Flumes)
                f.SelectUnit(selFlowUnit);
        }

        public static FlowChannelList CreateFromFile(String fileName)
        {
            // When the reader yields null, null is returned; otherwise every flume is switched to
            // FlowUnit.LpS so its selected values are filled before use.
            FlowChannelList list = (FlowChannelList)GenericSerialization.ReadObjectFromXml(fileName, typeof(FlowChannelList));
            if (list != null)
                list.SelectUnit(FlowUnit.LpS);

            return list;
        }

        /// <summary>
        /// Offers unit choices keyed by HART unit number for the given height unit: HeightUnit.m
        /// gives two entries, HeightUnit.ft three, and any other value an empty list.
        /// </summary>
        public SelectionList FlowUnitList(HeightUnit heightUnit)
        {
            UnitList unitList = new UnitList(UnitList.Table.HART);
            SelectionList list = new SelectionList();

            switch (heightUnit)
            {
                case HeightUnit.m:
                    list.Items.Add(new SelctionListItem(24, unitList.Unit(24)));      //m
                    list.Items.Add(new SelctionListItem(19, unitList.Unit(19)));      //dm
                    break;

                case HeightUnit.ft:
                    list.Items.Add(new SelctionListItem(26, unitList.Unit(26)));      //ft
                    list.Items.Add(new SelctionListItem(16, unitList.Unit(16)));      //in
                    list.Items.Add(new SelctionListItem(23, unitList.Unit(23)));      //mm
                    break;
            }

            return list;
        }

        public SelectionList FlumeSelectionList()
        {
            SelectionList list = new SelectionList();

            // Item keys are array indexes, so a selected key indexes Flumes directly.
            for (int i=0; i<Flumes.Length; i++)
                list.Items.Add(new SelctionListItem(i, Flumes[i].Name));

            return list;
        }

    }



    [Serializable()]
    public class Flume
    {
        /// <summary>
        /// Read from the application's current culture when the object is built, which
        /// XmlSerializer also does through this parameterless constructor.
        /// </summary>
        private string decimalCharacter;

        /// <summary>
        /// Numeric attributes stay strings written with '.'; they are parsed by
        /// DtmMethodsBase.DoubleParse when a unit is selected or a flow is computed, and are
        /// localized for display.
        /// </summary>
        [XmlAttribute]
        public string _nameUS;
        [XmlAttribute]
        public string _nameSI;
        [XmlAttribute]
        public string _k_lps;
        [XmlAttribute]
        public string _k_cmph;
        [XmlAttribute]
        public string _k_cfps;
        [XmlAttribute]
        public string _k_gpm;
        [XmlAttribute]
        public string _k_mgpd;
        [XmlAttribute]
        public string _exp;
        [XmlAttribute]
        public string _hmin_m;
        [XmlAttribute]
        public string _hmin_ft;

        /// <summary>
        /// Defaults in effect until SelectUnit runs: k = 1 and a minimum height of 0.
        /// </summary>
        private double selK = 1;
        private double selMinHeight = 0;
        private FlowUnit selFlowUnit = FlowUnit.LpS;


        public Flume() 
        {
            decimalCharacter = System.Windows.Forms.Application.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        public void SelectUnit(FlowUnit selFlowUnit)
        {
            this.selFlowUnit = selFlowUnit;
            // LpS and CMpH take the metric minimum height, and the other three units take the feet
            // one; a unit outside these five keeps the previous k and height, but Name then
            // returns ? and Formula an empty string.
            switch (selFlowUnit)
            { 
                case FlowUnit.LpS:
                    selK = DtmMethodsBase.DoubleParse(_k_lps);
                    selMinHeight = DtmMethodsBase.DoubleParse(_hmin_m);
                    break;
                case FlowUnit.CMpH:
                    selK = DtmMethodsBase.DoubleParse(_k_cmph);
                    selMinHeight = DtmMethodsBase.DoubleParse(_hmin_m);
                    break;
                case FlowUnit.CFpS:
                    selK = DtmMethodsBase.DoubleParse(_k_cfps);
                    selMinHeight = DtmMethodsBase.DoubleParse(_hmin_ft);
                    break;
                case FlowUnit.GpM:
                    selK = DtmMethodsBase.DoubleParse(_k_gpm);
                    selMinHeight = DtmMethodsBase.DoubleParse(_hmin_ft);
                    break;
                case FlowUnit.MGpD:
                    selK = DtmMethodsBase.DoubleParse(_k_mgpd);
                    selMinHeight = DtmMethodsBase.DoubleParse(_hmin_ft);
                    break;
            }
        }


        public string Name
        {
            get
            {
                switch (selFlowUnit)
                {
                    case FlowUnit.CMpH:
                    case FlowUnit.LpS:
                        // Only '.' is swapped for the culture's separator, so 0.5 shows as 0,5
                        // under a comma culture.
                        return _nameSI.Replace(".", decimalCharacter);
                    case FlowUnit.GpM:
                    case FlowUnit.MGpD:
                    case FlowUnit.CFpS:
                        return _nameUS.Replace(".", decimalCharacter);
                }
                return "?";
            }
        }

        public double MinHeight
        {
            get { return selMinHeight; }
        }

        // returns formula string using the decimal separator of the current culture
        public string Formula 
        {
            get 
            {
                string s = "";
                switch (selFlowUnit)
                { 
                    case FlowUnit.LpS:
                        s = localize(_k_lps) + " x h^" + localize(_exp);
                        break;

                    case FlowUnit.CMpH:
                        s = localize(_k_cmph) + " x h^" + localize(_exp);
                        break;

                    case FlowUnit.CFpS:
                        s = localize(_k_cfps) + " x h^" + localize(_exp);
                        break;

                    case FlowUnit.GpM:
                        s = localize(_k_gpm) + " x h^" + localize(_exp);
                        break;

                    case FlowUnit.MGpD:
                        s = localize(_k_mgpd) + " x h^" + localize(_exp);
                        break;
                }
                return s;
           }
        }

        public double FlowValue(double h)
        {
            // A new calculator is built on every call, so exp is parsed each time and a newly
            // selected unit takes effect at once.
            FlowCalculator calculator = new FlowCalculator(selK, DtmMethodsBase.DoubleParse(_exp));
            return calculator.FlowValue(h);
        }

        public FlowCalculator.CalculationResult CalcLinTable(double height100, out double[] heightPercent, out double[] linPercent)
        {
            FlowCalculator calculator = new FlowCalculator(selK, DtmMethodsBase.DoubleParse(_exp));
            // The minimum height acts as the suppression height, so the table has zero flow up to
            // it (see FlowCalculator.CalcLinTable).
            return calculator.CalcLinTable(height100, selMinHeight, out heightPercent, out linPercent);
        }

        private string localize(string num)
        {
            return num.Replace(".",decimalCharacter);
        }

    }
}
