/*
 * Holds eleven static Hashtable fields open to the whole assembly; none is initialized here, so
 * each stays null until assigned.
 */
using System.Collections;

internal class LookupTables
{
    internal static Hashtable Table1;

    internal static Hashtable Table2;

    internal static Hashtable Table3;

    internal static Hashtable Table4;

    internal static Hashtable Table5;

    internal static Hashtable Table6;

    internal static Hashtable Table7;

    internal static Hashtable Table8;

    internal static Hashtable Table9;

    internal static Hashtable Table10;

    internal static Hashtable Table11;
}
