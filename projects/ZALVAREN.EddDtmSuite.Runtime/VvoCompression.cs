/*
 * Turns raw bytes into an array of 0/1 bit values and reads signed, variable-width fields back out
 * of such an array. byteToBits writes eight entries per byte into a shared short array, and
 * calcDiff later reads one field from that array, starting at a given bit position. Each field's
 * width and the offset it adds come from the diffBits and offset tables, which the constructor
 * fills before any decoding can use them. Hex formatting helpers and a log writer to compress.log
 * support these steps.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class VvoCompression
    {
        /// <summary>
        /// Field width in bits, counting the sign bit, indexed [cuType, cptyp]: row 0 holds 2, 3, 8
        /// and row 1 holds 3, 5, 12.
        /// </summary>
        private short[,] diffBits;
        /// <summary>
        /// Added to the magnitude so each wider field starts just past the narrower one in the same
        /// row: row 0 yields -2..1, then 2..5 and -6..-3, then 6..133 and -134..-7.
        /// </summary>
        private short[,] offset;
        /// <summary>
        /// The values 0 and 1 match the two rows of diffBits and offset.
        /// </summary>
        private const short typ8 = 0;
        private const short typ12 = 1;

        /// <summary>
        /// Decodes one field that starts at bitPos in bits: a sign bit, then AnzBits-1 magnitude
        /// bits, most significant first.
        /// </summary>
        private short calcDiff(ref short[] bits, int bitPos, short cuType, short cptyp)
        {
            int result = default;
            short AnzBits = default;
            short i;
            AnzBits = diffBits[cuType, cptyp];
            // A zero sign bit gives a non-negative value, so the plain magnitude plus the offset
            // is returned.
            if (bits[bitPos] == 0)
            {
                var loopTo = (short)(AnzBits - 2);
                // i = 0 reads the field's last bit as the weight-1 bit. With cuType 0 and cptyp 1
                // (width 3, offset 2), bits 0,1,0 give 2 + 2 = 4.
                for (i = 0; i <= loopTo; i++)
                    result = Conversions.ToInteger((result + ((bits[bitPos - 1 + AnzBits - i] != 0 ? 1 : 0) * System.Math.Pow(2.0, i))));
                result = result + offset[cuType, cptyp];
            }
            else
            {
                // Negative branch: each magnitude bit is inverted, then 1 is added and the sum
                // negated. With width 3 and offset 2, bits 1,1,1 give -(0 + 1) - 2 = -3, and bits
                // 1,0,0 give -(3 + 1) - 2 = -6.
                var loopTo1 = (short)(AnzBits - 2);
                for (i = 0; i <= loopTo1; i++)
                    result = Conversions.ToInteger((result + ((bits[bitPos - 1 + AnzBits - i] != 0 ? 0 : 1) * System.Math.Pow(2.0, i))));
                result = result + 1;
                result = 0 - result;
                result = result - offset[cuType, cptyp];
            }

            // The widest table entry (12 bits, offset 20) yields -2068..2067, which fits in a
            // short.
            return (short)result;
        }

        /// <summary>
        /// Writes the byte as eight 0/1 entries at bits[bitNr..bitNr+7], most significant bit
        /// first. For example, 0xA5 becomes 1,0,1,0,0,1,0,1.
        /// </summary>
        private void byteToBits(byte by, ref short[] bits, int bitNr)
        {
            string sbin = default;
            // Padding to two digits keeps Left and Right on separate nibbles, so 5 becomes "05"
            // and not a lone "5".
            string hex = formatHex(by, 2);
            int i;
            string hexi;
            hexi = (Strings.Left(hex, 1));
            if (Operators.CompareString(hexi, "0", false) == 0)
                sbin = "0000";
            else if (Operators.CompareString(hexi, "1", false) == 0)
                sbin = "0001";
            else if (Operators.CompareString(hexi, "2", false) == 0)
                sbin = "0010";
            else if (Operators.CompareString(hexi, "3", false) == 0)
                sbin = "0011";
            else if (Operators.CompareString(hexi, "4", false) == 0)
                sbin = "0100";
            else if (Operators.CompareString(hexi, "5", false) == 0)
                sbin = "0101";
            else if (Operators.CompareString(hexi, "6", false) == 0)
                sbin = "0110";
            else if (Operators.CompareString(hexi, "7", false) == 0)
                sbin = "0111";
            else if (Operators.CompareString(hexi, "8", false) == 0)
                sbin = "1000";
            else if (Operators.CompareString(hexi, "9", false) == 0)
                sbin = "1001";
            else if (Operators.CompareString(hexi, "A", false) == 0)
                sbin = "1010";
            else if (Operators.CompareString(hexi, "B", false) == 0)
                sbin = "1011";
            else if (Operators.CompareString(hexi, "C", false) == 0)
                sbin = "1100";
            else if (Operators.CompareString(hexi, "D", false) == 0)
                sbin = "1101";
            else if (Operators.CompareString(hexi, "E", false) == 0)
                sbin = "1110";
            else if (Operators.CompareString(hexi, "F", false) == 0)
                sbin = "1111";
            // The first character of sbin is the nibble's top bit, so it lands at the lowest array
            // index.
            var loopTo = (short)4;
            for (i = 1; i <= loopTo; i++)
                bits[bitNr + i - 1] = Conversions.ToShort(Interaction.IIf(Operators.CompareString(Strings.Mid(sbin, i, 1), "0", false) == 0, 0, 1));
            hexi = (Strings.Right(hex, 1));
            if (Operators.CompareString(hexi, "0", false) == 0)
                sbin = "0000";
            else if (Operators.CompareString(hexi, "1", false) == 0)
                sbin = "0001";
            else if (Operators.CompareString(hexi, "2", false) == 0)
                sbin = "0010";
            else if (Operators.CompareString(hexi, "3", false) == 0)
                sbin = "0011";
            else if (Operators.CompareString(hexi, "4", false) == 0)
                sbin = "0100";
            else if (Operators.CompareString(hexi, "5", false) == 0)
                sbin = "0101";
            else if (Operators.CompareString(hexi, "6", false) == 0)
                sbin = "0110";
            else if (Operators.CompareString(hexi, "7", false) == 0)
                sbin = "0111";
            else if (Operators.CompareString(hexi, "8", false) == 0)
                sbin = "1000";
            else if (Operators.CompareString(hexi, "9", false) == 0)
                sbin = "1001";
            else if (Operators.CompareString(hexi, "A", false) == 0)
                sbin = "1010";
            else if (Operators.CompareString(hexi, "B", false) == 0)
                sbin = "1011";
            else if (Operators.CompareString(hexi, "C", false) == 0)
                sbin = "1100";
            else if (Operators.CompareString(hexi, "D", false) == 0)
                sbin = "1101";
            else if (Operators.CompareString(hexi, "E", false) == 0)
                sbin = "1110";
            else if (Operators.CompareString(hexi, "F", false) == 0)
                sbin = "1111";
            // The low nibble goes four entries further on, at bitNr+4 to bitNr+7.
            var loopTo1 = (short)4;
            for (i = 1; i <= loopTo1; i++)
                bits[bitNr + i - 1 + 4] = Conversions.ToShort(Interaction.IIf(Operators.CompareString(Strings.Mid(sbin, i, 1), "0", false) == 0, 0, 1));
        }

        /// <summary>
        /// Fills the width and offset tables that calcDiff looks up.
        /// </summary>
        private void class_Initialize_Renamed()
        {
            diffBits = new short[2, 3];
            diffBits[0, 0] = 2;
            diffBits[0, 1] = 3;
            diffBits[0, 2] = 8;
            diffBits[1, 0] = 3;
            diffBits[1, 1] = 5;
            diffBits[1, 2] = 12;
            offset = new short[2, 3];
            offset[0, 0] = 0;
            offset[0, 1] = 2;
            offset[0, 2] = 6;
            offset[1, 0] = 0;
            offset[1, 1] = 4;
            offset[1, 2] = 20;
        }

        public VvoCompression()
        {
            diffBits = new short[2, 3];
            offset = new short[2, 3];
            // This call fills the tables that calcDiff needs.
            class_Initialize_Renamed();
        }

        /// <summary>
        /// Gives exactly four uppercase hex digits. Longer results keep the last four, so -1
        /// becomes "FFFF", and shorter ones are left-padded, so 255 becomes "00FF".
        /// </summary>
        private string formatHexInt(int num)
        {
            string sh;
            sh = Conversion.Hex(num);
            if (Strings.Len(sh) > 4)
                sh = Strings.Right(sh, 4);
            if (Strings.Len(sh) < 4)
                sh = new string('0', 4 - Strings.Len(sh)) + sh;
            return Strings.UCase(sh);
        }

        /// <summary>
        /// Only pads to the minimum number of digits and never truncates, so 4096 with two digits
        /// stays "1000".
        /// </summary>
        private string formatHex(int num, short digits)
        {
            string sh;
            sh = Conversion.Hex(num);
            if (Strings.Len(sh) < digits)
                sh = new string('0', digits - Strings.Len(sh)) + sh;
            return Strings.UCase(sh);
        }

        /// <summary>
        /// OpenMode.Output replaces the file's contents, so compress.log keeps only the latest
        /// entry. That entry is a timestamped description line followed by the hex bytes line.
        /// </summary>
        private void errorLog(string Description, string hexBytes)
        {
            short f;
            f = Conversions.ToShort(FileSystem.FreeFile());
            FileSystem.FileOpen(f, "compress.log", OpenMode.Output);
            FileSystem.PrintLine(f, DateAndTime.Today, DateAndTime.TimeOfDay, Description);
            FileSystem.PrintLine(f, hexBytes);
            FileSystem.FileClose(f);
        }
    }
}
