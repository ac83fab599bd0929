/*
 * Localizes the Text component on the same GameObject by passing its current text and the named
 * parameters to ILocalization.GetStringLazyInit. If the service is missing at Awake, a coroutine
 * looks it up again every 0.1 s and translates once it appears. UpdateParams changes or adds a
 * parameter and translates again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LocaParameter
{
	public string key;
	public string defaultValue;

	public LocaParameter(string key, string defaultValue)
	{
		this.key = key;
		this.defaultValue = defaultValue;
	}
}

public class LocalizedLabel : MonoBehaviour
{
	private ILocalization _loca;
	private Text _label;

	/// <summary>
	/// Edited in the inspector. UpdateParams needs this list to be non-null.
	/// </summary>
	public List<LocaParameter> Parameters;

	private void Awake()
	{
		this.GetLocaService();
		this._label = base.GetComponent<Text>();
		if (this._loca != null)
		{
			this.RefreshTranslation();
		}
		else
		{
			base.StartCoroutine(this.WaitForServiceCoroutine());
		}
	}

	/// <summary>
	/// Runs until the service is found and never times out.
	/// </summary>
	private IEnumerator WaitForServiceCoroutine()
	{
		while (this._loca == null)
		{
			this.GetLocaService();
			yield return new WaitForSeconds(0.1f);
		}
		this.RefreshTranslation();
		yield break;
	}

	private void GetLocaService()
	{
		if (ServiceLocator.Instance != null)
		{
			this._loca = ServiceLocator.Instance.GetService<ILocalization>();
		}
	}

	public void RefreshTranslation()
	{
		if (this._label == null)
		{
			Logger.Log("You did not bind a label on:" + base.gameObject.name, LogLevel.Warning);
			return;
		}
		if (this._loca != null)
		{
			this._loca.GetStringLazyInit(this._label, (Text label) => label.text, this._label.text, this.convertParamsToDict());
		}
	}

	private Dictionary<string, string> convertParamsToDict()
	{
		// Returns null rather than an empty dictionary when there are no parameters; a duplicate
		// key makes Dictionary.Add throw.
		Dictionary<string, string> dictionary = null;
		if (this.Parameters != null && this.Parameters.Count > 0)
		{
			dictionary = new Dictionary<string, string>();
			foreach (LocaParameter current in this.Parameters)
			{
				string value = current.defaultValue;
				dictionary.Add(current.key, value);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Updates every entry with a matching key and adds a new one only if none matched.
	/// </summary>
	public void UpdateParams(string key, string value)
	{
		bool found = false;
		foreach (LocaParameter current in this.Parameters)
		{
			if (current.key == key)
			{
				current.defaultValue = value;
				found = true;
			}
		}
		if (!found)
		{
			this.Parameters.Add(new LocaParameter(key, value));
		}
		this.RefreshTranslation();
	}
}
