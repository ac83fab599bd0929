/*
 * Declares a result that reports, as a runtime Type, which entry type it holds.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Highscores.DataTransfer
{
	public interface IHighscoreResult
	{
		Type HighscoreEntryType { get; }
	}
}
