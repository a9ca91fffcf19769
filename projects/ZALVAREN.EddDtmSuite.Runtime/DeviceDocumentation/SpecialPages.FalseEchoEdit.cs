/*
 * Builds a documentation parameter holding a four-column table of false-echo entries (ID, start,
 * end, amplitude) from device variables, and appends it to the given parent element. First it
 * resolves the unit used in the start and end headers. Then the platform picks the data source: P2
 * deserializes the FalseSignal variable, and P3 reads one field of the EchoData string. The
 * parameter is attached only when deserialization returns an object.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using Microsoft.Win32;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class SpecialPages
    {
        //Störechos editieren.
        private void stoerEditieren(string sPageName, SXmlElement parentElement,int BlockNo)
        {
            int tmpMus = VariablesAccess.GetIntValue("DeviceUnit");
            // A zero device unit falls back to the physical value unit variable, and that second
            // value is used even if it is also zero.
            if (tmpMus == 0)
            {
                tmpMus = VariablesAccess.GetIntValue("DeviceUnits_PhysicalValueUnit");
            }

            // With the PB table selected, the code is mapped to its HART equivalent, because the
            // unit text is always looked up in the HART list below.
            UnitList tmpUList = new UnitList(context.TypeData.UnitTableSelection);
            if (context.TypeData.UnitTableSelection == "PB")
            {
                tmpMus = tmpUList.GetHartUnit(tmpMus);
            }
            tmpUList = new UnitList("HART");
            string Munit = tmpUList.Unit(tmpMus);

            SXmlElement xmlPar = new SXmlElement("Parameter");
            Documentation.AddAttribute("Name", "FalseSignal", xmlPar);
            Documentation.AddAttribute("Text", dictionary.Text("2113"), xmlPar);
            Documentation.AddAttribute("Visible", true.ToString(), xmlPar);
            Documentation.AddAttribute("Synchronized", true.ToString(), xmlPar);
            SXmlElement xmlTab = new SXmlElement("Table");
            Documentation.AddAttribute("Name", "FalseSignalDataTable", xmlTab);
            Documentation.AddAttribute("Visible", true.ToString(), xmlTab);
            SXmlElement xmlCol = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "ID", xmlCol);
            Documentation.AddAttribute("Text", dictionary.Text("2709"), xmlCol);
            SXmlElement xmlCol_1 = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "Start", xmlCol_1);
            // The resolved unit text appears only in the Start and End headers; the amplitude
            // header always shows dB.
            Documentation.AddAttribute("Text", dictionary.Text("2827") + " [" + Munit + "]", xmlCol_1);
            SXmlElement xmlCol_2 = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "End", xmlCol_2);
            Documentation.AddAttribute("Text", dictionary.Text("2086") + " [" + Munit + "]", xmlCol_2);
            SXmlElement xmlCol_3 = new SXmlElement("Column");
            Documentation.AddAttribute("Name", "Amplitude", xmlCol_3);
            Documentation.AddAttribute("Text", dictionary.Text("2706") + " [dB]", xmlCol_3);

            // Platform values other than P2 and P3 add nothing to the parent element.
            if (context.Plattform == "P2")
            {
                //Störechos
                EchodatenType falseSignal = EchodatenType.DeSerialize(VariablesAccess.GetValue("FalseSignal"));

                if (falseSignal != null)
                {
                    // The loop is bounded by AnzahlEchos, not by the array length, so the array
                    // must hold at least that many elements or indexing throws.
                    int falseSignalAnzahl = falseSignal.AnzahlEchos;
                    StoerEchoDataElement[] falseSignalTab = falseSignal.EchoDatenSE;

                    //FalseSignalTab
                    for (int i = 0; i < falseSignalAnzahl; i++)
                    {
                        // Start and end are converted from unit code 48 into the resolved unit so
                        // they match the column headers; amplitude is written unconverted.
                        double Anfang_db = UnitConversionTable.ConvertUnit(falseSignalTab[i].Anfang, 48, tmpMus);
                        double Ende_db = UnitConversionTable.ConvertUnit(falseSignalTab[i].Ende, 48, tmpMus);
                        // Each row gets a 1-based suffix and label, so entry 0 becomes
                        // FalseSignalDataID1 with text "1"; distances use two decimals, amplitude
                        // one.
                        AddParameter("FalseSignalDataID" + (i + 1), (i + 1).ToString(), falseSignalTab[i].IdNr.ToString(), xmlCol);
                        AddParameter("FalseSignalDataStart" + (i + 1), (i + 1).ToString(), Anfang_db.ToString("0.00"), xmlCol_1);
                        AddParameter("FalseSignalDataEnd" + (i + 1), (i + 1).ToString(), Ende_db.ToString("0.00"), xmlCol_2);
                        AddParameter("FalseSignalDataAmp" + (i + 1), (i + 1).ToString(), falseSignalTab[i].Amp.ToString("0.0"), xmlCol_3);

                    }

                    //Table html erzeugen
                    xmlTab.AddElement(xmlCol);
                    // Columns are added in a fixed order, which sets the table's column order: ID,
                    // start, end, amplitude.
                    xmlTab.AddElement(xmlCol_1);
                    xmlTab.AddElement(xmlCol_2);
                    xmlTab.AddElement(xmlCol_3);

                    xmlPar.AddElement(xmlTab);
                    // The parameter is attached only after all rows are filled, even when the
                    // count is zero, which gives an empty table.
                    parentElement.AddElement(xmlPar);
                }
            }
            else if (context.Plattform == "P3")
            {
                string AblageparameterString = VariablesAccess.GetValue("EchoData");
                // The value is split on '#', and at least three fields are required. For "a#b#c",
                // field index 2 is "c", and that field is deserialized.
                string[] ablageparameter = AblageparameterString.Split(new char[] { '#' });
                if (ablageparameter.Length >= 3)
                {
                    FalseSignalsDataP3 falseSignalP3 = FalseSignalsDataP3.DeSerialize(ablageparameter[2]);
                    if (falseSignalP3 != null)
                    {
                        int falseSignalCount = falseSignalP3.FalseSignalsCount;
                        FalseSignalDataElementP3[] falseSignalsP3 = falseSignalP3.FalseSignalDataP3;

                        for (int i = 0; i < falseSignalCount; i++)
                        {
                            // Unlike P2, begin and end are written as stored, with no unit
                            // conversion.
                            AddParameter("FalseSignalDataID" + (i + 1), (i + 1).ToString(), falseSignalsP3[i].IdNr.ToString(), xmlCol);
                            AddParameter("FalseSignalDataStart" + (i + 1), (i + 1).ToString(), falseSignalsP3[i].Begin.ToString("0.00"), xmlCol_1);
                            AddParameter("FalseSignalDataEnd" + (i + 1), (i + 1).ToString(), falseSignalsP3[i].End.ToString("0.00"), xmlCol_2);
                            AddParameter("FalseSignalDataAmp" + (i + 1), (i + 1).ToString(), falseSignalsP3[i].Amplitude.ToString("0.0"), xmlCol_3);
                        }

                        //Table html erzeugen
                        xmlTab.AddElement(xmlCol);
                        xmlTab.AddElement(xmlCol_1);
                        xmlTab.AddElement(xmlCol_2);
                        xmlTab.AddElement(xmlCol_3);

                        xmlPar.AddElement(xmlTab);
                        // Same attach order as P2: fill the columns, build the table, then add the
                        // parameter to the parent.
                        parentElement.AddElement(xmlPar);
                    }
                }
            }
        }
    }
}
