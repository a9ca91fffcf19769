/*
 * Records in order in Calls the lock, unlock and dialog calls a DTM makes on its frame. GrantLock
 * decides the answer to LockDataSet, DialogAnswer is returned for every dialog, saving always
 * succeeds and the schema path is empty.
 */
using System.Collections.Generic;
using Jigfdt.Fdt100;

namespace Core.Tests
{
    // Minimal frame container for the tests: data lock and user dialog.
    class FakeFrame : IFdtContainer, IFdtDialog
    {
        public bool GrantLock = true;
        public string DialogAnswer = "";
        public List<string> Calls = new List<string>();

        public string GetXmlSchemaPath() { return ""; }
        public bool LockDataSet(string systemTag) { Calls.Add("Lock " + systemTag); return GrantLock; }
        public bool SaveRequest(string systemTag) { return true; }
        public bool UnlockDataSet(string systemTag) { Calls.Add("Unlock " + systemTag); return true; }
        public string UserDialog(string systemTag, string userMessage) { Calls.Add(userMessage); return DialogAnswer; }
    }
}
