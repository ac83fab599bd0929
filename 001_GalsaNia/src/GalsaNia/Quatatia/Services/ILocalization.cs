using GalsaNia.Core.Application;
using System.Collections.Generic;
using System.Linq.Expressions;
using System;

namespace GalsaNia.Quatatia.Services
{
	/// <summary>
	/// Common interface allowing the use of language support in managers.
	/// </summary>
	public interface ILocalization : IInitializable
	{
		/// <returns>The requested string in the current language.</returns>
		/// <param name="key">The identifier to request the matching translation.</param>
		string GetString(string key);

		/// <returns>The requested string in the current language, enhanced with given tokens.</returns>
		/// <param name="key">The identifier to request the matching translation.</param>
		/// <param name="tokens">Tokens, formatted key=value, to be replaced in the string.</param>
		string GetString(string key, Dictionary<string, string> tokens);

		/// <returns>The requested string in the current language, enchanced with given tokens.</returns>
		/// <param name="key">The identifier to request the matching translation.</param>
		/// <param name="parameterTuples">Alternating key/value pairs for the lookup.</param>
		string GetString (string key, params string[] parameterTuples);

		/// <summary>
		/// Gets the requested string, which is lazy-inited on the given instance.
		/// </summary>
		/// <typeparam name="T">The type of the instance to lazy-init.</typeparam>
		/// <param name="outObj">The instance to lazy-init.</param>
		/// <param name="outExpr">The expression used to resolve the result value.</param>
		/// <param name="key">The translation identifier.</param>
		/// <param name="tokens">Optional tokens.</param>
		void GetStringLazyInit<T> (T outObj, Expression<Func<T, string>> outExpr, string key, Dictionary<string, string> tokens = null);

		/// <returns><c>true</c>, if key was hased, <c>false</c> otherwise.</returns>
		/// <param name="key">The identifier to check for translation.</param>
		bool HasKey(string key);

		/// <summary>
		/// Initializes loading of localization. This might require another load process. (AssetBundles)
		/// </summary>
		void InitializeLocaLoading();
	}
}
