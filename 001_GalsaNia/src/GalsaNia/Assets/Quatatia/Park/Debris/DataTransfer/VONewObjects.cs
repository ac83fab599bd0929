/*
 * Wraps the list of debris objects sent back as new.
 */
using GalsaNia.Assets.Park.Debris;
using System.Collections.Generic;

namespace GalsaNia.Assets.Quatatia.Park.Debris.DataTransfer
{
	public class VONewObjects
	{
		public List<VODebris> debris;

		public VONewObjects()
		{
		}
	}
}
