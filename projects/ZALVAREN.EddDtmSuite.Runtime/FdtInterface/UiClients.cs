using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    /// <summary>
    /// The open user interfaces of the DTM, in the order they registered (DtmBo.CallbackRegisterGui).
    /// </summary>
    public class UiClients : CollectionBase
    {
        public uiClient this[int index]
        {
            get { return (uiClient)List[index]; }
        }

        public void Add(uiClient client)
        {
            List.Add(client);
        }

        public void Remove(uiClient client)
        {
            List.Remove(client);
        }

        /// <summary>The client with the given invoke id, or null.</summary>
        public uiClient GetItemByID(string invokeId)
        {
            foreach (uiClient client in List)
                if (client.ID == invokeId) return client;
            return null;
        }

        /// <summary>A new list holding the same clients, safe to walk while the original changes.</summary>
        public UiClients Clone()
        {
            UiClients copy = new UiClients();
            foreach (uiClient client in List) copy.Add(client);
            return copy;
        }
    }
}
