using System;
using System.Windows.Forms;
using System.Diagnostics;


namespace ZALVAREN.Comtest
{
   /// <summary>
   /// Protocol specific P252 index mapping
   /// </summary>
   internal class IndexRangeTable
   {


      #region == Private methods and variables ===============================

      /// <summary>
      /// This class represents one index range assigned to a certain FF block type
      /// or PB slot. Used internally.
      /// </summary>
      private class indexRangeEntry
      {
         public string BlockType;
         public int StartindexP252;
         public int StartSlot;
         public int StartIndex;
         public string DirectlyAccessableParameters;


         public indexRangeEntry(string blockType, int startindexP252,
                                int startSlot, int startIndex,
                                string directlyAccessableParameters)
         {
            this.BlockType = blockType;
            this.StartindexP252 = startindexP252;
            this.StartSlot = startSlot;
            this.StartIndex = startIndex;
            this.DirectlyAccessableParameters = directlyAccessableParameters;
         }


      } // class indexRangeEntry


      /// <summary>
      /// Stores protocol specific information about index ranges that are
      /// assigned to certain FF blocks or PB slots.
      /// </summary>
      private indexRangeEntry[] indexRangeEntries;

      /// <summary>
      /// Indicates for which communication type this class is used.
      /// </summary>
      string commType;


      #endregion // Private methods and variables


      #region == Constructor ================================================

      public IndexRangeTable(string commType)
      {
         this.commType = commType;
         indexRangeEntries = new indexRangeEntry[0];
      }

      #endregion // Constructor


      #region == Methods for easy entry adding ==============================

      /// <summary>
      /// Creates a new index range table entry and adds it to the second
      /// dimension array. Only used for HART communication.
      /// </summary>
      public void AddItem(string blockType, int startindexP252)
      {
         Debug.Assert(commType == "HART");

         // Only HART-CMD ranges are marked "all"; GetHartCmd checks BlockType rather than this
         // string.
         addItemCommon(blockType, startindexP252, 0, 0,
                       blockType == "HART-CMD" ? "all" : "");
      }


      /// <summary>
      /// Creates a new index range table entry and adds it to the second
      /// dimension array. Only used for FF communication.
      /// </summary>
      public void AddItem(string blockType, int startindexP252, int startIndex)
      {
         Debug.Assert(commType == "FF");

         addItemCommon(blockType, startindexP252, 0, startIndex, "all");
      }


      /// <summary>
      /// Creates a new index range table entry and adds it to the second
      /// dimension array. Only used for FF communication.
      /// </summary>
      public void AddItem(string blockType, int startindexP252, int startIndex,
                          string directlyAccessableParameters)
      {
         Debug.Assert(commType == "FF");

         addItemCommon(blockType, startindexP252, 0, startIndex,
                       directlyAccessableParameters);
      }


      /// <summary>
      /// Creates a new index range table entry and adds it to the second
      /// dimension array. Only used for ProfiBus 0.1 communication.
      /// </summary>
      public void AddItem(string blockType, int startindexP252,
                          int startSlot, int startIndex)
      {
         // Slot and index are both stored, so GetSlotIndex can wrap the index across slots from
         // this start point.
         Debug.Assert(commType == "PB_DPV1");

         addItemCommon(blockType, startindexP252, startSlot, startIndex, "all");
      }


      /// <summary>
      /// Adds an index range to the table by ordering it regarding the
      /// first index of index range ('startindexP252').
      /// </summary>
      private void addItemCommon(string blockType, int startindexP252,
                                 int startSlot, int startIndex,
                                 string directlyAccessableParameters)
      {
         // create new entry;
         indexRangeEntry newentry = new indexRangeEntry(blockType,
                                                        startindexP252,
                                                        startSlot,
                                                        startIndex,
                                                        directlyAccessableParameters);

         // Create new index range entries array with one additional entry
         indexRangeEntry[] newIndexRangeEntries = 
                       new indexRangeEntry[indexRangeEntries.Length + 1];

         // Test between which other items newitem fits in regarding the
         // startindexP252 value. Copy all items until "startindexP252" of
         // new table item is greater than "startindexP252" of current
         // item in table.
         bool copyonewithoffset = false;
         // The new array is one longer than the old one, so exactly one slot takes the new entry
         // and every old entry is copied once, either at the same position or shifted by one.
         for (int i = 0; i < newIndexRangeEntries.Length; i++)
         {
            if (!copyonewithoffset)
            {
               // Still copying entries which have a smaller startindexP252
               // value than the new entry. Copy current item in new array
               // and ignore offset of new table itel (see below).

               if (i == indexRangeEntries.Length)
               {
                  // Last item in new table is new entry
                  newIndexRangeEntries[i] = newentry;
                  // Reaching the old length means no existing entry had a larger start index, so
                  // the new entry is appended at the end.
                  copyonewithoffset = true;   
               }
               else
               {
                  // A strict less-than places a new entry after existing entries with an equal
                  // start index, so among duplicates the most recently added one comes last and
                  // wins the backward search.
                  if (startindexP252 < indexRangeEntries[i].StartindexP252)
                  {
                     // Item in old table has greater startindexP252 than new item ->
                     // copy new item at this position in new array
                     newIndexRangeEntries[i] = newentry;
                     copyonewithoffset = true;
                  }
                  else
                  {
                     // Copy item from old array to new array
                     newIndexRangeEntries[i] = indexRangeEntries[i];
                  }
               }
            }
            else // Now the new entry or all remaining items are already added
                 // to the new array, copy all old entries in the new array with
                 // offset 1 
            {
               // Once the new entry has been placed, each later old entry moves up by one; i is at
               // least 1 here because the flag is set only after a slot has been filled.
               newIndexRangeEntries[i] = indexRangeEntries[i - 1];
            }
         }

         indexRangeEntries = newIndexRangeEntries;
      }


      #endregion // Methods for easy entry adding


      #region == Methods to access table entries =============================


      /// <summary>
      /// Serches an index range containing the parameter contained by
      /// 'indexP252'. This function should avoid code doublettes in all
      /// Get... functions which will follow.
      /// Returns true, if index range found 
      /// </summary>
      private bool getSuitableIndexRange(int indexP252, out int rangeIndex)
      {
         // rangeIndex is only meaningful when true is returned; on the not-found path the loop
         // leaves it at -1.
         rangeIndex = 0;

         // If the table is empty, just return false because no range exists
         if (indexRangeEntries.Length < 1) return false;
         
         // Test, if 'indexP252' is in one of the communication type specific index
         // ranges. Last assigned index range is searched first, 
         // because it has the highest range.
         for (rangeIndex = indexRangeEntries.Length - 1; rangeIndex >= 0; rangeIndex--)
         {
            // The table is kept sorted ascending by StartindexP252, so the first entry found from
            // the top whose start is not above the index is the range holding it. An index below
            // the first start matches nothing and returns false.
            if (indexP252 >= indexRangeEntries[rangeIndex].StartindexP252)
            {
               return true;
            }
         }

         // If we reach this point, not suitable index range could
         // can be found
         return false;
      }


      /// <summary>
      /// Gets the Profibus slot index and parameter index for a VVO3
      /// parameter by its P252 index. 
      /// This method is only available for ProfiBus V0.1 communication
      /// </summary>
      public void GetSlotIndex(int indexP252, out int slot, out int index)
      {
         Debug.Assert(commType == "PB_DPV1");

         slot  = 0;
         index = 0;

         int  i;

         if (!getSuitableIndexRange(indexP252, out i))
         {
            // On failure slot and index stay 0, and the caller gets no other signal than this
            // message box.
            MessageBox.Show("Internal error: no suitable index range found",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
         }
         else
         {
            // Found a suitable range. Return slot index and first index
            // corresponding to this index range and add the offset of given
            // parameter (after this first (correction) step, the index is >= first
            // index of range)

            slot  = indexRangeEntries[i].StartSlot;
            index = indexRangeEntries[i].StartIndex;
            // Offset inside the range is added to the range's first protocol index, e.g. a range
            // starting at P252 400 with StartIndex 16 maps P252 410 to index 26 before slot
            // wrapping.
            index += (indexP252 - indexRangeEntries[i].StartindexP252);

            // Last step: calculate index values according to current slots index
            // (a slot occupies 255 indices)

            while (index >= 255)
            {
               // Each slot holds 255 indices (0..254), so an overflow moves to the next slot, e.g.
               // index 300 in slot 1 becomes index 45 in slot 2. Slot numbers wrap from 255 back
               // to 0.
               slot ++;
               if (slot == 256) slot = 0;
               index -= 255;
            }
         }
      }


      /// <summary>
      /// Gets the Foundation Fieldbus parameter index (not MIB index
      /// stored in p252) of a VVO3 parameter by its VVO3 parameter index.
      /// </summary>
      public void GetFFIndex(int indexP252, out int ffIndex)
      {
         bool bDirectlyAccessable;
         getFFIndexAndDirectAccessability(indexP252, out ffIndex,
                                          out bDirectlyAccessable);

         // ffIndex is still returned when the parameter is not directly accessible; it then holds
         // the range's StartIndex, or 0 if no range was found.
         if (!bDirectlyAccessable)
         {
            MessageBox.Show("Internal error: VVO3 parameter " +
                            indexP252.ToString() +
                            " not mapped in TB1",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
         }
      }


      /// <summary>
      /// Checks if the parameter with given 'indexP252' is directly
      /// accessable in the Foundation Fieldbus device.
      /// </summary>
      public bool ChkFFIndexDirectlyAccessable(int indexP252)
      {
         int ffIndex;
         bool result;
         getFFIndexAndDirectAccessability(indexP252, out ffIndex, out result);
         return result;
      }


      /// <summary>
      /// Searches a matching FF index in a range indicated by
      /// 'indexP252' and checks, if parameter is direct accessable.
      /// </summary>
      private void getFFIndexAndDirectAccessability(int indexP252,
                                                    out int ffIndex,
                                                    out bool bDirectlyAccessable)
      {
         Debug.Assert(commType == "FF");

         ffIndex = 0;
         bDirectlyAccessable = false;

         int i;
         if (!getSuitableIndexRange(indexP252, out i))
         {
            MessageBox.Show("Internal error: no suitable index range found",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
         }
         else
         {
            string directParams = indexRangeEntries[i].DirectlyAccessableParameters;

            // "all" means every P252 index in the range maps linearly onto consecutive FF indices
            // starting at StartIndex.
            if (directParams == "all")
            {
               // Found a suitable range. Return first index corresponding
               // to this index range and add the offset of given
               // parameter (after this calculation, index is >= first index of range)

               ffIndex = indexRangeEntries[i].StartIndex;
               ffIndex += (indexP252 - indexRangeEntries[i].StartindexP252);
               bDirectlyAccessable = true;
            }
            else
            {
               // Not all parameters in the corresponding range are directly accessable,
               // so check if this parameter is one of the few

               ffIndex = indexRangeEntries[i].StartIndex;

               // An empty list means no parameter of this range is directly accessible, so the
               // result stays false.
               if (directParams != "")
               {
                   // The list holds absolute P252 indices; the FF index is StartIndex plus the
                   // position in the list, e.g. "120,135,140" with StartIndex 30 maps P252 135 to
                   // 31. int.Parse throws on any entry that is not a plain integer.
                   string[] parIndexes = directParams.Split(new char[] {','});

                  for (int j = 0; j < parIndexes.Length; j++)
                  {
                     if (indexP252 == int.Parse(parIndexes[j]))
                     {
                        ffIndex += j;
                        bDirectlyAccessable = true;
                        break;
                     }
                  }
               }
            }
         }
      }


      /// <summary>
      /// Provides hart command from P252 index. Only testable in HART communication.
      /// </summary>
      public void GetHartCmd(int indexP252, out int hartCmd,
                             out bool bIsHartCmd)
      {
         Debug.Assert(commType == "HART");

         hartCmd = 0;
         bIsHartCmd = false;

         int i;         
         if (!getSuitableIndexRange(indexP252, out i))
         {
            MessageBox.Show("Internal error: no suitable index range found",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
         }
         else
         {
            bIsHartCmd = (indexRangeEntries[i].BlockType == "HART-CMD");

            if (bIsHartCmd)
            {
               // The command number is the offset from the range start, so the HART-CMD range
               // starts at the P252 index of command 0.
               hartCmd = indexP252 - indexRangeEntries[i].StartindexP252;

               // Only the first 256 commands are returned by 'Identify device', so
               // the later hart commands are unvalid right now
               if (hartCmd >= 256) bIsHartCmd = false; 
            }
         }
      }

      #endregion // Methods to access table entries


   } // class IndexRangeTable
}
