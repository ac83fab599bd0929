/*
 * Declares response and request types for game prototypes and localization.
 * GetGamePrototypesResponse holds templates per object kind, and PreHandle gives each building
 * template the upgrade templates whose Building_id equals its id. The localization types cover a
 * whole table and a single hash-to-value lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Park.Debris;
using Galsania.Quatatia.Modules.Bulldozer;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
	[Serializable]
	[JsonObject]
	public class GetGamePrototypesResponse : IPreHandleableWebResponse
	{
		public List<VODebrisTemplate> debris { get; set; }
		
		public List<VOBuildingTemplate> buildings { get; set; }
		public List<VOAttachementTemplate> attachments { get; set; }
		public List<VOAnimalsTemplate> animals { get; set; }
		public List<VOEnclosureTemplate> enclosures { get; set; }
		public List<VOEnclosureObjectTemplate> enclosureObjects { get; set; }
		public List<VODecorationTemplate> decorations { get; set; }
		public List<VOUpgradeTemplate> upgrades { get; set; }
		public List<VOPlantTemplate> plants { get; set; }
		public List<VONPCTemplate> npcs { get; set; }

		public List<VOLandmarkTemplate> landmarks { get; set; }

		public void PreHandle()
		{
			foreach (VOBuildingTemplate template in buildings) {
				var template1 = template;
				// ToArray evaluates at once, so each template keeps a fixed snapshot; a building
				// with no matching upgrades gets an empty array. Both buildings and upgrades must
				// be non-null.
				template.PossibleUpgrades = upgrades.Where(eachUpgradeTemplate => template1.id == eachUpgradeTemplate.Building_id).ToArray();
			}
		}
	}

	[Serializable]
	public class GetLocalizationTableResponse
	{
		public GalsaNia.Quatatia.Services.AnnoyingIosHashtable Loca { get; set; }
	}

	public class GetLocalizationTableRequest
	{
	}

	public class GetLocalizationResponse
	{
		public string hash { get; set; }
		public string value { get; set; }
	}

	public class GetLocalizationRequest
	{
		public string hash { get; set; }
	}




}
