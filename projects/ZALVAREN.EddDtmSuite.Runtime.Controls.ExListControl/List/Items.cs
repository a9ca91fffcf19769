using System;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List
{
	/// <summary>
	/// Type-safe collection of ExListItemBase items.
	/// </summary>
	
	public class Items : System.Collections.CollectionBase
	{
		// Die unterstützten Operationen, Type-Safe, um korrektes Suchen/Zugreifen zu unterstützen.

		// Der Index-Zugriff für die Liste ist type-safe.
		public ExListItemBase this[ int index ]  
		{
			get  
			{
				// The cast throws if something other than ExListItemBase was placed in the
				// underlying list.
				return( (ExListItemBase) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Return the item with the given ID
		/// </summary>
		public ExListItemBase this[ string id ]  
		{
			get  
			{
				return GetItemByID(id);
			}
            // Replaces the first item with a matching ID, or appends the value when none matches.
            set
            {
                for (int i = 0; i < List.Count; i++)
                    if (((ExListItemBase)List[i]).ID == id)
                    {
                        List[i] = value;
                        return;
                    }
                List.Add(value);
            }
		}

		// Standard-Operationen
        public int Add(ExListItemBase value)  
		{
			return( List.Add( value ) );
		}

        public int IndexOf(ExListItemBase value)  
		{
			return( List.IndexOf( value ) );
		}

        public void Insert( int index, ExListItemBase value )  
		{
			List.Insert( index, value );
		}

        public void Remove( ExListItemBase value )  
		{
			List.Remove( value );
		}

        public bool Contains( ExListItemBase value )  
		{
			// Falls der Wert in der Liste gefunden wird, ist true zurück zu geben.
			return( List.Contains( value ) );
		}

		// some special functions 
        public ExListItemBase GetItemByID(string id)
		{
			// Linear search returning the first match by ID; duplicates after it are unreachable
			// by ID, and a missing ID yields null.
			for(int i=0; i<List.Count; i++)
				{
					if(((ExListItemBase)List[i]).ID==id)
						return (ExListItemBase)List[i];
				}
			return null;
		}
	}
}
