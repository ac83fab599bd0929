/*
 * Declares an empty request type for the game constants table, a pair built from constructor
 * arguments, and the response as a dictionary from string keys to object arrays.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetGameConstantsTableRequest
    {
    }

	[Serializable]
	public class GameContantEntry
	{
		/// <summary>
		/// Needs at least two arguments, otherwise indexing throws; any beyond the second are
		/// ignored.
		/// </summary>
		public GameContantEntry(params object[] parameters) {
			First = parameters [0];
			Second = parameters [1];
		}
		public object First { get; set; }
		public object Second { get; set; }
    }

	[Serializable]
	public class GetGameConstantsTableResponse : Dictionary<string, object[]>
	{
	}
}
