/*
 * Plain storage value whose Space can be set at any time.
 */
namespace GalsaNia.Quatatia.Modules.Storage
{
	public class VOStorage : IStorage
	{	
		public VOStorage(int space)
		{
			Space = space;
		}


		#region IStorage implementation
		public int Space { get; set; }
		#endregion
	}
}
