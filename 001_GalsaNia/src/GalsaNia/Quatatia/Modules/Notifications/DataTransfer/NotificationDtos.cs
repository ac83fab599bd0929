/*
 * Transfer shapes for the backend notification list. Each entry has an id, a type that selects the
 * handler, and JSON params that are read by key.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
    public class GetNotificationsResponse : List<VOBackendNotification>
    {
	}
    
    public class VOBackendNotification
	{
		public int Id
		{
			get;
			set;
		}

		public int Type
		{
			get;
			set;
		}

		public JToken Params
		{
			get;
			set;
		}
	}
}
