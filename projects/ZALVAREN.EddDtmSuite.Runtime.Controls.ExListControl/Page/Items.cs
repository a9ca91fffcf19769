using System;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page
{
	/// <summary>
	/// Type-safe collection of ExListPageBase pages.
	/// </summary>
	
	public class Items : System.Collections.CollectionBase
	{
		// Die unterstützten Operationen, Type-Safe, um korrektes Suchen/Zugreifen zu unterstützen.

		// Der Index-Zugriff für die Liste ist type-safe.
        public ExListPageBase this[int index]
		{
			get  
			{
				// The cast throws if something other than ExListPageBase was placed in the
				// underlying list.
				return( (ExListPageBase) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Return the item with the given ID
		/// </summary>
        public ExListPageBase this[string id]
        {
			get  
			{
				return GetItemByID(id);
			}
			// Replaces the first page with a matching ID, or appends the value when none matches.
			set
            {
                for (int i = 0; i < List.Count; i++)
                    if (((ExListPageBase)List[i]).ID == id)
                    {
                        List[i] = value;
                        return;
                    }
                List.Add(value);
            }
		}

		// Standard-Operationen
        public int Add(ExListPageBase value)
        {
			return( List.Add( value ) );
		}

        public int IndexOf(ExListPageBase value)
        {
			return( List.IndexOf( value ) );
		}

        public void Insert( int index, ExListPageBase value )
        {
			List.Insert( index, value );
		}

        public void Remove(ExListPageBase value)
        {
			List.Remove( value );
		}

        public bool Contains(ExListPageBase value)
        {
			// Falls der Wert in der Liste gefunden wird, ist true zurück zu geben.
			return( List.Contains( value ) );
		}

		// some special functions 
        public ExListPageBase GetItemByID(string id)
		{
			// Linear search returning the first page with this ID, or null; ExList relies on the
			// null to skip showing a page.
			for(int i=0; i<List.Count; i++)
				{
					if(((ExListPageBase)List[i]).ID==id)
						return (ExListPageBase)List[i];
				}
			return null;
		}
	}
}
